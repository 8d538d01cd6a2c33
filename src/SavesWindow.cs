/*
 * Save browser with one ListView and one tab button per game mode, where index i holds the saves
 * whose mode is i. Each time the window is enabled, and on every new save while it stays enabled,
 * Reload rebuilds all lists and greys out the tabs of empty modes. Show and Close pair the GUI
 * layer, the close stack and the game pause, and the gamepad bumpers switch to the first or second
 * tab.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SavesWindow : MonoBehaviour
{
    public ListView[] List;
    public Button[] Buttons;
    public Color DisabledButtonTextColor;
    public Sprite DisabledButtonSprite;

    private Color[] m_ButtonTextColors;

    void Awake()
    {
        // Original text colours are captured once, in the same order as Buttons, so that Reload
        // can undo disableButton.
        m_ButtonTextColors = Array.ConvertAll(Buttons, b => b.GetComponentInChildren<Text>().color);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        GuiManager.instance.IncLayer();
        GuiManager.instance.FocusCenter(GetComponent<WindowOutline>(), true, true);
        GetComponent<CloseableWindow>().AddToStack();

        if (TimeManager.instance != null)
        {
            TimeManager.instance.Pause(true);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);

        GuiManager.instance.CloseMiddle();
        GetComponent<CloseableWindow>().RemoveFromStack();

        if (TimeManager.instance != null)
        {
            TimeManager.instance.Pause(false);
        }
    }

    void Reload()
    {
        // Disabling clears the Button component's enabled flag, which Update also checks before
        // switching tabs.
        System.Action<Button> disableButton = (button) =>
            {
                button.enabled = false;
                button.GetComponentInChildren<Text>().color = DisabledButtonTextColor;
                button.GetComponent<Image>().overrideSprite = DisabledButtonSprite;
            };

        Buttons.ModifyIndexed((button, i) =>
            {
                button.enabled = true;
                button.GetComponentInChildren<Text>().color = m_ButtonTextColors[i];
                button.GetComponent<Image>().overrideSprite = null;
            });

        // Selects the current mode's tab by running its click handlers before the lists are
        // filled.
        Buttons[BalanceSingleton<GameSettings>.instance.CURRENT_MODE].onClick.Invoke();
        List.ModifyIndexed((l, i) =>
            {
                l.Clear();
                SaveLoadManager.GetSaves().Modify(s =>
                    {
                        if (s.mode == i)
                        {
                            l.CreateItem(null).GetComponent<LoadButton>().Init(s);
                        }
                    });

                // The tab of an empty mode is greyed out, except the current mode's tab, which is
                // handled below.
                if (l.Length == 0 && i != BalanceSingleton<GameSettings>.instance.CURRENT_MODE)
                {
                    disableButton(Buttons[i]);
                }
            });

        // If the current mode has no saves, the first mode that has some is selected instead, and
        // only then is the current mode's tab greyed out; if no mode has saves, no tab is clicked,
        // but the current tab is still greyed out.
        if (List[BalanceSingleton<GameSettings>.instance.CURRENT_MODE].Length == 0)
        {
            int modeIdx = Array.FindIndex(List, (ListView view) => { return view.Length > 0; });
            if (modeIdx != -1)
            {
                Buttons[modeIdx].onClick.Invoke();
            }
            disableButton(Buttons[BalanceSingleton<GameSettings>.instance.CURRENT_MODE]);
        }
    }

    void OnEnable()
    {
        Reload();
        SaveLoadController.instance.OnNewSave += Reload;
    }

    void OnDisable()
    {
        SaveLoadController.instance.OnNewSave -= Reload;
    }

    void Update()
    {
        var changeMode = new System.Action<int>(index =>
            {
                if (index < Buttons.Length && Buttons[index].enabled)
                {
                    Buttons[index].onClick.Invoke();
                }
            });
        if (InputService.action.LeftBumper.WasPressed)
        {
            changeMode(0);
        }
        else if (InputService.action.RightBumper.WasPressed)
        {
            changeMode(1);
        }
    }
}
