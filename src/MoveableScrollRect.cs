/*
 * Keeps the gamepad-selected item of a ScrollRect in view. Each frame while a gamepad is in use,
 * Update finds the current GamepadSelectable among the children and eases the scroll toward it.
 * While a target exists, ScrollByStick is disabled so that stick input does not compete with this
 * scrolling. When there is no target, stick scrolling is turned back on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (ScrollRect))]
public class MoveableScrollRect : MonoBehaviour 
{
    ScrollRect m_Scroll;
    RectTransform m_Content;
    RectTransform m_MaskTransform;
    ScrollByStick m_StickScroll;
    [SerializeField] private float m_SmoothScrollSpeed = 3f;

    private void Awake()
    {
        m_Scroll = GetComponent<ScrollRect>();
        m_Content = m_Scroll.content;
        m_MaskTransform = m_Scroll.GetComponent<RectTransform>();
        m_StickScroll = GetComponent<ScrollByStick>();
    }

    private void Update()
    {
        if (InputService.IsGamepad())
        {
            var selectableUi = GetComponentsInChildren<GamepadSelectable>().FirstOrDefault(s =>
                s == GuiManager.instance.CurrentSelectable);
            MoveToItem(selectableUi, true);
        }
    }

	public void MoveToItem(MonoBehaviour target, bool smooth = false)
	{
		MoveToItem(!target ? null : target.gameObject, smooth);
	}

	public void MoveToItem( GameObject target, bool smooth = false )
	{
		MoveToItem(!target ? null : target.GetComponent<RectTransform>(), smooth);
	}

	public void MoveToItem(RectTransform target, bool smooth = false)
	{
		if (!target)
		{
			if (m_StickScroll)
			{
				m_StickScroll.Enabled = true;
			}

			return;
		}

		if (m_StickScroll)
		{
			m_StickScroll.Enabled = false;
		}

		Vector2 viewportSize = m_MaskTransform.rect.size * 0.5f;
		var contentSize = m_Content.rect.size;
		// The target's position in content space, shifted by half its size; a 100x40 item is
		// offset by (50, 20).
		var targetCenterPosition = m_Content.InverseTransformPoint(target.position) + new Vector3(target.rect.size.x, target.rect.size.y, 0f) * 0.5f;

		// Maps that point to a 0 to 1 scroll position. The y value is negated because content
		// extends downward, and it is then flipped so that 1 means the top, as ScrollRect expects.
		var vp = new Vector2(Mathf.Clamp01(targetCenterPosition.x / (contentSize.x - viewportSize.x)),
			1 - Mathf.Clamp01(targetCenterPosition.y / -(contentSize.y - viewportSize.y)));
		// Each axis is pushed by the ratio of half the viewport to the content size, then clamped
		// back into 0 to 1.
		var grid_size = new Vector2(viewportSize.x / contentSize.x, viewportSize.y / contentSize.y);
		vp.x  -= (1 - vp.x) * grid_size.x;
		vp.y += vp.y * grid_size.y;
		vp.x = Mathf.Clamp01(vp.x);
		vp.y = Mathf.Clamp01(vp.y);

		if (smooth)
		{
			// Moves at most m_SmoothScrollSpeed per unscaled second. At speed 3 and 60 fps that is
			// 0.05 per frame, so a full 0 to 1 move takes a third of a second, even while paused.
			m_Scroll.normalizedPosition = Vector2.MoveTowards(m_Scroll.normalizedPosition, vp, m_SmoothScrollSpeed * Time.unscaledDeltaTime);
		}
		else
		{
			m_Scroll.normalizedPosition = vp;
		}
	}
}
