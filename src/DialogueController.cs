/*
 * Lays out a two-sided dialogue widget. SetOrientation chooses the side for the NPC's avatar and
 * answer bubble, and the player's avatar and choice button go on the other side. SetNpcAvatar then
 * fills the NPC portrait on the chosen side. The start and end handlers show or hide the widget
 * along with its blocking image and lock or release camera dragging. SetOrientation must come
 * before SetNpcAvatar, since m_NpcAvatar is only assigned there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class DialogueController : BehaviourSingleton<DialogueController>
{
	public string ContinueLabel;

	public Sprite Player;
	public Color PlayerBubbleColor;

	public GameObject Widget;

	public Button RightChoice;
	public Text RightAnswer;
	public RawImage RightAvatar;

	public Button LeftChoice;
	public Text LeftAnswer;
	public RawImage LeftAvatar;

	private Image m_Blocker;

	private List<Button> m_Buttons;

	private RawImage m_NpcAvatar;

	private Text m_Answer;
	private Button m_Choice;

	public void SetNpcAvatar(Sprite _sprite)
	{
		// Uses the sprite's whole texture, not just the sprite's rectangle.
		m_NpcAvatar.texture = _sprite.texture;
	}

	public void SetOrientation(bool _right)
	{
		// Resets all four answer and choice objects so only the chosen pair is shown afterwards.
		DisableAll();

		// True puts the NPC on the right and the player's choice on the left; false mirrors it.
		if(_right)
		{
			m_NpcAvatar = RightAvatar;
			m_Answer = RightAnswer;
			m_Choice = LeftChoice;

			LeftAvatar.texture = Player.texture;
		}
		else
		{
			m_NpcAvatar = LeftAvatar;
			m_Answer = LeftAnswer;
			m_Choice = RightChoice;

			RightAvatar.texture = Player.texture;
		}

		m_Answer.gameObject.SetActive(true);
		m_Choice.gameObject.SetActive(true);

		// Each bubble is the parent's Image: the NPC bubble is white and the player bubble uses
		// PlayerBubbleColor.
		m_Answer.transform.parent.GetComponent<Image>().color = Color.white;
		m_Choice.transform.parent.GetComponent<Image>().color = PlayerBubbleColor;
	}

	private void Start()
	{
		// The Image on this object blocks input behind the dialogue while it is enabled.
		m_Blocker = GetComponent<Image>();
		Widget.SetActive(false);

		m_Buttons = new List<Button>();

		DisableAll();

		// Removes any click listeners already set on both choice buttons, including ones assigned
		// in the inspector.
		RightChoice.onClick.RemoveAllListeners();
		LeftChoice.onClick.RemoveAllListeners();
	}

	void Update()
	{

	}

	private void DisableAll()
	{
		RightChoice.gameObject.SetActive(false);
		RightAnswer.gameObject.SetActive(false);
		LeftChoice.gameObject.SetActive(false);
		LeftAnswer.gameObject.SetActive(false);
	}

	private void OnStartedHandler()
	{
		m_Blocker.enabled = true;
		Widget.SetActive(true);

		// Stops camera dragging while the dialogue is open; OnEndedHandler releases it.
		RTSCameraController.instance.LockDrag = true;
	}
	
	private void OnEndedHandler()
	{
		m_Blocker.enabled = false;
		Widget.SetActive(false);

		RTSCameraController.instance.LockDrag = false;
	}
}
