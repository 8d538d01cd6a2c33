/*
 * Drives the in-game HUD. Each frame it writes the date, the displayed money and state points, the
 * clock hand angle and the clock's day/night flag. Funds change events add up a pending
 * difference, trigger an add or remove animation and, after a delay, count the shown value toward
 * its target with a lerp coroutine. The acceleration and pause toggles forward to TimeManager, and
 * other methods open windows. Debug builds can toggle the cheat and debug panels with C and save
 * with the I+O+P chord.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;

public class SceneGui : BehaviourSingleton<SceneGui>
{
	public GameObject m_Cheats;
	public GameObject m_Debug;
	public Text m_MoneyText;
	public Text m_MoneyAddText;
	public Text m_MoneyRemoveText;
	public Animator m_MoneyAnimator;
	public Text m_StatePointsText;
	public Text m_StatePointsAddText;
	public Text m_StatePointsRemoveText;
	public Animator m_StatePointsAnimator;
	public Text m_DateText;
	public Transform m_ClockArrow;
	public Animator m_ClockAnimator;
	public Toggle m_AccelerationButton;
	public Toggle m_PauseButton;
	public float m_AddMoneyEffectTime = 1.0f;
	public float m_AddStatePointsEffectTime = 1.0f;

	public PropsInventoryWindow m_PropsInventoryWindow;
	public NpcShopWindow m_NpcShopWindow;
	public ShopWindow m_ShopWindow;
	public ApartmentWindow m_ApartmentWindow;
	public TelegramsController m_Telegram;
	public Worktable m_Worktable;
	public AudioSource m_MoneyAudio;
	public AudioSource m_ClockAudio;
	public Toggle m_FakeToggle;

	public bool OverrideDateFormat { get; private set; }

	// Use this for initialization
	void Start()
	{
		// Debug console
		if (!UnityEngine.Debug.isDebugBuild)
		{
			// Outside debug builds both panels stay hidden, because Update toggles them only in
			// debug builds.
			m_Cheats.SetActive(false);
			m_Debug.SetActive(false);
		}

		m_AccelerationButton.onValueChanged.AddListener((bool value) =>
		{
			m_AccelerationButton.GetComponent<Animator>().SetBool("Pressed", value);
			m_AccelerationButton.GetComponent<Animator>().SetBool("Normal", !value);
			EventSystem.current.SetSelectedGameObject(null);
			if (TimeManager.instance.paused)
				m_PauseButton.isOn = false;
			TimeManager.instance.SpeedUp(value);
		});

		m_PauseButton.onValueChanged.AddListener((bool value) =>
		{
			FloorSelector.instance.Hide(false);
			m_PauseButton.GetComponent<Animator>().SetBool("Pressed", value);
			m_PauseButton.GetComponent<Animator>().SetBool("Normal", !value);
			EventSystem.current.SetSelectedGameObject(null);
			TimeManager.instance.Pause(value);
		});

		Funds.instance.ChangeMoneyEvent += (int diff) =>
		{
			// Differences add up. For example, +50 and then −20 before the count finishes leaves
			// 30, which shows in the add text.
			m_MoneyDiff += diff;
			float delay = 1.25f;
			float roll = 0.87f;
			if (m_MoneyDiff > 0)
			{
				m_MoneyAddText.text = m_MoneyDiff.ToString();
			}
			else
			{
				m_MoneyRemoveText.text = m_MoneyDiff.ToString();
				// A net loss uses a longer delay and a smaller roll value than a gain.
				delay = 1.3f;
				roll = 0.79f;
			}
			m_MoneyAudio.Play();
			// Only one count animation runs at a time. A change that arrives during the run only
			// updates the diff text, and completion snaps the value to Funds.instance.money.
			if (!m_MoneyEffect)
			{
				m_MoneyEffect = true;
				m_MoneyAnimator.SetTrigger(m_MoneyDiff > 0 ? "Add" : "Remove");
				// The lerp start and end are read when the delay fires, so changes made during the
				// delay are part of the target.
				Misc.DelayedAction(this, delay, () => { StartCoroutine(Actions.Lerp(m_MoneyValue, m_MoneyValue + m_MoneyDiff, roll, (float val, bool complete) => { m_MoneyValue = (int)val; if (complete) { m_MoneyDiff = 0; m_MoneyEffect = false; m_MoneyValue = Funds.instance.money; } })); });
			}
		};

		Funds.instance.ChangeStatePointsEvent += (int diff) =>
		{
			m_StatePointsDiff += diff;
			float delay = 1.25f;
			float roll = 0.87f;
			if (m_StatePointsDiff > 0)
			{
				m_StatePointsAddText.text = m_StatePointsDiff.ToString();
			}
			else
			{
				m_StatePointsRemoveText.text = m_StatePointsDiff.ToString();
				delay = 1.3f;
				roll = 0.79f;
			}
			m_MoneyAudio.Play();
			if (!m_StatePointsEffect)
			{
				m_StatePointsEffect = true;
				m_StatePointsAnimator.SetTrigger(m_StatePointsDiff > 0 ? "Add" : "Remove");
				// State points lerp straight toward Funds.instance.statePoints rather than value
				// plus diff. The money sound plays here too.
				Misc.DelayedAction(this, delay, () => { StartCoroutine(Actions.Lerp(m_StatePointsValue, Funds.instance.statePoints, roll, (float val, bool complete) => { m_StatePointsValue = (int)val; if (complete) { m_StatePointsDiff = 0; m_StatePointsEffect = false; m_StatePointsValue = Funds.instance.statePoints; } })); });
			}
		};

		// The true argument includes inactive children, so the menu is found even while hidden.
		m_IngameMenu = GameObject.Find("OverlappingWindows").GetComponentInChildren<InGameMenuWindow>(true);
		LanguageSettings.Language current = Localization.instance.m_Settings.SupportedLanguages.FirstOrDefault(l => l.Lang == Localization.instance.currentLanguage);
		// A language missing from the supported list keeps the day-first order.
		OverrideDateFormat = current != null && current.OverrideDateFormat;
	}

	public void AccelerationOff() //For some reason EventSystem.current.SetSelectedGameObject(null); does not work properly
	{
		m_AccelerationButton.isOn = false;
	}

	public void PauseOff() //For some reason EventSystem.current.SetSelectedGameObject(null); does not work properly
	{
		m_PauseButton.isOn = false;
	}

	public GameObject FindChildObject(string path)
	{
		return this.transform.Find(path).gameObject;
	}

	public void ShowPropsInventoty(SearchableProps props)
	{
		AccelerationOff();
		m_PropsInventoryWindow.Show(props);
	}

	public void ClosePropsInventory()
	{
		m_PropsInventoryWindow.Close();
	}

	void Update()
	{
		DateTime dateTime = TimeManager.instance.DateTime;
		if (OverrideDateFormat)
		{
			m_DateText.text = String.Format("{0} {1}", Misc.MonthToString(dateTime.Month), dateTime.Day.ToString());
		}
		else
		{
			m_DateText.text = String.Format("{0} {1}", dateTime.Day.ToString(), Misc.MonthToString(dateTime.Month));
		}

		m_MoneyText.text = m_MoneyValue.ToString();
		m_StatePointsText.text = m_StatePointsValue.ToString();

		// The angle is hour modulo 12 plus fractional minutes and seconds, at 30 degrees per hour,
		// negated so the hand turns clockwise. For example, 15:30:00 gives −(3 + 0.5) × 30 = −105
		// degrees.
		float angle = -(((float)dateTime.Hour % 12f) + ((float)dateTime.Minute) / 60f + ((float)dateTime.Second) / 3600f) * 360f / 12f;
		m_ClockArrow.transform.localEulerAngles = new Vector3(0, 0, angle);

		if (UnityEngine.Debug.isDebugBuild)
		{
			if (Input.GetKeyDown(KeyCode.C))
			{
				m_Cheats.SetActive(!m_Cheats.activeSelf);
				m_Debug.SetActive(!m_Debug.activeSelf);
			}
			// This saves on the frame the last of I, O and P goes down while the other two are
			// held.
			if (Input.GetKey(KeyCode.I) && Input.GetKey(KeyCode.O) && Input.GetKey(KeyCode.P) && (Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.O) || Input.GetKeyDown(KeyCode.P)))
			{
				SaveLoadController.instance.Save();
			}
		}

		DateTime time_now = TimeManager.instance.DateTime;
		// Day runs from the dawn hour inclusive to the sundown hour exclusive. The clock sound
		// plays only on a frame where the flag flips.
		bool day = time_now.Hour >= BalanceSingleton<GameSettings>.instance.m_DawnHour && time_now.Hour < BalanceSingleton<GameSettings>.instance.m_SundownHour;
		if (m_ClockAnimator.GetBool("day") != day)
		{
			m_ClockAudio.Play();
		}
		m_ClockAnimator.SetBool("day", day);
	}

	public void UpdateFunds(int money, int state_points)
	{
		// These values are set without animation. A running lerp overwrites them on its next step.
		m_MoneyValue = money;
		m_StatePointsValue = state_points;
	}

	public void ShowNpcShopWindow(Npc npc)
	{
		m_NpcShopWindow.Show(npc);
	}

	public void ShowApartmentWindow(Apartment apartment)
	{
		Book.instance.OpenDossierPage(apartment);
	}

	public void ShowWorktable()
	{
		AccelerationOff();
		m_Worktable.Show(true);
	}

	/// <summary>
	/// These are the shown values, which lag behind Funds during animations, together with the
	/// pending diffs and whether a count is running.
	/// </summary>
	int m_MoneyValue;
	int m_MoneyDiff;
	bool m_MoneyEffect;

	int m_StatePointsValue;
	int m_StatePointsDiff;
	bool m_StatePointsEffect;

	public void DisableInventoryToggles()
	{
		m_FakeToggle.isOn = true;
	}

	public InGameMenuWindow m_IngameMenu;
}
