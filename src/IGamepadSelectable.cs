// Cell actions that GuiManager sends to the gamepad-selected object.
public interface IGamepadSelectable
{
    void OnGamepadSelect();
    void OnGamepadDeselect();
    void OnAction1();
    void OnAction2();
    void OnAction3();
    void OnAction4();
}
