// Stand-in for InControl's InputDevice and UnityInputDevice (the InControl plug-in is not available): a device holds one
// control per InputControlType plus the two sticks and Direction (the left stick's directions);
// a UnityInputDevice fills them each frame from its profile's mappings, which read the engine's input.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        public static readonly InputDevice Null = new InputDevice("None");

        public readonly string Name;
        public readonly TwoAxisInputControl LeftStick = new TwoAxisInputControl(), RightStick = new TwoAxisInputControl(), Direction = new TwoAxisInputControl();
        private readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

        public InputDevice(string name)
        {
            Name = name;
            foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
                controls[type] = new InputControl(type);
        }

        public bool IsUnknown { get; protected set; }
        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl LeftBumper { get { return GetControl(InputControlType.LeftBumper); } }
        public InputControl RightBumper { get { return GetControl(InputControlType.RightBumper); } }

        /// <summary>
        /// Only Back and Start count here. InControl's MenuWasPressed also counts its other menu
        /// controls, such as Select, Pause and Menu.
        /// </summary>
        public bool MenuWasPressed
        {
            get { return GetControl(InputControlType.Back).WasPressed || GetControl(InputControlType.Start).WasPressed; }
        }

        public InputControl GetControl(InputControlType type)
        {
            return controls[type];
        }

        // Sets this frame's values (missing types read 0); true when any control changed since last frame.
        protected bool UpdateWithValues(Dictionary<InputControlType, float> values)
        {
            bool changed = false;
            foreach (var control in controls.Values)
            {
                float v;
                values.TryGetValue(control.Target, out v);
                control.Update(v);
                changed |= control.HasChanged;
            }
            LeftStick.Update(ControlValue(InputControlType.LeftStickRight) - ControlValue(InputControlType.LeftStickLeft), ControlValue(InputControlType.LeftStickUp) - ControlValue(InputControlType.LeftStickDown));
            RightStick.Update(ControlValue(InputControlType.RightStickRight) - ControlValue(InputControlType.RightStickLeft), ControlValue(InputControlType.RightStickUp) - ControlValue(InputControlType.RightStickDown));
            // Direction simply copies the left stick here. InControl fills it from the d-pad or
            // the left stick, whichever is pushed further; these profiles already merge the d-pad
            // into the left stick.
            Direction.Update(LeftStick.X, LeftStick.Y);
            return changed;
        }

        private float ControlValue(InputControlType type)
        {
            return controls[type].Value;
        }

        internal virtual bool Update()
        {
            return false;
        }
    }

    public class UnityInputDevice : InputDevice
    {
        public UnityInputDeviceProfile Profile { get; private set; }
        public int JoystickId { get; private set; }
        private readonly Dictionary<InputControlType, float> values = new Dictionary<InputControlType, float>();

        public UnityInputDevice(UnityInputDeviceProfile profile, int joystickId = 0) : base(profile.Name)
        {
            Profile = profile;
            JoystickId = joystickId;
        }

        internal override bool Update()
        {
            values.Clear();
            Read(Profile.ButtonMappings, false);
            Read(Profile.AnalogMappings, true);
            return UpdateWithValues(values);
        }

        private void Read(InputControlMapping[] mappings, bool analog)
        {
            if (mappings == null)
                return;
            foreach (var m in mappings)
            {
                float v = Mathf.Abs(m.Source.GetValue(this));
                if (analog)
                    v = Mathf.InverseLerp(Profile.LowerDeadZone, Profile.UpperDeadZone, v) * Profile.Sensitivity;
                float old;
                values[m.Target] = values.TryGetValue(m.Target, out old) ? Mathf.Max(old, v) : v;
            }
        }
    }
}
