/*
 * Decides at startup whether to show a promotional banner or go straight to the scene at build
 * index 1. Awake runs the date check. When it passes, saved localization is applied and the banner
 * is laid out and wired; otherwise SkipBanner loads the scene at once. While the banner is
 * visible, Update moves selection between its two buttons from keys or the horizontal axis, and
 * runs down a click cooldown. A banner click opens a Steam page, then half a second later opens a
 * second Steam link and quits, while the close button loads the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Steamworks;

public class Banners : MonoBehaviour
{
	#region Variables

	[Header("Banner Buttons:")]
	public Button ButtonClose;
	public Button ButtonBanner;

	[Header("Banner Information:")]
	public GameObject Banner;
	public CanvasScaler BannerScaller;
	public String Url = "https://store.steampowered.com/app/1421960/HordeCore_Prologue";
	public UInt32 AppId = 1421960;
	public Boolean ActivateByDates;
	public String[] Dates = new String[] { "11/14/20", "11/15/20" };
	public Text Console;

	// Private variables.
	private Single BannerButtonTimer;
	private UnityEvent OnTimerEnd = new UnityEvent();

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		EnableBanner();
	}

	private void UpdateLocalization()
	{
		SaveLoadManager.UserSettings.Load();
		// -1 is the default when nothing was saved, and in that case the current localization is
		// left unchanged.
		Int32 language = SaveLoadManager.UserSettings.GetValue("localization", -1);
		if (language > -1)
			Localization.instance.ChangeLocalization((SystemLanguage)language);
	}


	void Update()
	{
		if (Banner.activeSelf == true)
		{
			// The axis runs from -1 to 1, so only a push past half way in either direction counts
			// as a move.
			if (Input.GetKeyDown(KeyCode.LeftArrow) == true || Input.GetKeyDown(KeyCode.A) == true || DpadX() < -0.5f)
				EventSystem.current.SetSelectedGameObject(ButtonBanner.gameObject);

			if (Input.GetKeyDown(KeyCode.RightArrow) == true || Input.GetKeyDown(KeyCode.D) == true || DpadX() > 0.5f)
				EventSystem.current.SetSelectedGameObject(ButtonClose.gameObject);
		}

		if (BannerButtonTimer > 0)
		{
			BannerButtonTimer -= Time.unscaledDeltaTime;
		}
	}
	#endregion

	#region Methods
	private void EnableBanner()
	{
		if (CheckDate() == true)
		{
			UpdateLocalization();
			InitBanner();
		}
		else
		{
			SkipBanner();
		}
	}

	private Boolean CheckDate()
	{
		if (ActivateByDates == false)
			return true;

		// Dates entries are compared as plain strings, so they must use exactly this invariant
		// two-digit month/day/year form with leading zeros.
		String today = DateTime.Now.ToString("MM/dd/yy", System.Globalization.CultureInfo.InvariantCulture);

		Debug.Log($"Current Day = {today}");

		for (Int32 i = 0; i < Dates.Length; i++)
			if (Dates[i] == today)
				return true;

		return false;
	}

	/// <summary>
	/// Initialize baner screen.
	/// </summary>
	private void InitBanner()
	{
		Int32 width = Screen.width;
		Int32 height = Screen.height;
		// Wide screens get a more even width/height match. For example, 2560x1080 gives about
		// 2.37, which is above 1.8, so the match is 0.5; 1920x1080 gives 1.78, so the match is
		// 0.22.
		Single currentRatio = (Single)width / height;

		if (currentRatio > 1.8)
			BannerScaller.matchWidthOrHeight = 0.5f;
		else
			BannerScaller.matchWidthOrHeight = 0.22f;

		OnTimerEnd.AddListener(BannerAdditionalEvent);
		Banner.SetActive(true);
		SetNavigation(true);
		// Keeps the app updating while the opened link has focus, so the countdown that quits can
		// still finish.
		Application.runInBackground = true;
		ButtonClose.onClick.AddListener(SkipBanner);
		ButtonBanner.onClick.AddListener(BannerClick);
	}

	private void SkipBanner()
	{
		Banner.SetActive(false);
		SetNavigation(false);
		Application.runInBackground = false;
		SceneManager.LoadScene(1);
	}

	private void BannerClick()
	{
		// BannerButtonTimer is a 0.5 second cooldown, run down in Update with unscaled time, that
		// ignores repeated clicks.
		if (BannerButtonTimer <= 0)
		{
			Application.OpenURL($"steam://nav/games/details/{ AppId }");
			BannerButtonTimer = 0.5f;
			StartCoroutine(Countdown(0.5f, BannerAdditionalEvent));
		}
	}

	private void SetNavigation(Boolean bannerMenu)
	{
		if (bannerMenu == true)
		{
			EventSystem.current.SetSelectedGameObject(ButtonBanner.gameObject);
		}
	}

	private Single DpadX()
	{
		return Input.GetAxis("Horizontal");
	}

	private void BannerAdditionalEvent()
	{
		Application.OpenURL($"steam://advertise/{ AppId }");
		Application.Quit();
	}

	private IEnumerator Countdown(Single t, UnityAction action)
	{
		yield return new WaitForSeconds(t);
		action.Invoke();
	}

	#endregion
}
