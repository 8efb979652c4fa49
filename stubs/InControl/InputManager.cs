// Stand-in for InControl's InputManager (the InControl plug-in is not available): on first use it attaches a
// UnityInputDevice for each non-joystick profile class in the game that suits this platform, and once per frame, when
// the game first asks, a device for each joystick the engine reports plugged in (detached when it goes), with the
// remote's profile when the joystick bears its name, else the generic gamepad's; the devices are read then, and the
// device whose input changed last is the active one.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;
        public static event Action<InputDevice> OnActiveDeviceChanged;

        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static InputDevice activeDevice = InputDevice.Null;
        private static bool setUp;
        private static int lastFrame = -1;
        private static string[] joysticks = new string[0];

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { Update(); return devices.AsReadOnly(); }
        }

        public static InputDevice ActiveDevice
        {
            get { Update(); return activeDevice; }
        }

        private static void Update()
        {
            if (!setUp)
            {
                setUp = true;
                foreach (var type in typeof(InputManager).Assembly.GetTypes())
                {
                    if (!type.IsAbstract && typeof(UnityInputDeviceProfile).IsAssignableFrom(type))
                    {
                        var profile = (UnityInputDeviceProfile)Activator.CreateInstance(type);
                        if (profile.IsSupportedOnThisPlatform && !profile.IsJoystick)
                            AttachDevice(new UnityInputDevice(profile));
                    }
                }
            }
            if (lastFrame == Time.frameCount)
                return;
            lastFrame = Time.frameCount;

            var names = Input.GetJoystickNames();
            for (int i = 0; i < Math.Max(names.Length, joysticks.Length); i++)
            {
                string was = i < joysticks.Length ? joysticks[i] : "", now = i < names.Length ? names[i] : "";
                if (was == now)
                    continue;
                var old = devices.Find(d => d is UnityInputDevice u && u.JoystickId == i + 1);
                if (old != null)
                {
                    devices.Remove(old);
                    if (OnDeviceDetached != null)
                        OnDeviceDetached(old);
                }
                var remote = new AmazonFireTVRemoteProfile();
                if (now != "")
                    AttachDevice(new UnityInputDevice(Array.IndexOf(remote.JoystickNames, now) >= 0 ? remote : (UnityInputDeviceProfile)new GenericJoystickProfile(), i + 1));
            }
            joysticks = names;

            var active = devices.Contains(activeDevice) ? activeDevice : devices.Count > 0 ? devices[0] : InputDevice.Null;
            foreach (var device in devices)
                if (device.Update() && active != device)
                    active = device;
            if (active != activeDevice)
            {
                activeDevice = active;
                if (OnActiveDeviceChanged != null)
                    OnActiveDeviceChanged(active);
            }
        }

        private static void AttachDevice(InputDevice device)
        {
            devices.Add(device);
            if (OnDeviceAttached != null)
                OnDeviceAttached(device);
        }
    }
}
