/*
 * Scrolls its ScrollRect vertically with the right stick, but only while the right trigger is not
 * held.
 */
using UnityEngine;
using UnityEngine.UI;
using Controller;
using InControl;

[RequireComponent(typeof(ScrollRect))]
public class ScrollByStick : MonoBehaviour {
    private ScrollRect m_ScrollRect;
    private RectTransform m_RectTransform;
    private RectTransform m_ContentRectTransform;
    private RectTransform m_SelectedRectTransform;
    public float scrollSpeed = 70.0f;

    public bool Enabled = true;

    void Awake()
    {
        m_ScrollRect = GetComponent<ScrollRect>();
        m_RectTransform = GetComponent<RectTransform>();
        m_ContentRectTransform = m_ScrollRect.content;
    }

    void OnEnable()
    {
        Enabled = true;
    }

    void Update()
    {
        if (Enabled)
        {
            if ((InputService.action.RightStickY) && (!InputService.action.RightTrigger))
            {
                var ry = InputService.action.RightStickY;
                // Converts the normalized position to pixels over the scrollable range and adds
                // the stick push. Example: content 1000 and view 400 give a range of 600; at 0.5
                // that is 300, and a full push at speed 70 makes 370, about 0.62 after dividing
                // back.
                var offset_scroll = ((m_ContentRectTransform.rect.height - m_RectTransform.rect.height) * m_ScrollRect.normalizedPosition.y) + ry * scrollSpeed;

                var normalized = offset_scroll / (m_ContentRectTransform.rect.height - m_RectTransform.rect.height);
                if (normalized > 1.0f) normalized = 1.0f;
                if (normalized < 0.0f) normalized = 0;

				// Eases toward the target instead of jumping there; unscaled time keeps scrolling
				// working while the game is paused, and x is always set to 0.
				m_ScrollRect.normalizedPosition = Vector2.Lerp(m_ScrollRect.normalizedPosition, new Vector2(0, normalized), scrollSpeed * Time.unscaledDeltaTime);
            }
        }

    }
}
