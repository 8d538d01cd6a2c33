/*
 * Main menu controller. On start it sets up buttons from the saves, clears GUI state and
 * subscribes to DLC and localization events. A polling coroutine then keeps the DLC buy and start
 * buttons and the download bar in sync, and pauses while a purchase attempt runs. Handlers load
 * saves, start games, switch chapters, and open or close a beta window.
 */
using System.Collections;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class MainMenuWindow : MonoBehaviour
{
	/// <summary>
	/// True only strictly between 0 and 1, so 0 (not started) and 1 (finished) both count as not
	/// downloading.
	/// </summary>
	static bool UpdateDownloadInProgress
	{
		get
		{
			float progress = ServicesController.GetDlcDownloadProgress(ChaptersSettings.Chapters.BlissfulSleep);
			return progress > 0f && progress < 1f;
		}
	}
	public Button ContinuePlayButton;
	public Button NewGameButton;
	public Button LoadGameButton;
	public Button ExitButton;
	public Button BuyDlcButton;
	public Button StartDlcButton;
	public Button BackToMainPartButton;
	public Image DlcDownloadProgress;
	public Text DlcDownloadProgressText;

	public Image Logo;

	public Button BetaButton;
	public GameObject BetaWindow;

	bool m_DlcInstalled;
	bool m_CheckDlcPurchased;
	const int CHECK_INTERVAL = 2;

	void Start()
	{
		bool hasSaves = SaveLoadManager.GetSaves().Length > 0;
		ContinuePlayButton.gameObject.SetActive(hasSaves);
		LoadGameButton.gameObject.SetActive(hasSaves);
		GuiManager.instance.ClearCloseables();
		GuiManager.instance.FocusCenter(GetComponent<WindowOutline>());
		NewGameButton.Select();
		// Resets the time scale so the menu runs at normal speed whatever scale the previous scene
		// left.
		Time.timeScale = 1;
		// Fix game over for main menu
		var endGameController = FindObjectOfType<EndGameController>();
		if (endGameController)
		{
			DestroyImmediate(endGameController.gameObject);
		}
		// One-time alert shown outside the Main chapter when the flag is unset and no Main saves
		// exist. The flag is saved first, so the alert never appears again, and the alert is then
		// shown on the next frame.
		if (BalanceSingleton<ChaptersSettings>.instance.CurrentChapter != ChaptersSettings.Chapters.Main
			&& !SaveLoadManager.UserSettings.GetValue("blissful_sleep_started", false)
			&& !SaveLoadManager.GetSaves(ChaptersSettings.Chapters.Main).Any())
		{
			SaveLoadManager.UserSettings.SetValue("blissful_sleep_started", true);
			SaveLoadManager.UserSettings.Save();
			var alert = transform.Find("main_part_alert");
			if (alert)
			{
				Misc.NextFrame(this, () => alert.gameObject.SetActive(true));
			}
		}
		StartCoroutine(CheckButtons());
		// Paired with the unsubscription in OnDestroy; removing either side leaves a handler
		// pointing at a destroyed menu.
		ServicesController.DlcInstalledEvent += UpdateDlcButtons;
		if (ServicesController.IsDlcInstalled(ChaptersSettings.Chapters.BlissfulSleep))
		{
			ServicesController.InitializeAssetBundleManager();
		}
		if (ServicesController.IsLocalizationController())
		{
			Localization.OnLocalizationChange += UpdateLogo;
			UpdateLogo();
		}
		BetaButton.gameObject.SetActive(true);
	}

	void UpdateLogo()
	{
		var localizationController = ServicesController.GetLocalizationController();
		// If no logo matches the current language, the previous sprite stays.
		if (localizationController.LocalizationSettings.MainMenuLogo.Any(ls => ls.Language == BehaviourSingleton<Localization>.instance.currentLanguage))
		{
			var logo = localizationController.LocalizationSettings.MainMenuLogo.First(ls => ls.Language == BehaviourSingleton<Localization>.instance.currentLanguage);
			Logo.overrideSprite = logo.Sprite;
		}
	}

	void OnDestroy()
	{
		Localization.OnLocalizationChange -= UpdateLogo;
		ServicesController.DlcInstalledEvent -= UpdateDlcButtons;
		GuiManager.instance.CloseMiddle();
	}

	void Update()
	{
		if (InputService.action.Start.WasPressed || InputService.action.Action2.WasPressed)
		{
			BehaviourSingleton<CloseableWindowsStack>.instance.CloseTopWindow();
		}
	}

	public void ContinueGame() // Continue Button
	{
		SaveLoadController.instance.LoadAutoSave();
	}

	public void NewGame(int mode = 0)
	{
		BalanceSingleton<GameSettings>.instance.CURRENT_MODE = mode;
		SaveLoadController.instance.NewGame();
	}

	public void Credits()
	{
		SaveLoadController.instance.LoadSceneAsync("credits");
	}

	public void OnExit()
	{
		Application.Quit();
	}

	void UpdateDlcButtons()
	{
		// The buttons may be missing or already destroyed when the install event fires.
		if (!BuyDlcButton || !StartDlcButton)
		{
			return;
		}
		m_DlcInstalled = ServicesController.IsDlcInstalled(ChaptersSettings.Chapters.BlissfulSleep) && AssetBundleManager.IsInitialized;
		// Example: at progress 0.4, Buy is hidden and Start is shown but not clickable. Once the
		// DLC is installed and the bundles are initialised, Start becomes clickable.
		BuyDlcButton.gameObject.SetActive(!UpdateDownloadInProgress && !ServicesController.IsDlcInstalled(ChaptersSettings.Chapters.BlissfulSleep));
		StartDlcButton.gameObject.SetActive(UpdateDownloadInProgress || m_DlcInstalled);
		StartDlcButton.interactable = !UpdateDownloadInProgress && m_DlcInstalled;
	}

	void UpdateDownloadProgress()
	{
		if (!DlcDownloadProgress)
		{
			return;
		}
		float progress = ServicesController.GetDlcDownloadProgress(ChaptersSettings.Chapters.BlissfulSleep);
		DlcDownloadProgress.gameObject.SetActive(UpdateDownloadInProgress);
		DlcDownloadProgress.fillAmount = progress;
		// Truncates, so 0.456 shows as 45%.
		DlcDownloadProgressText.text = (int)(progress * 100f) + "%";
	}

	public void BuyDlc()
	{
		StartCoroutine(CheckDlcPurchaseAndInstall());
	}

	public void StartDlc()
	{
		ChangeMenu(ChaptersSettings.Chapters.BlissfulSleep);
	}

	void ChangeMenu(ChaptersSettings.Chapters part)
	{
		BalanceSingleton<ChaptersSettings>.instance.CurrentChapter = part;
		SaveLoadController.instance.LoadSceneAsync(ChapterSettings.SceneTypes.MainMenu, () => { });
	}

	public void StartMainPart()
	{
		ChangeMenu(ChaptersSettings.Chapters.Main);
	}

	/// <summary>
	/// Each round waits out any purchase attempt and refreshes progress every iteration while
	/// downloading. It then refreshes the buttons and retries every CHECK_INTERVAL seconds until
	/// the DLC is installed.
	/// </summary>
	IEnumerator CheckButtons()
	{
		while (true)
		{
			yield return new WaitWhile(() => m_CheckDlcPurchased);
			if (UpdateDownloadInProgress)
			{
				UpdateDlcButtons();
			}
			while (UpdateDownloadInProgress)
			{
				UpdateDownloadProgress();
				yield return new YieldInstruction();
			}
			UpdateDownloadProgress();
			UpdateDlcButtons();
			if (!m_DlcInstalled)
			{
				yield return new WaitForSeconds(CHECK_INTERVAL);
			}
			else
			{
				break;
			}
		}
	}

	IEnumerator CheckDlcPurchaseAndInstall()
	{
		// The flag holds CheckButtons so it doesn't refresh the buttons during the two-second
		// wait.
		m_CheckDlcPurchased = true;
		BuyDlcButton.interactable = false;
		ServicesController.InstallDlc(ChaptersSettings.Chapters.BlissfulSleep);
		yield return new WaitForSeconds(2);
		// If no download has started within two seconds, the buy button is re-enabled and
		// PurchaseDlc is called instead.
		if (!UpdateDownloadInProgress)
		{
			BuyDlcButton.interactable = true;
			ServicesController.PurchaseDlc(ChaptersSettings.Chapters.BlissfulSleep);
		}
		m_CheckDlcPurchased = false;
	}

	public void OpenBetaPage()
	{
		Application.OpenURL("steam://store/761620/");
	}

	public void OpenBetaWindow()
	{
		BetaWindow.SetActive(true);
		GuiManager.instance.IncLayer();
		GuiManager.instance.FocusCenter(GetComponent<WindowOutline>());
		BetaWindow.GetComponent<CloseableWindow>().AddToStack();
	}

	/// <summary>
	/// Reverses OpenBetaWindow: clears focus, drops the layer added there and leaves the closeable
	/// stack.
	/// </summary>
	public void CloseBetaWindow()
	{
		BetaWindow.SetActive(false);
		GuiManager.instance.CloseMiddle();
		GuiManager.instance.DecLayer();
		BetaWindow.GetComponent<CloseableWindow>().RemoveFromStack();
	}
}
