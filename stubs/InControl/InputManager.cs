// Stand-in for InControl's InputManager (the InControl plug-in is not available): on first use it attaches a
// UnityInputDevice for each profile class in the game that suits this platform; the devices are read once per frame
// when the game first asks, and the device whose input changed last is the active one.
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

            var active = activeDevice == InputDevice.Null && devices.Count > 0 ? devices[0] : activeDevice;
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
