/*
 * Wraps the TheAbyssNative calls in a lazily created, persistent MonoBehaviour singleton. Init
 * starts the native side, registers managed delegates for invoice and overlay events, and then
 * marks the instance initialized, after which Update pumps OnUpdate every frame. The delegates
 * read native event structs and raise them as C# events. Every native result goes through
 * CheckResult, which turns negative codes into the exception types declared here and passes
 * non-negative values back; the string getters use those values as lengths. Destroying the object
 * or calling Shutdown ends the session, removes listeners and shuts the library down, in that
 * order.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace TheAbyssNet
{
	/// <summary>
	/// Thrown by CheckResult for negative codes that have no type of their own; each type below
	/// holds the code that selects it.
	/// </summary>
	public class TheAbyssException : Exception
	{
	}

	public class LauncherIsOfflineException : Exception
	{
		public const long Code = -500L;
	}

	public class NotInitializedException : Exception
	{
		public const long Code = -300L;
	}

	public class InternalErrorException : Exception
	{
		public const long Code = -100L;
	}

	public class InvalidArgumentsException : Exception
	{
		public const long Code = -200L;
	}

	public class LicenseIssuesException : Exception
	{
		public const long Code = -400L;
	}

	public class GameSessionAlreadyExistsException : Exception
	{
		public const long Code = -600L;
	}

	[DisallowMultipleComponent]
	public class TheAbyssApi : MonoBehaviour
	{
		public delegate void InvoiceStatusEventHandler(Uuid64 orderId, bool isSuccessful);

		public delegate void OverlayStatusEventHandler(bool isVisible);

		public delegate void TheAbyssEventHandler(IntPtr dataStruct);

		private const bool EnableCallbacks = true;

		private static TheAbyssApi _instance;

		/// <summary>
		/// Used only in the editor, where RunningThroughTheAbyss returns this instead of probing
		/// the library.
		/// </summary>
		public bool RunningThroughTheAbyssInEditor = true;

		/// <summary>
		/// Holding the delegates keeps them alive while native code holds their function pointers,
		/// and lets UnregisterListeners pass the same delegates back.
		/// </summary>
		private TheAbyssEventHandler _invoiceStatusChangedTunneling;

		private TheAbyssEventHandler _overlayStatusChangedTunneling;

		public bool IsInitialized { get; private set; }

		public static TheAbyssApi Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GameObject("[ The Abyss ]").AddComponent<TheAbyssApi>();
					UnityEngine.Object.DontDestroyOnLoad(_instance.gameObject);
				}
				return _instance;
			}
		}

		public static bool RunningThroughTheAbyss()
		{
			if (Application.isEditor)
			{
				return Instance.RunningThroughTheAbyssInEditor;
			}
			// Outside the editor, a successful version query means the native library loaded.
			// DllNotFoundException means it is absent; exceptions from CheckResult still
			// propagate.
			try
			{
				GetLibraryVersion();
				return true;
			}
			catch (DllNotFoundException)
			{
				return false;
			}
		}

		private void OnDestroy()
		{
			// Only the current singleton tears down; other copies do nothing.
			if (_instance != this)
			{
				return;
			}
			_instance = null;
			if (IsInitialized)
			{
				try
				{
					// Any failure ending the session is swallowed so listeners are still removed
					// and the library shut down.
					TheAbyssNative.EndGameSession();
				}
				catch
				{
				}
				Debug.Log("Removing listeners");
				UnregisterListeners();
				Debug.Log("Shutting down API");
				TheAbyssNative.Shutdown();
				Debug.Log("Shutdown finished");
				IsInitialized = false;
			}
		}

		public void Init(bool IsDevelopmentVersion)
		{
			// If CheckResult throws, listeners are not registered and IsInitialized stays false.
			CheckResult(TheAbyssNative.Init(IsDevelopmentVersion));
			RegisterListeners();
			IsInitialized = true;
		}

		public static string GetLibraryVersion()
		{
			byte[] buffer = new byte[64];
			long length = CheckResult(TheAbyssNative.GetLibraryVersion(buffer, (uint)buffer.Length));
			// The result is the character count written. A result of 5 keeps the first five
			// characters and drops the rest of the 64-byte buffer.
			return Encoding.ASCII.GetString(buffer).Substring(0, (int)length);
		}

		public string BeginGameSession()
		{
			byte[] buffer = new byte[64];
			long length = CheckResult(TheAbyssNative.BeginGameSession(buffer, (uint)buffer.Length));
			return Encoding.ASCII.GetString(buffer).Substring(0, (int)length);
		}

		public string GetSdkAuthorizationToken()
		{
			byte[] buffer = new byte[128];
			// Reads the reconnect token into a 128-byte buffer.
			long length = CheckResult(TheAbyssNative.GetReconnectToken(buffer, (uint)buffer.Length));
			return Encoding.ASCII.GetString(buffer).Substring(0, (int)length);
		}

		public void Shutdown()
		{
			// Runs the same teardown as destruction and clears _instance, so the next Instance
			// call creates a new GameObject while this one remains.
			OnDestroy();
		}

		public ulong GetUserId()
		{
			ulong pUserId = 0uL;
			CheckResult(TheAbyssNative.GetUserId(out pUserId));
			return pUserId;
		}

		public Uuid64 GetUserUuid64()
		{
			return new Uuid64(GetUserId());
		}

		public ulong GetAppId()
		{
			ulong pAppId = 0uL;
			CheckResult(TheAbyssNative.GetAppId(out pAppId));
			return pAppId;
		}

		public Uuid64 GetAppUuid64()
		{
			return new Uuid64(GetAppId());
		}

		public void OpenOverlay(string url)
		{
			// The URL is sent as UTF-8, while returned strings are decoded as ASCII.
			byte[] bytes = Encoding.UTF8.GetBytes(url);
			CheckResult(TheAbyssNative.OpenOverlay(bytes));
		}

		public string GetUiLocale()
		{
			// Fixed value with no native call.
			return "en";
		}

		public string GetUserNickname()
		{
			byte[] buffer = new byte[512];
			long length = CheckResult(TheAbyssNative.GetUserNickname(buffer, (uint)buffer.Length));
			return Encoding.ASCII.GetString(buffer).Substring(0, (int)length);
		}

		public string GetOpenIdConnectToken()
		{
			byte[] buffer = new byte[1024];
			long length = CheckResult(TheAbyssNative.GetOpenIdConnectToken(buffer, (uint)buffer.Length));
			return Encoding.ASCII.GetString(buffer).Substring(0, (int)length);
		}

		public event InvoiceStatusEventHandler InvoiceStatusChanged;

		public event OverlayStatusEventHandler OverlayStatusChanged;

		public void RegisterListeners()
		{
			// Fields are assigned first so the delegate instances stay referenced for as long as
			// native code may call them.
			_invoiceStatusChangedTunneling = invoiceStatusChanged;
			_overlayStatusChangedTunneling = overlayStatusChanged;
			TheAbyssNative.AddListener(EventType.InvoiceStatusEvent, Marshal.GetFunctionPointerForDelegate(_invoiceStatusChangedTunneling));
			TheAbyssNative.AddListener(EventType.OverlayStatusEvent, Marshal.GetFunctionPointerForDelegate(_overlayStatusChangedTunneling));
		}

		public void UnregisterListeners()
		{
			// Requires RegisterListeners to have run. OnDestroy calls this only when
			// IsInitialized, which Init sets after registering.
			TheAbyssNative.RemoveListener(Marshal.GetFunctionPointerForDelegate(_invoiceStatusChangedTunneling));
			TheAbyssNative.RemoveListener(Marshal.GetFunctionPointerForDelegate(_overlayStatusChangedTunneling));
			_invoiceStatusChangedTunneling = null;
			_overlayStatusChangedTunneling = null;
		}

		private void overlayStatusChanged(IntPtr dataStruct)
		{
			// Copies the native struct into a managed one; the event is raised only when it has
			// subscribers.
			NativeOverlayStatusEvent nativeOverlayStatusEvent = (NativeOverlayStatusEvent)Marshal.PtrToStructure(dataStruct, typeof(NativeOverlayStatusEvent));
			if (this.OverlayStatusChanged != null)
			{
				this.OverlayStatusChanged(nativeOverlayStatusEvent.isVisible);
			}
		}

		private void invoiceStatusChanged(IntPtr dataStruct)
		{
			NativeInvoiceStatusEvent nativeInvoiceStatusEvent = (NativeInvoiceStatusEvent)Marshal.PtrToStructure(dataStruct, typeof(NativeInvoiceStatusEvent));
			if (this.InvoiceStatusChanged != null)
			{
				// The raw order id is wrapped in a Uuid64 before the event is raised.
				this.InvoiceStatusChanged(new Uuid64(nativeInvoiceStatusEvent.orderId), nativeInvoiceStatusEvent.isSuccessful);
			}
		}

		private static long CheckResult(long result)
		{
			Debug.Log("CheckResult result = " + result);
			if (result < 0)
			{
				// For example, -400 throws LicenseIssuesException, while an unlisted negative such
				// as -50 throws TheAbyssException.
				switch (result)
				{
				case -600L:
					throw new GameSessionAlreadyExistsException();
				case -500L:
					throw new LauncherIsOfflineException();
				case -400L:
					throw new LicenseIssuesException();
				case -300L:
					throw new NotInitializedException();
				case -200L:
					throw new InvalidArgumentsException();
				case -100L:
					throw new InternalErrorException();
				default:
					throw new TheAbyssException();
				}
			}
			// Zero and positive results come back unchanged.
			return result;
		}

		private void Update()
		{
			// Native updates are pumped only after Init has succeeded.
			if (IsInitialized)
			{
				TheAbyssNative.OnUpdate();
			}
		}
	}
}
