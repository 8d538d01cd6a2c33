/*
 * Shows a fan of action buttons at a clicked world point and lets the player pick one with the
 * mouse or a gamepad. Show makes one button per action at the point's screen position, and Sort
 * gives each a target on an arc. LateUpdate eases the buttons toward those targets each frame.
 * Clicking a button destroys the others and keeps it as a progress indicator pinned to the world
 * point. It stays until the action's callback reports Finished, or until Cancelled brings the
 * running count to zero. A right-button release or any scroll closes the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class PlayerActionsUI : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it points at whichever instance started last.
	/// </summary>
	public static PlayerActionsUI instance;

	public Button ActionButton;

	public GameObject MissingItemBubble;

	public float MissingItemShowTime;

	public int Radius = 100;

	public int MinAngle = 1;

	public float Speed = 0.1f;

	/// <summary>
	/// The two lists are parallel: m_SmoothDump[i] is the target anchored position of m_Button[i],
	/// filled by Sort and cleared together with the buttons in Hide.
	/// </summary>
	private List<Button> m_Button = new List<Button>();
	private List<Vector3> m_SmoothDump = new List<Vector3>();

	private Button m_CurrentButton;

	/// <summary>
	/// Latches a stick move so that one push steps one button; it clears only when the stick
	/// returns to exactly zero.
	/// </summary>
	private bool m_MoveX;

	public bool Shown { get; set; }

	private Image m_Back;

	private Vector3 m_LastHitPos;
	private Button m_ProgressButton;
	private Vector3 m_ProgressButtonPos;
	/// <summary>
	/// Seconds of unscaled time left during which the progress button eases toward its point before
	/// snapping to it.
	/// </summary>
	private float m_SmoothDamped;
	/// <summary>
	/// Count of actions started from the menu whose callback has not yet reported Finished or
	/// Cancelled.
	/// </summary>
	private int m_ProgressCount;

	private float m_MissingItemShowTime;

	void Start()
	{
		instance = this;
		m_Back = GetComponent<Image>();
	}

	void Update()
	{
		if (Input.GetMouseButtonUp(1) || Input.mouseScrollDelta.magnitude != 0)
		{
			Hide();
		}
	}

	void LateUpdate()
	{
		// The count check keeps i a valid index into m_Button. Velocity starts at zero each frame,
		// so each call moves only a step toward the target without momentum.
		for (int i = 0; i < m_SmoothDump.Count && m_SmoothDump.Count <= m_Button.Count; i++)
		{
			Vector3 vel = Vector3.zero;
			RectTransform rt = m_Button[i].transform as RectTransform;
			rt.anchoredPosition3D = Vector3.SmoothDamp(rt.anchoredPosition3D, m_SmoothDump[i], ref vel, Speed);
		}

		if (m_ProgressButton != null)
		{
			var rt = m_ProgressButton.GetComponent<RectTransform>();
			// The world point is projected again every frame, so the progress button follows it as
			// the camera moves.
			var screen_pos = Camera.main.WorldToScreenPoint(m_ProgressButtonPos);

			if (m_SmoothDamped > 0)
			{
				Vector3 vel = Vector3.zero;
				rt.anchoredPosition3D = Vector3.SmoothDamp(rt.anchoredPosition3D, screen_pos, ref vel, Speed);
				m_SmoothDamped -= Time.unscaledDeltaTime;
			}
			else
			{
				rt.anchoredPosition3D = new Vector3(screen_pos.x, screen_pos.y, 0f);
			}
		}

		if (m_MissingItemShowTime > 0)
		{
			MissingItemBubble.SetActive(true);
			m_MissingItemShowTime -= Time.unscaledDeltaTime;
		}
		else
		{
			MissingItemBubble.SetActive(false);
		}

		if (Shown)
		{
			if (InputService.IsGamepad())
			{
				if (m_CurrentButton)
				{
					m_CurrentButton.Select();
				}
				else
				{
					UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
				}

				if (!m_MoveX && Mathf.Abs(InputService.action.LeftStickX) > 0.5f)
				{
					bool right = InputService.action.LeftStickX > 0.5f;
					bool left = InputService.action.LeftStickX < -0.5f;

					if (!left && !right)
						return;

					if (!m_CurrentButton)
						SelectFirst();

					Button nearest = null;
					float lastDist = float.MaxValue;

					// Finds the nearest enabled, interactable button on the pushed side, judged by
					// local x. With the current button at x 10 and a candidate at -20, dist is 30,
					// so the candidate counts for a left push but not a right one.
					for (int i = 0; i < m_Button.Count; i++)
					{
						if (m_CurrentButton && m_CurrentButton != m_Button[i])
						{
							if (!m_Button[i].enabled || !m_Button[i].interactable)
								continue;

							var dist = m_CurrentButton.transform.localPosition.x - m_Button[i].transform.localPosition.x;
							if (left && dist < 0)
								continue;

							if (right && dist > 0)
								continue;

							if (Math.Abs(lastDist) > Math.Abs(dist))
							{
								nearest = m_Button[i];
								lastDist = Math.Abs(dist);
							}
						}
					}

					if (nearest && nearest != m_CurrentButton)
					{
						Select(nearest);
						m_MoveX = true;
					}
				}
				else if(m_MoveX && InputService.action.LeftStickX == 0)
				{
					m_MoveX = false;
				}

				// The current button is cleared after the click, so holding the button does not
				// fire it again on later frames.
				if (m_CurrentButton && InputService.action.Action1.WasPressed)
				{
					m_CurrentButton.onClick.Invoke();
					m_CurrentButton = null;
				}
			}
		}
	}

	void SelectFirst()
	{
		for (int i = 0; i < m_Button.Count; i++)
		{
			if (m_Button[i].interactable)
			{
				Select(m_Button[i]);
				break;
			}
		}
	}

	/// <summary>
	/// A null argument turns off the outline on every button; otherwise the outline moves from the
	/// old selection to the new one.
	/// </summary>
	void Select(Button _button)
	{
		if (!_button)
		{
			Misc.Modify(m_Button, (Button b) => {
				b.GetComponent<Outline>().enabled = false;
			});
		}
		else
		{

			if (m_CurrentButton && m_CurrentButton.GetComponent<Outline>())
				m_CurrentButton.GetComponent<Outline>().enabled = false;

			m_CurrentButton = _button;
			m_CurrentButton.Select();

			if (m_CurrentButton.GetComponent<Outline>())
				m_CurrentButton.GetComponent<Outline>().enabled = true;
		}
	}

	/// <summary>
	/// Closes any open menu first; an empty action array leaves the menu hidden. Every button
	/// starts at the point's screen position and spreads out as LateUpdate eases it toward its Sort
	/// target.
	/// </summary>
	public void Show(PlayerAction[] _actions, Transform _transform, Vector3 _point, Player _player)
	{
		Hide();
		InteractionArea.instance.SelectObject(false);
		if (_actions.Length == 0)
			return;

		Shown = true;

		m_Back.raycastTarget = true;

		m_LastHitPos = _point;
		var pos = Camera.main.WorldToScreenPoint(_point);

		foreach (var a in _actions)
		{
			var button = Instantiate(ActionButton);
			button.transform.SetParent(transform);

			ShowItem(a, button, _player, _transform);

			var rectTransform = button.transform as RectTransform;
			rectTransform.anchoredPosition3D = new Vector3(pos.x, pos.y, 0);
			rectTransform.localScale = Vector3.one;

			m_Button.Add(button);
		}

		Sort();

		if (InputService.IsGamepad())
			SelectFirst();
		else
			Select(null);
	}

	/// <summary>
	/// Same as the other Show, but the point and target come from the raycast hit.
	/// </summary>
	public void Show(PlayerAction[] _actions, RaycastHit _hit, Player _player)
	{
		Hide();
		InteractionArea.instance.SelectObject(false);
		if (_actions.Length == 0)
			return;

		Shown = true;

		m_Back.raycastTarget = true;

		m_LastHitPos = _hit.point;
		var pos = Camera.main.WorldToScreenPoint(_hit.point);

		foreach (var a in _actions)
		{
			var button = Instantiate(ActionButton);
			button.transform.SetParent(transform);

			ShowItem(a, button, _player, _hit.transform);

			var rectTransform = button.transform as RectTransform;
			rectTransform.anchoredPosition3D = new Vector3(pos.x, pos.y, 0);
			rectTransform.localScale = Vector3.one;


			m_Button.Add(button);
		}

		Sort();
		if (InputService.IsGamepad())
			SelectFirst();
		else
			Select(null);
	}

	/// <summary>
	/// The label uses Icon first, then the item's icon, then the localized Description, and last
	/// the Id when Description is empty.
	/// </summary>
	void ShowItem(PlayerAction _action, Button _button, Player _player, Transform _target)
	{

		var text = _button.GetComponentInChildren<Text>();
		var image = _button.transform.Find("image").GetComponent<Image>();

		if (_action.Icon == null)
		{
			if (_action.Item != null)
			{
				_button.image.overrideSprite = _action.Item.icon;
				image.overrideSprite = _action.Item.icon;
			}
			else if (text)
			{
				if (_action.Description.Length > 0)
				{
					text.text = LC.T(_action.Description);
				}
				else
				{
					text.text = _action.Id;
				}
			}
		}
		else
		{
			_button.image.overrideSprite = _action.Icon;
			image.overrideSprite = _action.Icon;
		}

		_button.onClick.AddListener(() =>
		{
			// On a gamepad, a click counts only if Action1 was pressed or released this frame.
			if (InputService.IsGamepad() && !InputService.action.Action1.WasPressed && !InputService.action.Action1.WasReleased)
				return;

			if (_action.CheckMissingItem)
			{
				// When the required item is not in the inventory, the menu closes and the item's
				// bubble appears at the button instead of the action running.
				if (!_player.inventory.Find(_action.Item.name))
				{
					Hide();
					ShowMissingItemBubble(_action.Item, _button.transform.position);
					return;
				}
			}

			Action<Player.PlayerActionCallback.State> callback = (state) =>
			{
				switch (state)
				{
					case Player.PlayerActionCallback.State.Started:
					{
						if (_button)
						{
							var anim = _button.GetComponentInChildren<Animator>(true);
							anim.gameObject.SetActive(true);
							anim.SetFloat("duration_multiplier", 1f / _action.Duration);
						}
					}
					break;
					case Player.PlayerActionCallback.State.Finished:
					{
						// Finished always removes the progress button. Cancelled removes it only
						// once no started action remains: with two started, one cancel leaves the
						// count at 1 and the button in place.
						if (--m_ProgressCount < 0)
							m_ProgressCount = 0;

						StopProgress();
					}
					break;
					case Player.PlayerActionCallback.State.Cancelled:
					{
						if (--m_ProgressCount <= 0)
						{
							m_ProgressCount = 0;

							StopProgress();
						}
					}
					break;
				}
			};

			// Hide keeps this button as the progress indicator. The count rises before TryRun, so
			// a callback that fires at once still balances it.
			Hide(_button);
			m_ProgressCount++;
			_action.Callback.TryRun(_player, _target, _action, callback);
		});
		_button.interactable = _action.Callback.Available(_player, _target, _action);
		_button.GetComponent<Outline>().enabled = false;
		// An unavailable button loses its hover handler and inner image.
		if (!_button.interactable)
		{
			_button.GetComponent<PointerEnterHandler>().enabled = false;
			image.gameObject.SetActive(false);
		}

		var mark = _button.transform.Find("mark").gameObject;
		if (mark != null)
		{
			if (_action.MarkIcon != null)
			{
				mark.GetComponent<Image>().overrideSprite = _action.MarkIcon;
				// The mark shows only on unavailable buttons that have a MarkIcon.
				mark.SetActive(!_button.interactable);
			}
			else
			{
				mark.SetActive(false);
			}
		}

		_button.gameObject.SetActive(true);
	}

	void Sort()
	{
		// Centres the fan on straight up using integer division. With 3 buttons and MinAngle 30,
		// angle is 45 - 15 = 30, giving rotations of 30, 0 and -30 degrees for the Radius offset.
		int angle = (m_Button.Count * MinAngle / 2) - MinAngle / 2;
		int index = 0;

		foreach (var b in m_Button)
			m_SmoothDump.Add((b.transform as RectTransform).anchoredPosition3D + Quaternion.Euler(0, 0, index++ * -MinAngle + angle) * new Vector3(0, Radius, 0));
	}

	/// <summary>
	/// Every button except _except is destroyed and both lists are cleared. _except then becomes
	/// the progress button.
	/// </summary>
	public void Hide(Button _except = null)
	{
		m_Back.raycastTarget = false;

		foreach (var b in m_Button)
		{
			if (b != _except)
				Destroy(b.gameObject);
		}

		m_Button.Clear();
		m_SmoothDump.Clear();

		if (_except != null)
		{
			StartProgress(_except);
		}
		Shown = false;
	}

	void ShowMissingItemBubble(InventoryItemBase item, Vector3 position)
	{
		// LateUpdate shows the bubble while this timer is above zero and counts it down in
		// unscaled time.
		m_MissingItemShowTime = MissingItemShowTime;
		MissingItemBubble.transform.Find("item").GetComponent<Image>().overrideSprite = item.icon;
		MissingItemBubble.transform.position = position;
	}

	void StartProgress(Button _button)
	{
		// Only one progress button exists at a time, so any earlier one is destroyed first.
		StopProgress();

		m_ProgressButton = _button;
		m_ProgressButton.interactable = false;
		m_ProgressButton.GetComponent<Outline>().enabled = false;
		m_ProgressButtonPos = m_LastHitPos;
		m_SmoothDamped = Speed;
	}

	void StopProgress()
	{
		if (m_ProgressButton == null)
			return;

		m_ProgressButton.gameObject.SetActive(false);
		Destroy(m_ProgressButton.gameObject);
		m_ProgressButton = null;
		m_ProgressButtonPos = Vector3.zero;
	}
}
