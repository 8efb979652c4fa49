// Stand-in for the controller profiles InControl ships (the InControl plug-in is not available): one generic gamepad laid
// out as Unity reads an Xbox 360 pad on Windows (buttons 0-7: A B X Y LB RB Back Start; axes 0/1 left stick, 3/4 right
// stick, y down; 5/6 d-pad, y up; the d-pad also moves the left stick), and the sources reading a joystick's buttons and axes.
using UnityEngine;

namespace InControl
{
    public class GenericJoystickProfile : UnityInputDeviceProfile
    {
        public GenericJoystickProfile()
        {
            Name = "Generic Gamepad";
            JoystickNames = new[] { "Controller (XBOX 360 For Windows)" };
            ButtonMappings = new[]
            {
                Map(InputControlType.Action1, new UnityButtonSource(0)), Map(InputControlType.Action2, new UnityButtonSource(1)),
                Map(InputControlType.Action3, new UnityButtonSource(2)), Map(InputControlType.Action4, new UnityButtonSource(3)),
                Map(InputControlType.LeftBumper, new UnityButtonSource(4)), Map(InputControlType.RightBumper, new UnityButtonSource(5)),
                Map(InputControlType.Back, new UnityButtonSource(6)), Map(InputControlType.Start, new UnityButtonSource(7))
            };
            AnalogMappings = new[]
            {
                Map(InputControlType.LeftStickLeft, new UnityAnalogSource(0, -1f)), Map(InputControlType.LeftStickRight, new UnityAnalogSource(0, 1f)),
                Map(InputControlType.LeftStickUp, new UnityAnalogSource(1, -1f)), Map(InputControlType.LeftStickDown, new UnityAnalogSource(1, 1f)),
                Map(InputControlType.RightStickLeft, new UnityAnalogSource(3, -1f)), Map(InputControlType.RightStickRight, new UnityAnalogSource(3, 1f)),
                Map(InputControlType.RightStickUp, new UnityAnalogSource(4, -1f)), Map(InputControlType.RightStickDown, new UnityAnalogSource(4, 1f)),
                Map(InputControlType.LeftStickLeft, new UnityAnalogSource(5, -1f)), Map(InputControlType.LeftStickRight, new UnityAnalogSource(5, 1f)),
                Map(InputControlType.LeftStickUp, new UnityAnalogSource(6, 1f)), Map(InputControlType.LeftStickDown, new UnityAnalogSource(6, -1f))
            };
        }

        internal static InputControlMapping Map(InputControlType target, InputControlSource source)
        {
            return new InputControlMapping { Target = target, Source = source };
        }
    }

    // Button n of any joystick (KeyCode.JoystickButton0 + n).
    public class UnityButtonSource : InputControlSource
    {
        readonly int button;

        public UnityButtonSource(int button) { this.button = button; }
        /// <summary>
        /// The device argument is ignored, so a press of that button on any joystick counts;
        /// InControl reads only the device's own joystick.
        /// </summary>
        public bool GetState(InputDevice inputDevice) { return Input.GetKey(KeyCode.JoystickButton0 + button); }
        public float GetValue(InputDevice inputDevice) { return GetState(inputDevice) ? 1f : 0f; }
    }

    // One half of axis n of the device's joystick ("joystick <id> analog <n>"): the positive half, or the negative when sign is -1.
    public class UnityAnalogSource : InputControlSource
    {
        readonly int analog;
        readonly float sign;

        public UnityAnalogSource(int analog, float sign) { this.analog = analog; this.sign = sign; }
        public bool GetState(InputDevice inputDevice) { return GetValue(inputDevice) != 0f; }
        public float GetValue(InputDevice inputDevice)
        {
            return Mathf.Max(0f, sign * Input.GetAxisRaw("joystick " + ((UnityInputDevice)inputDevice).JoystickId + " analog " + analog));
        }
    }
}
