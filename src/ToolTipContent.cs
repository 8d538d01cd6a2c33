/*
 * Shows a tooltip image after the pointer has rested for m_WaitAppearTime and fades it in over
 * m_ShowHideTime. It places the image beside the mouse, or beside the gamepad's current selection.
 * An exit fades the image out and deactivates it at zero alpha. All timing uses unscaled time, so
 * the tooltip still works while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToolTipContent :  MonoBehaviour 
{
    public Image m_Image;
    public Text m_Text;

    public float m_ShowHideTime = .5f;
    public float m_WaitAppearTime  = .5f;
    public Vector2 m_CursorSize = new Vector2(10, 20);

    /// <summary>
    /// A value of -1 means no appearance is pending. Any value of 0 or more counts down toward
    /// showing.
    /// </summary>
    float m_AppearTimer = -1;
    float m_AlphaTimer;

    float m_StartAlpha;
    float m_EndAlpha;

    /// <summary>
    /// The number of frames left in which the image is repositioned after it appears.
    /// </summary>
    int m_LayoutUpdates;

    RectTransform m_ImageTransform;

    void Start ()
    {
        m_Image.gameObject.SetActive(false);
        m_ImageTransform = m_Image.GetComponent<RectTransform>();
    }

    public void OnPointerEnter() {
        m_AppearTimer = m_WaitAppearTime;
    }

    /// <summary>
    /// The fade-out starts only if the image is visible, and any pending appearance is cancelled in
    /// either case.
    /// </summary>
    public void OnPointerExit() {
        if (m_Image.gameObject.activeSelf) {
            m_AlphaTimer = 0;
            m_StartAlpha = 1;
            m_EndAlpha = 0;
        }
        m_AppearTimer = -1;
    }

    void Update () {
       
        if (m_AppearTimer >= 0) {
            // Clamping by the remaining time makes the timer reach exactly zero, which triggers
            // the appearance below.
            m_AppearTimer -= Mathf.Min (m_AppearTimer, Time.unscaledDeltaTime);
            if (m_AppearTimer == 0) {
                m_Image.gameObject.SetActive(true);
                m_AlphaTimer = 0;
                m_StartAlpha = 0;
                m_EndAlpha = 1;
                m_AppearTimer = -1;
                // The position is recomputed for five frames because ChoisePosition reads
                // sizeDelta, which can change after the newly activated image is laid out.
                m_LayoutUpdates = 5;
                transform.SetAsLastSibling ();
            }
        }
            
        if (m_LayoutUpdates > 0) {
            m_LayoutUpdates--; 
            m_Image.transform.position = ChoisePosition ();
        }

        if (m_Image.gameObject.activeSelf) {
            // Lerp clamps its parameter, so the alpha stays between the start and end values. For
            // example, with 0.5 s fades, 0.25 s into a fade-in gives 0.5.
            float a = Mathf.Lerp (m_StartAlpha, m_EndAlpha, m_AlphaTimer / m_ShowHideTime);
            if (m_EndAlpha == 0 && a == 0) {
                m_Image.gameObject.SetActive (false);
            }
            m_AlphaTimer += Time.unscaledDeltaTime;
            foreach (var item in m_Image.GetComponentsInChildren<CanvasRenderer>()) {
                item.SetAlpha (a);
            }
        }
    }
        
    public string text {
        get { return m_Text.text; }
        set { m_Text.text = LC.T(value); }
    }

    /// <summary>
    /// Places the image to the right of the point if it fits within the camera's pixel width;
    /// otherwise it flips the pivot to the image's right edge. For example, with a width of 1920,
    /// an image 300 wide and the mouse at x=1700, the sum 1700+300+10 exceeds 1920, so pivot.x
    /// becomes 1 and x becomes 1690. Vertically, the image hangs below the point unless that would
    /// go past the bottom edge.
    /// </summary>
    Vector2 ChoisePosition() {
        Vector3 pos = Input.mousePosition;
        if (InputService.IsGamepad()) {
            var selectable = GuiManager.instance.GetCurrent();
            if (selectable) {
                // A null camera converts the selection's position for a screen-space overlay
                // canvas.
                pos = (Vector3)RectTransformUtility.
                    WorldToScreenPoint (null, selectable.gameObject.transform.position);
            }
        }
        Vector2 pivot = new Vector2();
        
        float width = m_ImageTransform.sizeDelta.x;
        if (pos.x + width + m_CursorSize.x <= Camera.main.pixelWidth)
        {
            pivot.x = 0;
            pos.x += m_CursorSize.x;
        }
        else
        {
            pivot.x = 1;
            pos.x -= m_CursorSize.x;
        }

        float height = m_ImageTransform.sizeDelta.y;
        if (pos.y - height - m_CursorSize.y >= 0)
        {
            pivot.y = 1;
            pos.y -= m_CursorSize.y;
        }
        else
        {
            // When there is no room below, the image's bottom edge sits at the point with no
            // vertical offset.
            pivot.y = 0;
        }

        m_ImageTransform.pivot = pivot;
        return pos;
    }
}
