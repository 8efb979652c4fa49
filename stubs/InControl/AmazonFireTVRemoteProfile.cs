// Stand-in for InControl's Amazon Fire TV remote profile (the InControl plug-in is not available): a remote, chosen for a
// joystick of that name, with two buttons (select is button 0, Back button 1) and its d-pad on axes 4/5 (y down),
// which moves the left stick as the generic pad's d-pad does.
namespace InControl
{
    public class AmazonFireTVRemoteProfile : UnityInputDeviceProfile
    {
        public AmazonFireTVRemoteProfile()
        {
            Name = "Amazon Fire TV Remote";
            JoystickNames = new[] { "Amazon Fire TV Remote" };
            ButtonMappings = new[]
            {
                GenericJoystickProfile.Map(InputControlType.Action1, new UnityButtonSource(0)),
                GenericJoystickProfile.Map(InputControlType.Back, new UnityButtonSource(1))
            };
            AnalogMappings = new[]
            {
                GenericJoystickProfile.Map(InputControlType.LeftStickLeft, new UnityAnalogSource(4, -1f)),
                GenericJoystickProfile.Map(InputControlType.LeftStickRight, new UnityAnalogSource(4, 1f)),
                GenericJoystickProfile.Map(InputControlType.LeftStickUp, new UnityAnalogSource(5, -1f)),
                GenericJoystickProfile.Map(InputControlType.LeftStickDown, new UnityAnalogSource(5, 1f))
            };
        }
    }
}
