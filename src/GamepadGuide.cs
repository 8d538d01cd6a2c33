/*
 * Drives a gamepad button legend image that appears only while a controller is in use. Input-type
 * changes, active-device changes and GamepadUIController button presses all lead to UpdateScheme,
 * which picks the legend sprite and decides visibility. Show then either toggles the object at
 * once or fades the CanvasRenderer alpha, with one fade coroutine at a time. Guides tied to a
 * GamepadSelectable show only while that selectable is GuiManager's current one.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using UnityEngine.SceneManagement;


public class GamepadGuide : MonoBehaviour
{
    [SerializeField] private bool m_IsHidden;
    [SerializeField] bool AutoLegend;
    [SerializeField] private bool m_GuiLegend;

    [SerializeField] private Sprite XBOXLegend;
    [SerializeField] private Sprite PSLegend;

    private Image m_Image;
    private CanvasRenderer m_Renderer;
    private IEnumerator m_EffectCoroutine;
    private const float m_ShowSpeed = 4f;
    private GamepadSelectable m_Selectable;

    /// <summary>
    /// Handlers are kept in fields so that Unsubscribe removes the same delegate instances that
    /// Awake added.
    /// </summary>
    private Action<InControl.BindingSourceType> typeCallback;
    private Action<InControl.InputDevice> deviceCallback;
    private Action<InControl.PlayerAction> actionCallback;
    private Action updateScheme;
    private Action hideAndUpdateScheme;

    protected virtual bool IsSelectable()
    {
        return false;
    }

    void Awake()
    {
        m_Image = GetComponent<Image>();
        m_Renderer = GetComponent<CanvasRenderer>();

        if (IsSelectable())
        {
            m_Selectable = GetComponentInParent<GamepadSelectable>();
            m_Selectable.OnSelectionChanged += UpdateScheme;
        }

        updateScheme = () =>
        {
            if(m_GuiLegend)
                m_IsHidden = false;
            UpdateScheme();
        };

        // For GUI legends, each button press reported by GamepadUIController flips the saved
        // hidden state, so the legend can be switched on and off.
        hideAndUpdateScheme = () =>
        {
            if(m_GuiLegend)
            {
                m_IsHidden = !m_IsHidden;
                UpdateScheme();
            }
        };

        typeCallback = (BindingSourceType t) => updateScheme();
        deviceCallback = (InputDevice d) => updateScheme();
        actionCallback = (InControl.PlayerAction a) => hideAndUpdateScheme();

        InputService.action.OnLastInputTypeChanged += typeCallback;
        InControl.InputManager.OnActiveDeviceChanged += deviceCallback;
        if (GamepadUIController.instance)
            GamepadUIController.instance.OnButtonPressed += actionCallback;

        gameObject.SetActive(!InputService.IsMouse());

        UpdateScheme();
    }

    void OnDestroy()
    {
        Unsubscribe();
    }

    void OnEnable()
    {
        UpdateScheme();
    }

    void OnDisable()
    {
        // Unity's null check is true only once the object is destroyed. A plain disable therefore
        // keeps the subscriptions, and the guide can reactivate itself when the input changes.
        if (gameObject == null)
            Unsubscribe();
    }

    void Unsubscribe()
    {
        InputService.action.OnLastInputTypeChanged -= typeCallback;
        InControl.InputManager.OnActiveDeviceChanged -= deviceCallback;
        if (GamepadUIController.instance)
            GamepadUIController.instance.OnButtonPressed -= actionCallback;

        if (IsSelectable())
            m_Selectable.OnSelectionChanged -= UpdateScheme;
    }

    /// <summary>
    /// The bool parameter only lets this method subscribe to OnSelectionChanged; the selection is
    /// read from GuiManager instead. Show gets saveState false so the stored hidden state survives,
    /// and selectable guides are forced to toggle without fading.
    /// </summary>
    void UpdateScheme(bool selected = false)
    {
        if (AutoLegend)
            UpdateLegend();

        var show = !InputService.IsMouse() && (IsSelectable() ? GuiManager.instance.CurrentSelectable == m_Selectable : !m_IsHidden);
        Show(show, false, IsSelectable());
    }

    void UpdateLegend()
    {
        // The PS sprite is used only when one is assigned. Other non-mouse types fall back to the
        // Xbox sprite, and under mouse input the sprite is left unchanged.
        if (InputService.inputType == InputService.InputTypes.PSController && PSLegend)
            m_Image.sprite = PSLegend;
        else if (InputService.inputType != InputService.InputTypes.Mouse && XBOXLegend)
            m_Image.sprite = XBOXLegend;
    }

    public void Show(bool show, bool saveState = true, bool force = false)
    {
        if (gameObject == null)
            return;

        if (m_Renderer && !force)
        {
            // A hidden object is activated at zero alpha first, because coroutines need an active
            // object and the fade starts from transparent.
            if(show && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                m_Renderer.SetAlpha(0f);
            }

            StartEffect(show == false ? HideSmooth() : ShowSmooth());
        }
        else
            gameObject.SetActive(show);

        if (saveState)
            m_IsHidden = !show;
    }

    void StartEffect(IEnumerator coroutine)
    {
        if (!gameObject.activeInHierarchy || m_Renderer == null)
            return;

        // Stopping the previous fade keeps a show and a hide from changing alpha at the same time.
        if (m_EffectCoroutine != null)
            StopCoroutine(m_EffectCoroutine);

        m_EffectCoroutine = coroutine;
        StartCoroutine(m_EffectCoroutine);
    }

    IEnumerator HideSmooth()
    {
        if (!gameObject.activeSelf)
            yield break;

        while (m_Renderer.GetAlpha() > 0.05f)
        {
            // Each frame, alpha moves a fraction of 4 × unscaled delta time toward the target,
            // about 0.067 at 60 fps, so fades still run when the time scale is zero. The loop
            // stops at 0.05 or 0.95.
            m_Renderer.SetAlpha(Mathf.Lerp(m_Renderer.GetAlpha(), 0f, m_ShowSpeed * Time.unscaledDeltaTime));
            yield return new WaitForEndOfFrame();
        }

        gameObject.SetActive(false);
    }

    IEnumerator ShowSmooth()
    {
        while (m_Renderer.GetAlpha() < 0.95f)
        {
            m_Renderer.SetAlpha(Mathf.Lerp(m_Renderer.GetAlpha(), 1f, m_ShowSpeed * Time.unscaledDeltaTime));
            yield return new WaitForEndOfFrame();
        }
    }
}
