/*
 * Owns the game's one action set. Input starts as mouse and keyboard; whenever the last input
 * source changes, a device binding switches to the pad (PlayStation or other by the device name,
 * also when another pad becomes the active device) and a key or mouse binding switches back to the mouse.
 */
using Controller;
using InControl;

public static class InputService
{
    public enum InputTypes
    {
        Mouse,
        PSController,
        XBoxController
    }

    public static readonly PlayerActions action = PlayerActions.CreateWithDefaultBindings();

    public static InputTypes inputType { get; private set; }

    static InputService()
    {
        // Registered before any caller's handler, so those handlers already see the new type.
        action.OnLastInputTypeChanged += type => inputType = type != BindingSourceType.DeviceBindingSource ? InputTypes.Mouse : PadType();
        // Another pad taking over while playing by pad changes the kind too (the guides' legends follow it).
        InputManager.OnActiveDeviceChanged += device => { if (IsGamepad()) inputType = PadType(); };
    }

    static InputTypes PadType()
    {
        return InputManager.ActiveDevice.Name.ToLower().Contains("playstation") ? InputTypes.PSController : InputTypes.XBoxController;
    }

    public static bool IsGamepad()
    {
        return inputType != InputTypes.Mouse;
    }

    public static bool IsMouse()
    {
        return inputType == InputTypes.Mouse;
    }
}
