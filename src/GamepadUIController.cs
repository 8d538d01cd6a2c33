/*
 * Maps gamepad buttons to scene-wide UI actions in LateUpdate: inventory, quest book, shop, menu,
 * pause and speed toggles, and bubble clicks. Most of these also hide PlayerActionsUI.
 * IsSceneUIBlocked keeps the shop, pause and speed toggles from acting while a modal or a
 * scene-blocking window is open. Left stick button presses are passed on to OnButtonPressed
 * listeners.
 */
using System;
using UnityEngine;
using InControl;
using System.Linq;


public class GamepadUIController : BehaviourSingleton<GamepadUIController>
{
    /// <summary>
    /// Raised with the pressed action; the empty default handler avoids a null check.
    /// </summary>
    public event Action<InControl.PlayerAction> OnButtonPressed = (action) => { };

    public bool IsSceneUIBlocked()
    {
        return GuiManager.instance.IsModalOpenned() || BehaviourSingleton<CloseableWindowsStack>.instance.GetAllWindows().Any(w => w.BlockSceneUi);
    }

    private static void ActivateRSGuide()
    {
        // Each frame under gamepad input, every bubble's guide is shown only if that bubble is
        // both interactive and clickable.
        Func<BubbleController, bool> isInteractable = (bubbleController) => bubbleController.IsInteractive() && bubbleController.IsClickable();
        Misc.Modify(IconsLayer.instance.GetComponentsInChildren<BubbleController>(), b =>
        {
            b.m_GamepadGuide.GetComponentInChildren<GamepadGuide>().Show(isInteractable(b));
        });
    }

    public void LateUpdate()
    {
        if (InputService.IsGamepad())
            ActivateRSGuide();

        if (InputService.action.LeftStickButton.WasPressed)
            OnButtonPressed(InputService.action.LeftStickButton);

        if (InputService.action.RightStickButton.WasPressed && !BehaviourSingleton<TimeManager>.instance.paused)
        {
            // Only the first clickable bubble is clicked, and never while the game is paused.
            var bubbleController = IconsLayer.instance.GetComponentsInChildren<BubbleController>().FirstOrDefault(b => b.IsClickable());
            if (bubbleController != null)
                bubbleController.OnClick(null);
        }

        if (InputService.action.LeftBumper.WasPressed && !GuiManager.instance.IsModalOpenned())
        {
            InventoryWindow.instance.Show(!InventoryWindow.instance.Shown);
            PlayerActionsUI.instance.Hide(null);
        }
        if (InputService.action.RightBumper.WasPressed && !GuiManager.instance.IsModalOpenned() && Book.instance && Book.instance.gameObject.activeSelf)
        {
            if (Book.instance.Shown)
                Book.instance.Show(false);
            else
                Book.instance.OpenQuestsPage();

            PlayerActionsUI.instance.Hide(null);
        }

        if (InputService.action.Back.WasPressed && !IsSceneUIBlocked())
        {
            if (SceneGui.instance.m_ShopWindow.Shown)
                SceneGui.instance.m_ShopWindow.Close();
            else
                SceneGui.instance.m_ShopWindow.ShowAll();
            PlayerActionsUI.instance.Hide(null);
        }

        if (InputService.action.Start.WasPressed)
        {
            PlayerActionsUI.instance.Hide(null);
            FloorSelector.instance.Hide();
            // Start closes the top window first; the in-game menu opens only when the stack had
            // nothing to close.
            if (!BehaviourSingleton<CloseableWindowsStack>.instance.CloseTopWindow())
                SceneGui.instance.m_IngameMenu.Show();
        }

        if (InputService.action.Action3.WasPressed)
        {
            // The toggle is skipped during dialogue or while the UI is blocked, but
            // PlayerActionsUI is hidden either way.
            if (!IsSceneUIBlocked() && !Yarn.Unity.DialogueRunner.instance.isDialogueRunning)
                SceneGui.instance.m_PauseButton.isOn = !SceneGui.instance.m_PauseButton.isOn;
            PlayerActionsUI.instance.Hide(null);
        }
        if (InputService.action.Action4.WasPressed)
        {
            if (!IsSceneUIBlocked() && !Yarn.Unity.DialogueRunner.instance.isDialogueRunning)
                SceneGui.instance.m_AccelerationButton.isOn = !SceneGui.instance.m_AccelerationButton.isOn;
            PlayerActionsUI.instance.Hide(null);
        }
    }
}
