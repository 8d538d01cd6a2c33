/*
 * Two-sided mail page that eases its content around the y axis toward 0 or 180 degrees and shows
 * the matching side. It reports views and text changes to the MailboxController under its
 * GameObject name.
 */
using UnityEngine;

public class MailboxPage : MonoBehaviour
{
	public GameObject Face;
	public GameObject Back;
	public GameObject Content;

	public LocalizedText FaceTitle;
	public LocalizedText FaceText;

	public LocalizedText BackTitle;
	public LocalizedText BackText;

	public bool Flipped { get; private set; }

	public float FlipSpeed = 0.2f;

	float m_NewspaperAngle;

	void Start()
	{

	}

	void Update()
	{
		var euler_target = Content.transform.eulerAngles;
		float unused_velocity = 0;
		// Uses unscaled time so the flip still animates while the game is paused.
		euler_target.y = Mathf.SmoothDamp(euler_target.y, m_NewspaperAngle, ref unused_velocity, FlipSpeed, float.PositiveInfinity, Time.unscaledDeltaTime);
		Content.transform.eulerAngles = euler_target;
		// At exactly 90 degrees neither side is active.
		Face.SetActive(euler_target.y < 90);
		Back.SetActive(euler_target.y > 90);
	}

	public void Flip()
	{
		if (Flipped)
		{
			m_NewspaperAngle = 0;
		}
		else
		{
			m_NewspaperAngle = 180;
		}
		Flipped = !Flipped;
		// !Flipped is the side now facing, so after flipping to the back it reports false.
		BehaviourSingleton<MailboxController>.instance.OnPageViewed(gameObject.name, !Flipped);
	}

	public void ForceFlipToFaceSide() // HACK return to face side
	{
		// Snaps the rotation at once instead of easing, and reports no view.
		m_NewspaperAngle = 0;
		var euler_target = Content.transform.eulerAngles;
		euler_target.y = m_NewspaperAngle;
		Content.transform.eulerAngles = euler_target;
		Flipped = false;
		Face.SetActive(true);
		Back.SetActive(false); 
	}

	public void SetTitleFace(string value)
	{
		if (FaceTitle != null)
		{
			FaceTitle.text = value;
		}
		// Each setter reports an update for its side even when the text field is unassigned.
		BehaviourSingleton<MailboxController>.instance.OnMailboxUpdated(gameObject.name, true);
	}

	public void SetTitleBack(string value)
	{
		if (BackTitle != null)
		{
			BackTitle.text = value;
		}
		BehaviourSingleton<MailboxController>.instance.OnMailboxUpdated(gameObject.name, false);
	}

	public void SetTextFace(string value)
	{
		if (FaceText != null)
		{
			FaceText.text = value;
		}
		BehaviourSingleton<MailboxController>.instance.OnMailboxUpdated(gameObject.name, true);
	}

	public void SetTextBack(string value)
	{
		if (BackText != null)
		{
			BackText.text = value;
		}
		BehaviourSingleton<MailboxController>.instance.OnMailboxUpdated(gameObject.name, false);
	}
}
