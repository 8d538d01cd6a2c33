/*
 * Runs a demo session with the native SDK and a web server, showing progress in optional UI
 * labels. Start reads the server URL and calls InitSdk; on success, DoAuth begins a game session
 * and a coroutine posts its key to the server, whose token then authorizes the balance and
 * purchase requests. While the SDK stays uninitialized, Update retries up to three times and then
 * raises OnFailedInit. Queued coroutines are started from Update, and a typed key sequence toggles
 * a console object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TheAbyssNet;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TheAbyssExample //Minimum SDK usage demo. Init, request auth, begin transaction, update indo.
{
	public class GameManager : MonoBehaviour
	{
		#region Inspector
		/// <summary>
		/// Request paths such as "public/auth" are appended to this directly, so it should end with
		/// a slash. At startup it is replaced by the first line of webserver.txt when that file
		/// opens.
		/// </summary>
		public string WebserverUrl = "http://gameserver.example/";
		public bool UseServerSide = true; //If false - skip webserver verification

		public Text ApiStatus;
		public Text Version;
		public Text ButtonText;
		public Text BalanceText;

		public Color DisconnectedColor = new Color(1f, 0.7f, 0.7f);
		public Color ConnectedColor = new Color(0.7f, 1f, 0.7f);
		/// <summary>
		/// Raised from DoAuth before the server has answered. OnFailedInit is raised once, when the
		/// retries run out.
		/// </summary>
		public UnityEvent OnInited = new UnityEvent();
		public UnityEvent OnFailedInit = new UnityEvent();

		public GameObject Console;
		#endregion

		#region SDK
		public void Close()
		{
			Application.Quit();
		}

		public void Fullscreen()
		{
			Screen.fullScreen = !Screen.fullScreen;
		}

		/// <summary>
		/// Retry state read by Update. TryingFlag is set in ManagerInit and cleared only when the
		/// retries run out, and the action queue is drained only while it is set.
		/// </summary>
		private bool TryingFlag = false;
		private int TryingConnectCount = 3;
		private float TryingConnectTimer = 5;

		private void PaintThemRed()
		{
			if (ApiStatus != null)
				ApiStatus.color = DisconnectedColor;

			if (Version != null)
				Version.color = DisconnectedColor;
		}
		private void PaintThemGreen()
		{
			if (ApiStatus != null)
				ApiStatus.color = ConnectedColor;

			if (Version != null)
				Version.color = ConnectedColor;
		}

		private void Start()
		{
			DontDestroyOnLoad(this);
			ManagerInit();
		}

		private void ManagerInit()
		{
			if (TheAbyssApi.Instance.IsInitialized == false)
			{
				TryingFlag = true;
				try
				{
					// This is a relative path, resolved against the process working directory. On
					// failure the Inspector URL stays, and the exception text is appended to the
					// status.
					using (StreamReader sr = new StreamReader("webserver.txt"))
					{
						WebserverUrl = sr.ReadLine();
					}
				}
				catch (Exception exc)
				{
					ApiStatusAdd(exc.ToString());
					UnityEngine.Debug.Log(exc);
				}

				if (Version != null)
				{
					Version.text += "\nVersion:" + TheAbyssApi.GetLibraryVersion();
					Version.text += "\nAPI:" + WebserverUrl;
				}

				UnityEngine.Debug.Log("TheAbyssSDK Version: " + TheAbyssApi.GetLibraryVersion());
				InitSdk();
			}
		}

		private void InitSdk()
		{
			//Initialize
			try
			{
				// Editor runs initialize in development mode. If Init throws, the method returns
				// before the button text update and event wiring, and Update may call it again.
				TheAbyssApi.Instance.Init(Application.isEditor);
			}
			catch (Exception initExc)
			{
				ApiStatusSet("Connection failed... : " + initExc);
				PaintThemRed();
				return;
			}

			UpdateSessionButtonText();

			// Init returning normally is not taken as success: IsInitialized decides whether auth
			// runs and whether the handlers are attached.
			if (TheAbyssApi.Instance.IsInitialized)
			{
				//API is initialized. Auth. Report to overlay that we're now in game session.
				DoAuth();

				//Listen to events
				TheAbyssApi.Instance.OverlayStatusChanged += visible =>
				{
					UnityEngine.Debug.Log($"[Event] OverlayStatusChanged({visible})");
					ApiStatusSet($"[Event] OverlayStatusChanged({visible})");
				};

				TheAbyssApi.Instance.InvoiceStatusChanged += (orderId, visible) =>
				{
					UnityEngine.Debug.Log($"[Event] InvoiceStatusChanged ({orderId}, {visible})");
					ApiStatusSet($"[Event] InvoiceStatusChanged ({orderId}, {visible})");
					// Sent through Enqueue so that StartCoroutine is called from Update. The 0.2 s
					// wait comes before the balance request.
					Enqueue(AsyncUpdateBalance(0.2f));
				};
			}
			else
			{
				//API is NOT Initialized.
				ApiStatusSet($"Connection failed...");
			}

			ApiStatusAdd(
				$"\n{SystemInfo.graphicsDeviceVersion}" +
				$"\nRuntime: {(IntPtr.Size != 4 ? "x64" : "x86")}" +
				$"\nDevelopment: {Application.isEditor}");
		}

		public void GetSdkAuthToken()
		{
			try
			{
				ApiStatusSet("Sdk Auth Token = " + TheAbyssApi.Instance.GetSdkAuthorizationToken());
			}
			catch (Exception exc)
			{
				ApiStatusSet("Failed: " + exc);
			}
		}

		/// <summary>
		/// Shuts the SDK down when it is initialized, and otherwise runs InitSdk, which also
		/// authenticates on success. The button label is refreshed afterwards unless something
		/// throws.
		/// </summary>
		public void ToggleSession()
		{
			try
			{
				if (TheAbyssApi.Instance.IsInitialized == true)
				{
					TheAbyssApi.Instance.Shutdown();
					ApiStatusSet("Api shutdown success");
				}
				else
				{
					InitSdk();
				}

				UpdateSessionButtonText();
			}
			catch (Exception exc)
			{
				ApiStatusSet("Failed: " + exc);
			}
		}

		void UpdateSessionButtonText()
		{
			if (ButtonText != null)
			{
				ButtonText.text = TheAbyssApi.Instance.IsInitialized == false ? "Begin Session" : "End Session";
			}
		}

		public void GetOpenIdConnectToken()
		{
			string openIdToken = TheAbyssApi.Instance.GetOpenIdConnectToken();
			ApiStatusSet("OpenId JWT Token is " + openIdToken);
		}

		//Second application start after TheAbyssAPI init.
		private void DoAuth()
		{
			// BeginGameSession supplies the key that AsyncVerifySession sends to the web server. A
			// throw from any SDK getter shows the failure and skips OnInited and the green labels.
			try
			{
				//Collect data
				string authKey = TheAbyssApi.Instance.BeginGameSession();
				ulong userId = TheAbyssApi.Instance.GetUserId();
				ulong appId = TheAbyssApi.Instance.GetAppId();
				string userName = TheAbyssApi.Instance.GetUserNickname();
				string locale = TheAbyssApi.Instance.GetUiLocale(); //Gets UI locale of active player. Use this to get right UI language in-game.
				Debug.Log($"DoAuth:<br>{userId}<br>{appId}<br>");

				//3 Verify session key by checking with TheAbyss backend
				StartCoroutine(AsyncVerifySession(authKey));

				//Display and report success
				ApiStatusSet($"Session: {authKey}.\nUser: #{userId} ({userName})\nApp {appId}");
				// At this point AsyncVerifySession has run only up to its first yield, so its
				// server status lines are appended after the Set above has replaced the text.
				OnInited?.Invoke();
				PaintThemGreen();
			}
			catch (Exception exc)
			{
				ApiStatusSet("Failed: " + exc);
			}
		}

		public void OpenOverlay()
		{
			if (Application.isEditor)
			{
				ApiStatusSet("Running overlay in editor will cause UnityEditor to glitch, since overlay is rendered natively through DirectX");
				return;
			}
			string URLCHECK = "https://portal.theabyss.com";
			UnityEngine.Debug.Log("Opening overlay");
			try
			{
				using (StreamReader sr = new StreamReader("overlay.txt"))
				{
					URLCHECK = sr.ReadLine();
				}
			}
			catch (Exception exc)
			{
				UnityEngine.Debug.Log(exc);
			}
			TheAbyssApi.Instance.OpenOverlay(URLCHECK);
		}

		/// This method requires player to have an in-game balance (pre-requisite for in-game purchases)
		public void IngamePurchase()
		{
			if (Application.isEditor)
			{
				ApiStatusSet("Running overlay in editor will cause UnityEditor to glitch, since overlay is rendered natively through DirectX");
				return;
			}

			// Purchase results are not handled here. The InvoiceStatusChanged handler queues a
			// balance refresh when the SDK reports an invoice change.
			StartCoroutine(AsyncIngamePurchase());
		}

		protected static byte[] GetBytes(string str)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
			return bytes;
		}
		#endregion

		#region Server
		/// Simply sends auth key to the webserver to ensure that it matches. Webserver then stores user's auth token, provided by TheAbyss verification call.
		/// This auth token can later be used for server-side things (like auth for private api calls)
		private IEnumerator AsyncVerifySession(string sessionKey)
		{
			if (UseServerSide == false)
				yield break;

			var www = MakeJsonRequest("public/auth", "{\"session_key\":\"" + sessionKey + "\"}", "POST");
			yield return www.Send();

			// isError reports connection-level failures only, so a reply with an HTTP error status
			// still reaches the JSON parse below.
			if (www.isError)
			{
				ApiStatusAdd("\nServer-side session check unavailable. Run faux game server to enable it.");
			}
			else
			{
				AuthJson data;
				try
				{
					// If the body cannot be parsed, the raw reply is logged and the coroutine ends
					// without storing a token or loading the balance.
					data = JsonConvert.DeserializeObject<AuthJson>(www.downloadHandler.text);
				}
				catch
				{
					UnityEngine.Debug.LogError($"Bad response from server:");
					UnityEngine.Debug.LogError(www.downloadHandler.text);
					yield break;
				}

				ApiStatusAdd("\nServer-side session validation passed. User is " + data.UserUuid);
				// From here on, MakeJsonRequest adds a Bearer header to every request, including
				// the balance call below.
				AuthToken = data.Token;

				yield return AsyncUpdateBalance();
			}
		}

		private string AuthToken = null;

		private IEnumerator AsyncUpdateBalance(float f = 0)
		{
			// WaitForSeconds uses scaled time, so this delay does not elapse while Time.timeScale
			// is 0.
			yield return new WaitForSeconds(f);

			if (BalanceText != null)
				BalanceText.text = "...";

			var wwwAboutBalance = MakeJsonRequest("protected/balance", null, "GET");
			yield return wwwAboutBalance.Send();
			// The response body is shown as returned, between the prefix and a trailing '>',
			// whether or not the request succeeded.
			if (BalanceText != null)
				BalanceText.text = "PLAYER BALANCE: \n" + wwwAboutBalance.downloadHandler.text + ">";
		}

		/// <summary>
		/// A null body attaches no upload handler. A buffer download handler is always attached, so
		/// callers can read downloadHandler.text.
		/// </summary>
		private UnityWebRequest MakeJsonRequest(string url, string body = null, string verb = "POST")
		{
			UnityWebRequest www = new UnityWebRequest(WebserverUrl + url, verb);
			www.SetRequestHeader("Content-Type", "application/json");
			if (AuthToken != null)
			{
				www.SetRequestHeader("Authorization", "Bearer " + AuthToken);
			}

			if (body != null)
			{
				UploadHandler uploader = new UploadHandlerRaw(GetBytes(body));
				uploader.contentType = "application/json";
				www.uploadHandler = uploader;
			}

			www.downloadHandler = new DownloadHandlerBuffer();

			return www;
		}

		private IEnumerator AsyncIngamePurchase(float i = 0)
		{
			ApiStatusSet("...");

			var searchUrl = $"protected/order_pack";

			// Orders the fixed pack name "pack10". Only connection failures are reported to the
			// status.
			var www = MakeJsonRequest(searchUrl, "{\"pack_name\":\"pack10\"}", "POST");
			www.SetRequestHeader("Content-Type", "application/json");

			yield return www.Send();
			if (www.isError)
				ApiStatusAdd("\nNETWORK ERROR");
		}

		/// Auth request json reply
		public class AuthJson
		{
			[JsonProperty("user_uuid")]
			public string UserUuid { get; set; }

			[JsonProperty("token")]
			public string Token { get; set; }
		}

		#endregion

		#region Utils

	
		private void ApiStatusSet(string log)
		{
			if (ApiStatus != null)
				ApiStatus.text = log;
		}

		private void ApiStatusAdd(string log)
		{
			if (ApiStatus != null)
				ApiStatus.text += log;
		}
		#endregion

		UnityEngine.KeyCode[] Password = {
			UnityEngine.KeyCode.A,
			UnityEngine.KeyCode.B,
			UnityEngine.KeyCode.Y,
			UnityEngine.KeyCode.S,
			UnityEngine.KeyCode.S
		};
		/// <summary>
		/// Sliding window of the most recent key presses, trimmed to Password.Length.
		/// </summary>
		Queue<UnityEngine.KeyCode> CurrentPassword = new Queue<UnityEngine.KeyCode>();


		/// <summary>
		/// Polls every KeyCode each frame. For example, after presses Q A B Y S S, Q is dequeued
		/// and the window holds A B Y S S, which matches and toggles Console.
		/// </summary>
		private void CheckPassword()
		{
			foreach (UnityEngine.KeyCode a in Enum.GetValues(typeof(UnityEngine.KeyCode)))
			{
				if (UnityEngine.Input.GetKeyDown(a))
				{
					CurrentPassword.Enqueue(a);
					if (CurrentPassword.Count > Password.Length)
					{
						CurrentPassword.Dequeue();
					}
					if (CurrentPassword.Count == Password.Length && ComparePassword(Password, CurrentPassword.ToArray()))
					{
						if (Console != null)
						{
							Console.SetActive(!Console.activeSelf);
						}
					}
				}
			}
		}

		/// <summary>
		/// Compares element by element over the length of pass1, so pass2 must be at least as long;
		/// CheckPassword calls this only when the lengths are equal.
		/// </summary>
		private bool ComparePassword(KeyCode[] pass1, KeyCode[] pass2)
		{
			string str1 = string.Empty;
			string str2 = string.Empty;
			for (int i = 0; i < pass1.Length; i++)
			{
				str1 += pass1[i];
			}

			for (int i = 0; i < pass2.Length; i++)
			{
				str2 += pass2[i];
			}

			for (int i = 0; i < pass1.Length; i++)
			{
				if (pass1[i] != pass2[i])
				{
					return false;
				}
			}

			return true;
		}

		public void Update()
		{
			CheckPassword();

			if (TryingFlag)
			{
				if (!TheAbyssApi.Instance.IsInitialized)
				{
					if (TryingConnectCount > 0)
					{
						TryingConnectTimer -= Time.unscaledDeltaTime;
						if (TryingConnectTimer < 0)
						{
							TryingConnectTimer = 5;
							TryingConnectCount--;
							UnityEngine.Debug.Log("<color=blue>Try init TheAbyssSDK: " + (3 - TryingConnectCount) + " </color>");
							InitSdk();
						}
					}
					else
					{
						OnFailedInit?.Invoke();
						TryingFlag = false;
					}
				}

				lock (_executionQueue)
				{
					while (_executionQueue.Count > 0)
					{
						_executionQueue.Dequeue().Invoke();
					}
				}
			}
		}

		/// <summary>
		/// Static, so it is shared by every GameManager instance, but each queued action starts its
		/// coroutine on the manager that enqueued it.
		/// </summary>
		private static readonly Queue<Action> _executionQueue = new Queue<Action>();

		public void Enqueue(IEnumerator action)
		{
			lock (_executionQueue)
			{
				_executionQueue.Enqueue(() =>
				{
					StartCoroutine(action);
				});
			}
		}

		public void Enqueue(Action action)
		{
			Enqueue(ActionWrapper(action));
		}

		IEnumerator ActionWrapper(Action a)
		{
			a();
			yield return null;
		}
	}
}
