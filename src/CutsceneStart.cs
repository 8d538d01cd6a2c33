/*
 * Plays the intro cutscene and loads the game scene when it ends or when the player skips it. If
 * AnyKeyText is set, the cutscene waits for a first key press, which fires the Animator "change"
 * trigger. Otherwise it counts as started at once. Once started, holding any key first uses up a
 * one-second pre-delay, then fades in the skip labels and counts SkipDelay down. Releasing the key
 * fades the labels out and resets the countdown. When the countdown reaches zero, or the animation
 * calls OnAnimationFinish, the game scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutsceneStart : MonoBehaviour 
{
	public GameObject AnyKeyText;

	public float SkipDelay = 0.0f;
	public Text Skip;
	public Text SkipTimer;
	public float FadeSpeed = 0.1f;

	private Animator anim;

	/// <summary>
	/// Uses scaled time and is never reset, so releasing the key keeps the progress already made.
	/// </summary>
	private float m_PreSkipDelay = 1.0f;
	private bool m_Started = false;
	private float m_SkipDelay = 0.0f;

	void Start ()
	{
		anim = this.GetComponent<Animator>();
		m_SkipDelay = SkipDelay;

		if (AnyKeyText)
		{
			AnyKeyText.SetActive(true);
		}
		else
		{
			// With no prompt object there is nothing to wait for, so holding a key can start the
			// skip countdown straight away.
			m_Started = true;
		}

		Skip.CrossFadeAlpha(0.0f, 0, true);
		SkipTimer.CrossFadeAlpha(0.0f, 0, true);
	}

	void Update ()
	{
		if (Input.anyKey)
		{
			if (m_Started)
			{
				if (m_PreSkipDelay > 0.0f)
				{
					m_PreSkipDelay -= Time.deltaTime;
				}
				else
				{
					if (m_SkipDelay > 0.0f)
					{
						// Only true on the first counting frame after a reset, so the fade-in
						// starts once per hold.
						if (m_SkipDelay == SkipDelay)
						{
							Skip.CrossFadeAlpha(1.0f, FadeSpeed, true);
							SkipTimer.CrossFadeAlpha(1.0f, FadeSpeed, true);
						}
						
						// Rounds up for display: 0.4 s left shows RoundToInt(1.4) = 1.
						SkipTimer.text = Mathf.RoundToInt(m_SkipDelay + 1.0f).ToString();
						m_SkipDelay -= Time.unscaledDeltaTime;
					}
					else
					{
						OnAnimationFinish();
						Skip.gameObject.SetActive(false);
						SkipTimer.gameObject.SetActive(false);
					}
				}
			}
		}
		else
		{
			if (m_SkipDelay != SkipDelay)
			{
				Skip.CrossFadeAlpha(0.0f, FadeSpeed, true);
				SkipTimer.CrossFadeAlpha(0.0f, FadeSpeed, true);
			}

			m_SkipDelay = SkipDelay;
		}

		// Runs after the hold check, so the frame that starts the cutscene does not count toward
		// skipping.
		if (Input.anyKeyDown && AnyKeyText && !m_Started)
		{
			m_Started = true;
			anim.SetTrigger("change");
			AnyKeyText.SetActive(false);
		}
	}

	public void OnAnimationFinish()
	{
		// Both the skip path and an animation event can call this, and the guard makes the scene
		// load only once.
		if (!this.enabled)
		{
			return;
		}

		this.enabled = false;
		SaveLoadController.instance.LoadSceneAsync(ChapterSettings.SceneTypes.Game, null);
	}
}
