/*
 * Shows an in-game debug log that the D key toggles. All Log overloads end in Log(message,
 * colour). That method clones the TextElement template into the template's own parent, so the
 * clone joins the same layout list, then sets its text and colour and activates it. m_This is set
 * in Start, so logging before the console has started is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour
{
	private static DebugConsole m_This = null;

	public Text TextElement;
	public ScrollRect Scroll;

	private bool m_Show;
	private Image m_Back;

	public static void Log(string _header, string _message)
	{
		Log(_header, _message, Color.white);
	}

	public static void Log(string _header, string _message, Color _color)
	{
		// Header and message are joined as "header: message".
		Log(_header + ": " + _message, _color);
	}

	public static void Log(string _message)
	{
		Log(_message, Color.white);
	}

	public static void Log(string _message, Color _color)
	{
		if (m_This == null)
			return;
		Text t = GameObject.Instantiate<Text>(m_This.TextElement);
		t.transform.SetParent(m_This.TextElement.transform.parent);
		// Scale is reset to one after reparenting so the clone matches the template's size.
		t.transform.localScale = Vector3.one;
		t.text = _message;
		t.color = _color;
		// The clone is activated explicitly, so the template itself can stay inactive.
		t.gameObject.SetActive(true);
	}

	private void Start()
	{
		m_Show = false;
		m_This = this;
		// A normalized position of 1 scrolls the view to the top.
		Scroll.verticalNormalizedPosition = 1.0f;
		m_Back = GetComponent<Image>();
		UpdateVisibility();
	}

	private void Update()
	{
		if(UnityEngine.Input.GetKeyDown(KeyCode.D))
		{
			m_Show = !m_Show;
			UpdateVisibility();
		}
	}

	private void UpdateVisibility()
	{
		// Hiding turns off both the background image and the scroll view, while this object stays
		// active so Update still reads the key.
		m_Back.enabled = m_Show;
		Scroll.gameObject.SetActive(m_Show);
	}
}
