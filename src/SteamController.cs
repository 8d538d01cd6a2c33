/*
 * Connects the game to Steam through one persistent instance. Awake starts the Steam manager with
 * AppId. Update first keeps requesting the user's current stats until a request succeeds, and
 * afterwards, while m_StoreStats is false, runs the auto-unlock mapping loaded in Start and stores
 * stats. UnlockAchievement sets achievements and clears m_StoreStats so the next Update pushes
 * them. Chapter methods map each non-Original chapter to a DLC app id and query or install it
 * through SteamApps, or open its store page; Original always counts as installed.
 */
using System;
using FullInspector;
using Steamworks;
using UnityEngine;

public class SteamController : BaseBehavior, IServiceController, IAchievementsController, IDlcController
{
	/// <summary>
	/// Set by the first Awake; any later instance destroys its own GameObject.
	/// </summary>
	private static SteamController s_instance;

	protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

	private Callback<DlcInstalled_t> m_DlcInstalled;

	/// <summary>
	/// False means stats may hold unsent changes. Update then stores them and sets this to the
	/// StoreStats result, so a failed store is retried next frame.
	/// </summary>
	private static bool m_StoreStats;

	/// <summary>
	/// Stays false until RequestCurrentStats succeeds, and nothing is stored before that.
	/// </summary>
	private bool m_RequestedStats;

	private ServicesSettings m_Settings;

	private const uint BLISSFUL_SLEEP_APP_ID = 616950u;

	/// <summary>
	/// AddComponent runs Awake at once, which assigns s_instance, so later calls return the same
	/// component.
	/// </summary>
	public static SteamController Instance => s_instance ?? new GameObject("SteamController").AddComponent<SteamController>();

	protected virtual AppId_t AppId => new AppId_t(475550u);

	protected override void Awake()
	{
		base.Awake();
		if (s_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		s_instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		SteamManager.Init(AppId);
	}

	protected void Start()
	{
		m_Settings = BalanceSingleton<ServicesSettings>.instance;
	}

	private void Update()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		// Ctrl+R in debug builds wipes all stats and achievements, then requests them again.
		if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.R) && Input.GetKey(KeyCode.LeftControl))
		{
			SteamUserStats.ResetAllStats(bAchievementsToo: true);
			SteamUserStats.RequestCurrentStats();
		}
		if (!m_RequestedStats)
		{
			if (!SteamManager.Initialized)
			{
				m_RequestedStats = true;
			}
			else
			{
				// A false result leaves the flag unset, so the request is retried every frame.
				m_RequestedStats = SteamUserStats.RequestCurrentStats();
			}
		}
		else if (!m_StoreStats)
		{
			if (!SteamManager.Initialized)
			{
				m_StoreStats = true;
				return;
			}
			// Auto-unlocks run first so the achievements they set go out in the same StoreStats
			// call.
			UpdateAutoUnlocks();
			m_StoreStats = SteamUserStats.StoreStats();
		}
	}

	/// <summary>
	/// For each mapping whose Key achievement is already achieved, unlocks Value. Value can name
	/// several ids separated by spaces, so a key of "A" with a value of "B C" sets B and C. Keys
	/// that GetAchievement does not recognise are skipped.
	/// </summary>
	private void UpdateAutoUnlocks()
	{
		bool achieved;
		foreach (ServicesSettings.MappingId item in m_Settings.AutoUnlockedMap)
		{
			if (SteamUserStats.GetAchievement(item.Key, out achieved) && achieved)
			{
				UnlockAchievement(item.Value);
			}
		}
	}

	private void OnEnable()
	{
		if (SteamManager.Initialized)
		{
			// Callbacks are created only if Steam is already initialized when the component is
			// enabled.
			m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
			m_DlcInstalled = Callback<DlcInstalled_t>.Create(delegate
			{
				ServicesController.InitializeAssetBundleManager();
			});
		}
	}

	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		// Only the overlay opening shows the in-game menu, and only when a SceneGui exists;
		// closing does nothing.
		if (pCallback.m_bActive != 0)
		{
			SceneGui sceneGui = BehaviourSingleton<SceneGui>.instance;
			if (sceneGui)
			{
				sceneGui.m_IngameMenu.Show();
			}
		}
	}

	public void UnlockAchievement(string id)
	{
		if (SteamManager.Initialized && !string.IsNullOrEmpty(id))
		{
			// A string such as "A B" becomes two ids, A and B.
			UnlockAchievement(id.Split(' '));
		}
	}

	public void UnlockAchievement(string[] ids)
	{
		Misc.Modify(ids, delegate(string id)
		{
			if (SteamManager.Initialized && !string.IsNullOrEmpty(id))
			{
				SteamUserStats.SetAchievement(id);
				// Cleared whatever SetAchievement returned, so the next Update stores stats.
				m_StoreStats = false;
			}
		});
	}

	public bool IsDlcPurchased(ChaptersSettings.Chapters chapter)
	{
		// Purchase state is reported as install state.
		return IsDlcInstalled(chapter);
	}

	public bool IsDlcInstalled(ChaptersSettings.Chapters chapter)
	{
		// Original short-circuits without calling Steam.
		return chapter == ChaptersSettings.Chapters.Main || SteamApps.BIsDlcInstalled(ChapterToAppId(chapter));
	}

	public void InstallDlc(ChaptersSettings.Chapters chapter)
	{
		if (chapter != ChaptersSettings.Chapters.Main)
		{
			AppId_t chapterToAppId = ChapterToAppId(chapter);
			SteamApps.InstallDLC(chapterToAppId);
		}
	}

	public void PurchaseDlc(ChaptersSettings.Chapters chapter)
	{
		if (chapter != ChaptersSettings.Chapters.Main)
		{
			string text = "steam://store/" + ChapterToAppId(chapter);
			Application.OpenURL(text);
		}
	}

	public float GetDlcDownloadProgress(ChaptersSettings.Chapters chapter)
	{
		if (chapter == ChaptersSettings.Chapters.Main)
		{
			return 1f;
		}
		// Other chapters return bytes downloaded divided by total bytes, 0 before the size is known.
		AppId_t appId_t = ChapterToAppId(chapter);
		SteamApps.GetDlcDownloadProgress(appId_t, out ulong punBytesDownloaded, out ulong punBytesTotal);
		return punBytesTotal > 0 ? (float)punBytesDownloaded / (float)punBytesTotal : 0f;
	}

	/// <summary>
	/// Only BlissfulSleep has an id; any other chapter, including Original, throws, so the public
	/// methods filter Original before calling this.
	/// </summary>
	private static AppId_t ChapterToAppId(ChaptersSettings.Chapters chapter)
	{
		if (chapter == ChaptersSettings.Chapters.BlissfulSleep)
		{
			return new AppId_t(BLISSFUL_SLEEP_APP_ID);
		}
		throw new ArgumentOutOfRangeException("chapter", chapter, null);
	}
}
