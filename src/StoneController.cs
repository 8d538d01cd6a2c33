/*
 * Starts a Snail launcher session through a single persistent instance. Start keeps the first
 * instance and destroys later ones. Init then loads the native libraries from the working
 * directory, gets the launcher, starts it with a status callback and begins reporting play time
 * every 300 seconds. A failed step or a server-shutdown status logs an error and requests quit. On
 * quit the launch instance is freed before the SDK shuts down.
 */
using System.Collections;
using System.IO;
using SnailLauncherSDK_CS;
using UnityEngine;

public class StoneController : MonoBehaviour, IFinalizableServiceController, IServiceController
{
	private const string GAME_NAME = "DEMO";

	private const int GAME_ID = 1;

	private static StoneController s_Instance;

	public static StoneController Instance => s_Instance ?? (s_Instance = new GameObject("StoneController").AddComponent<StoneController>());

	private void Start()
	{
		if (s_Instance != null && s_Instance != this)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		s_Instance = this;
		Object.DontDestroyOnLoad(base.gameObject);
		Init();
	}

	private void Init()
	{
		string currentDirectory = Directory.GetCurrentDirectory();
		Debug.Log("Stone init... DEMO");
		Debug.Log("Loading libraries");
		E_InitResult_CS e_InitResult_CS = SnailLauncher_CS.LoadLibraries(currentDirectory);
		// A nonzero result is an error. Application.Quit does not return early, so each failed step
		// returns.
		if (e_InitResult_CS != 0)
		{
			OnInitializationError(e_InitResult_CS);
			return;
		}
		Debug.Log("Getting launcher");
		if (!SnailLauncher_CS.GetLauncher())
		{
			OnInitializationError();
			return;
		}
		Debug.Log("Starting launcher");
		E_StartLauncher_Result_CS e_StartLauncher_Result_CS = SnailLauncher_CS.startLauncherStoneW("DEMO", 1, null, OnStatusCheck);
		if (e_StartLauncher_Result_CS != 0)
		{
			OnInitializationError(e_StartLauncher_Result_CS);
			return;
		}
		StartCoroutine(ReportPlayTime());
	}

	private void OnStatusCheck(EStatusCheck_CS status)
	{
		// Only the two shutdown statuses end the game; every other status is ignored.
		if (status == EStatusCheck_CS.STATUS_CHECK_COMMON_SERVER_SHUTDOWN || status == EStatusCheck_CS.STATUS_CHECK_GAME_SERVER_SHUTDOWN)
		{
			OnInitializationError("OnStatusCheck: " + status);
		}
	}

	private void OnInitializationError(object error = null)
	{
		Debug.LogError("Fail! " + error);
		Application.Quit();
	}

	private IEnumerator ReportPlayTime()
	{
		while (true)
		{
			// Uses real time, so Time.timeScale does not stretch the interval.
			yield return new WaitForSecondsRealtime(300f);
			Debug.Log("Play time reported");
			SnailLauncher_CS.ReportPlayTheGameTimeReachCycle(5);
		}
	}

	private void OnApplicationQuit()
	{
		ServiceFinalize();
	}

	/// <summary>
	/// The launch instance is freed before Shutdown.
	/// </summary>
	public void ServiceFinalize()
	{
		SnailLauncher_CS.FreeLaunchInstance();
		SnailLauncher_CS.Shutdown();
	}
}
