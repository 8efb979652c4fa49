// Stand-in for InControl's UnityInputDeviceProfile, InputControlMapping, BindingSource, KeyBindingSource, Key and
// BindingListenOptions (the InControl plug-in is not available): a profile maps sources (keys of the engine's Input)
// onto a device's controls.
using UnityEngine;

namespace InControl
{
    public abstract class UnityInputDeviceProfile
    {
        public string Name;
        public string Meta;
        public string[] SupportedPlatforms;
        public string[] JoystickNames;
        public float Sensitivity = 1f;
        public float LowerDeadZone = 0.2f;
        public float UpperDeadZone = 0.9f;
        public InputControlMapping[] ButtonMappings = new InputControlMapping[0];
        public InputControlMapping[] AnalogMappings = new InputControlMapping[0];

        public bool IsJoystick { get { return JoystickNames != null && JoystickNames.Length > 0; } }
        public int ButtonCount { get { return ButtonMappings.Length; } }

        public bool IsSupportedOnThisPlatform
        {
            get
            {
                if (SupportedPlatforms == null)
                    return true;
                string platform = (SystemInfo.operatingSystem + " " + SystemInfo.deviceModel).ToUpperInvariant();
                foreach (var p in SupportedPlatforms)
                    if (platform.Contains(p.ToUpperInvariant()))
                        return true;
                return false;
            }
        }
    }

    public class InputControlMapping
    {
        public string Handle;
        public InputControlType Target;
        public InputControlSource Source;
    }

    /// <summary>
    /// This class is empty here, whereas in InControl it carries the settings used while listening
    /// for a new binding.
    /// </summary>
    public class BindingListenOptions
    {
    }

    public abstract class BindingSource : InputControlSource
    {
        public abstract float GetValue(InputDevice inputDevice);
        public abstract bool GetState(InputDevice inputDevice);
    }

    public class KeyBindingSource : BindingSource
    {
        public readonly Key Key;

        public KeyBindingSource(Key key)
        {
            Key = key;
        }

        public override bool GetState(InputDevice inputDevice)
        {
            return Input.GetKey((KeyCode)Key) || Input.GetKeyDown((KeyCode)Key);
        }

        public override float GetValue(InputDevice inputDevice)
        {
            return GetState(inputDevice) ? 1f : 0f;
        }
    }

    /// <summary>
    /// Only these keys exist here, and each has its KeyCode's value so that KeyBindingSource can
    /// cast it. InControl's Key is a separate, larger enum.
    /// </summary>
    public enum Key
    {
        A = KeyCode.A,
        D = KeyCode.D,
        E = KeyCode.E,
        S = KeyCode.S,
        W = KeyCode.W,
        Space = KeyCode.Space,
        Escape = KeyCode.Escape,
        LeftShift = KeyCode.LeftShift,
        LeftArrow = KeyCode.LeftArrow,
        RightArrow = KeyCode.RightArrow,
        UpArrow = KeyCode.UpArrow,
        DownArrow = KeyCode.DownArrow
    }
}
