/*
 * Shows one of three bubble kinds (action, conversation, thoughts) above an NPC, fading it in,
 * holding it, then fading it out. Init caches each slot's child renderers and effect objects, and
 * every other call depends on that. ShowBubble picks a slot by the enum value, and SetIcon arms
 * the timers that Update consumes each frame. Per-kind access counters and SetVisible decide in
 * SetAlpha whether anything is drawn at all. The interactive, forbidden and interest flags drive
 * the effect objects, and OnClick passes clicks on a frame to the Npc.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

public class BubbleController : MonoBehaviour
{
	/// <summary>
	/// Values double as indexes into the per-slot arrays: 0 action, 1 conversation, 2 thoughts;
	/// None (3) falls outside them and is filtered by range checks and the access test.
	/// </summary>
	public enum BubbleActions
	{
		Action,
		Conversation,
		Thoughts,
		None
	}

	/// <summary>
	/// Seconds spent in each of the fade-in and fade-out phases.
	/// </summary>
	public float FadeTime;
	public float ShowDelay;

	public GameObject m_GamepadGuide;

	/// <summary>
	/// Write-only; it re-applies the effect objects only when the value actually changes, and
	/// ShowBubble and HideAll overwrite it.
	/// </summary>
	public bool ActionIsForbidden
	{
		set
		{
			if (m_Forbidden != value)
			{
				m_Forbidden = value;
				UpdateInteractive();
			}
		}
	}

	Npc m_Npc;
	/// <summary>
	/// Per-slot children found in Init, indexed by the BubbleActions value.
	/// </summary>
	CanvasRenderer[] m_Frame = new CanvasRenderer[3];
	CanvasRenderer[] m_Icon = new CanvasRenderer[3];
	CanvasRenderer[] m_Negative = new CanvasRenderer[3];
	GameObject[] m_Effect = new GameObject[3];
	GameObject[] m_FrameEffect = new GameObject[3];

	float m_Show;
	float m_Hide;
	float m_Delay;
	float m_StartTime;
	bool m_IsHidden;
	float m_AlphaKoeff;
	int m_Type;
	bool m_Interactive;
	bool m_Forbidden;
	bool m_Interest;
	/// <summary>
	/// Access counters per kind; SetAlpha draws a kind only while its counter is above zero, so a
	/// count of zero or less hides it even mid-fade.
	/// </summary>
	int m_AccessAction;
	int m_AccessConversation;
	int m_AccessThoughts;
	bool m_IsVisible = true;
	Rect m_ScreenRect;

	public static float Scale = 50f;

	/// <summary>
	/// When true every timer reads unscaled time, so fades keep running while Time.timeScale is
	/// zero.
	/// </summary>
	public bool UnscaledTime { get; set; }

	public void Init(Npc _npc)
	{
		m_ScreenRect = new Rect(0f, 0f, Screen.width, Screen.height);

		m_Npc = _npc;
		m_IsHidden = true;

		// Each of the three children needs frame, icon, negative, effect and interactive_effect
		// descendants, otherwise Find returns null and Init throws.
		Transform[] bubbles = new Transform[3];
		bubbles[0] = transform.Find("action");
		bubbles[1] = transform.Find("conversation");
		bubbles[2] = transform.Find("thoughts");

		for (int i = 0; i < 3; ++i)
		{
			m_Frame[i] = bubbles[i].transform.Find("frame").GetComponent<CanvasRenderer>();
			m_Icon[i] = bubbles[i].transform.Find("icon").GetComponent<CanvasRenderer>();
			m_Negative[i] = bubbles[i].transform.Find("negative").GetComponent<CanvasRenderer>();
			m_Effect[i] = bubbles[i].transform.Find("effect").gameObject;
			m_FrameEffect[i] = bubbles[i].transform.Find("interactive_effect").gameObject;
		}

		HideAll();
	}

	/// <summary>
	/// Counting lets several sources grant the same kind independently, so each AddFlag needs a
	/// matching RemFlag; None is ignored.
	/// </summary>
	public void AddFlag(BubbleActions _flag)
	{
		if (_flag == BubbleActions.Action)
			m_AccessAction++;
		else if (_flag == BubbleActions.Conversation)
			m_AccessConversation++;
		else if (_flag == BubbleActions.Thoughts)
			m_AccessThoughts++;
	}

	public void RemFlag(BubbleActions _flag)
	{
		if (_flag == BubbleActions.Action)
			m_AccessAction--;
		else if (_flag == BubbleActions.Conversation)
			m_AccessConversation--;
		else if (_flag == BubbleActions.Thoughts)
			m_AccessThoughts--;
	}

	/// <summary>
	/// Overrides the count outright, e.g. SetFlag(Action, 0) hides action bubbles regardless of
	/// earlier AddFlag calls.
	/// </summary>
	public void SetFlag(BubbleActions _flag, int _value)
	{
		if (_flag == BubbleActions.Action)
			m_AccessAction = _value;
		else if (_flag == BubbleActions.Conversation)
			m_AccessConversation = _value;
		else if (_flag == BubbleActions.Thoughts)
			m_AccessThoughts = _value;
	}

	/// <summary>
	/// With FadeTime 0.5 and ShowDelay 2, a default bubble is fully opaque from 0.5 s to 2.5 s and
	/// hidden by HideAll at 3 s.
	/// </summary>
	void Update()
	{
		if (m_IsHidden)
			return;

		if (m_Show > 0)
		{
			m_Show -= UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			SetAlpha(Mathf.SmoothStep(0, 1, ((UnscaledTime ? Time.unscaledTime : Time.time) - m_StartTime) / FadeTime));
		}
		else if (m_Delay > 0)
		{
			// Restarting m_StartTime on every hold frame makes the fade-out measure from the end
			// of the hold instead of from SetIcon.
			SetAlpha(1.0f);
			m_Delay -= UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			m_StartTime = (UnscaledTime ? Time.unscaledTime : Time.time);
		}
		else if (m_Delay == -1f)
		{
			// A delay of -1 holds the bubble indefinitely, until HideBubble zeroes m_Delay.
			SetAlpha(1.0f);
			m_StartTime = (UnscaledTime ? Time.unscaledTime : Time.time);
		}
		else
		{
			if (m_Hide > 0)
			{
				m_Hide -= UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
				SetAlpha(Mathf.SmoothStep(1, 0, ((UnscaledTime ? Time.unscaledTime : Time.time) - m_StartTime) / FadeTime));
			}
			else
			{
				HideAll();
			}
		}
	}

	void OnDestroy()
	{
	}

	//PUBLIC METODS

	public void HideBubble()
	{
		// Ends the hold so Update starts the fade-out on its next frame; during fade-in it takes
		// effect once m_Show runs out.
		m_Delay = 0;
	}

	/// <summary>
	/// Only one bubble shows at a time, because HideAll first clears every slot and flag. A _delay
	/// of -2 or less means ShowDelay, -1 means hold until HideBubble, and any other value of zero
	/// or below skips the hold. A None action or a null sprite leaves everything hidden, with
	/// m_Type already set.
	/// </summary>
	public void ShowBubble(BubbleActions _action, Sprite _sprite, float _delay = -2f, bool _negative = false, bool forbidden = false, bool interest = false)
	{
		HideAll();

		m_Type = (int)_action;

		if (_action == BubbleActions.None || _sprite == null)
			return;

		// The negative image replaces the frame image; both renderers still receive the same
		// alpha.
		m_Frame[m_Type].GetComponent<Image>().enabled = !_negative;
		m_Negative[m_Type].GetComponent<Image>().enabled = _negative;

		m_Forbidden = forbidden;
		m_Interest = interest;
		UpdateInteractive();

		SetIcon(_sprite, _delay);
	}

	public void ActionBubble(Sprite _sprite, float _delay = -2f)
	{
		ShowBubble(BubbleActions.Action, _sprite, _delay, false);
	}

	public void ConversationBubble(Sprite _sprite, float _delay = -2f)
	{
		ShowBubble(BubbleActions.Conversation, _sprite, _delay, false);
	}

	public void ThoughtsBubble(Sprite _sprite, float _delay = -2f)
	{
		ShowBubble(BubbleActions.Thoughts, _sprite, _delay, false);
	}

	public void SetInteractive(bool _interactive)
	{
		if (m_Interactive == _interactive)
			return;

		m_Interactive = _interactive;
		UpdateInteractive();
	}

	void UpdateInteractive()
	{
		EnableInteractiveEffect(m_Type, m_Interactive);
	}

	/// <summary>
	/// Rejects m_Type values outside 0..2, such as None. Forbidden takes priority over interest,
	/// and both optional children may be absent.
	/// </summary>
	void EnableInteractiveEffect(int type, bool value)
	{
		if (type < 0 || type >= 3)
			return;
		var forbidden = m_Effect[type].transform.Find("forbidden");
		var interest = m_Effect[type].transform.Find("interest");
		if (forbidden)
			forbidden.gameObject.SetActive(value && m_Forbidden && m_IsVisible);
		if (interest)
			interest.gameObject.SetActive(value && m_Interest && !m_Forbidden && m_IsVisible);

		m_FrameEffect[type].SetActive(value && m_Forbidden && m_IsVisible);
	}

	void SetIcon(Sprite _sprite, float _delay = -2f)
	{
		m_Show = FadeTime;
		m_Delay = (_delay <= -2f) ? ShowDelay : _delay;
		m_Icon[m_Type].GetComponent<Image>().sprite = _sprite;
		m_Hide = FadeTime;
		m_StartTime = (UnscaledTime ? Time.unscaledTime : Time.time);
		m_IsHidden = false;
	}

	public void HideAll()
	{
		for (int i = 0; i < 3; ++i)
		{
			m_Frame[i].SetAlpha(0f);
			m_Frame[i].gameObject.SetActive(false);
			m_Icon[i].SetAlpha(0f);
			m_Negative[i].SetAlpha(0f);
			EnableInteractiveEffect(i, false);
		}
		m_Show = 0f;
		m_Delay = 0f;
		m_Hide = 0f;
		m_IsHidden = true;
		m_Interactive = false;
		m_Interest = false;
		m_Forbidden = false;
	}

	/// <summary>
	/// Draws only the current slot, and only while it is visible and its access counter is
	/// positive. Otherwise it zeroes all slots, so SetVisible(false) or RemFlag hide a bubble
	/// mid-animation. The frame object is deactivated at alpha 0, so a deactivated frame receives
	/// no pointer raycasts.
	/// </summary>
	void SetAlpha(float _koeff)
	{
		m_AlphaKoeff = _koeff;

		BubbleActions type = (BubbleActions)m_Type;
		var hasAccess = (type == BubbleActions.Action && m_AccessAction > 0) ||
						(type == BubbleActions.Conversation && m_AccessConversation > 0) ||
						(type == BubbleActions.Thoughts && m_AccessThoughts > 0);
		var visible = m_IsVisible && hasAccess;

		if (visible && type != BubbleActions.None)
		{
			m_Frame[m_Type].SetAlpha(m_AlphaKoeff);
			m_Frame[m_Type].gameObject.SetActive((m_AlphaKoeff > 0));
			m_Icon[m_Type].SetAlpha(m_AlphaKoeff);
			m_Negative[m_Type].SetAlpha(m_AlphaKoeff);
		}
		else
		{
			for (int i = 0; i < 3; ++i)
			{
				m_Frame[i].SetAlpha(0f);
				m_Frame[i].gameObject.SetActive(false);
				m_Icon[i].SetAlpha(0f);
				m_Negative[i].SetAlpha(0f);
				EnableInteractiveEffect(i, false);
			}
		}
		EnableInteractiveEffect(m_Type, visible);
	}

	/// <summary>
	/// Re-applies the last alpha so the change shows at once, even while no timer is running.
	/// </summary>
	public void SetVisible(bool _value)
	{
		m_IsVisible = _value;
		SetAlpha(m_AlphaKoeff);
	}

	/// <summary>
	/// Looks for the frame hit by the pointer raycast; a null eventData matches the first frame,
	/// the action slot. The loop stops after the first match, whether or not the Npc accepted the
	/// click.
	/// </summary>
	public void OnClick(BaseEventData eventData)
	{
		if (!m_Interactive)
			return;

		foreach (CanvasRenderer child in m_Frame)
		{
			if (eventData == null || (eventData as PointerEventData).pointerCurrentRaycast.gameObject.Equals(child.gameObject))
			{
				// On acceptance the highlight state is dropped, the camera centres on the NPC, and
				// an optional child Animator receives the clicked trigger.
				if (m_Npc.OnClickBubble(child.transform.position))
				{
					m_Forbidden = false;
					m_Interest = false;
					SetInteractive(false);

					RTSCameraController.instance.SmoothToTarget(m_Npc.transform);

					var animator = GetComponentInChildren<Animator>();
					if (animator)
						animator.SetTrigger("clicked");
				}
				break;
			}
		}
	}

	public bool IsInteractive()
	{
		return m_Interactive;
	}

	/// <summary>
	/// True when an action or conversation frame is active and interactive, lies inside the screen
	/// rectangle captured in Init, and the Npc accepts its position.
	/// </summary>
	public bool IsClickable()
	{
		return m_Frame.Any(icon =>
		icon.gameObject.activeSelf &&
		(m_Type == 0 || m_Type == 1) &&
		IsInteractive() &&
		m_ScreenRect.Contains(icon.transform.position) &&
		m_Npc.CanClickBubble(icon.transform.position));
	}
}
