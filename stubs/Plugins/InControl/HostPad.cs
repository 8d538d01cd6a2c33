// Host side, not InControl's API: stands in for a connected pad. Connect makes a pad of that name the active
// device (raising InputManager.OnActiveDeviceChanged); Set gives one of its controls a value (0..1) from the
// next frame on, as Input.SetKey does for keys. The device's Vibration shows what the game asked of the motors.
namespace InControl
{
    public static class HostPad
    {
        public static InputDevice Connect(string name)
        {
            var device = new InputDevice(name);
            InputManager.SetActiveDevice(device);
            return device;
        }
        public static void Set(InputControlType control, float value) => InputManager.ActiveDevice.Set(control, value);
    }
}
