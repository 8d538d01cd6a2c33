/*
 * Declares the cdecl entry points of the native theabyss64 library. Most return a long value.
 * Getters that take a byte array and a uint receive a caller-owned buffer and its size, and the
 * two id getters write through out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace TheAbyssNet
{
	public class TheAbyssNative
	{
		/// <summary>
		/// The runtime adds the platform's library naming to this name, for example theabyss64.dll
		/// on Windows.
		/// </summary>
		private const string DllFilePath = @"theabyss64";

		/// <summary>
		/// A byte[] argument is marshalled as a pointer to the array data, so the native side
		/// writes into the managed array, up to bufferSize bytes. CharSet.Unicode has no effect on
		/// these byte-array and numeric parameters.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_getLibraryVersion", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long GetLibraryVersion(byte[] buffer, uint bufferSize);

		/// <summary>
		/// By default, bool is marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_init", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long Init(bool isDevelopment);

		[DllImport(DllFilePath, EntryPoint = "theabyss_shutdown", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long Shutdown();

		[DllImport(DllFilePath, EntryPoint = "theabyss_getReconnectToken", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long GetReconnectToken(byte[] buffer, uint bufferSize);

		[DllImport(DllFilePath, EntryPoint = "theabyss_getOpenIdConnectToken", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long GetOpenIdConnectToken(byte[] buffer, uint bufferSize);

		/// <summary>
		/// The C# name differs from the entry point: OnUpdate calls theabyss_notifyListeners.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_notifyListeners", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void OnUpdate();

		[DllImport(DllFilePath, EntryPoint = "theabyss_beginGameSession", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long BeginGameSession(byte[] buffer, uint bufferSize);

		[DllImport(DllFilePath, EntryPoint = "theabyss_endGameSession", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long EndGameSession();

		/// <summary>
		/// The out ulong is passed as a pointer that the native side fills.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_getAppId", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long GetAppId(out ulong appId);

		[DllImport(DllFilePath, EntryPoint = "theabyss_getUserId", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long GetUserId(out ulong userId);

		[DllImport(DllFilePath, EntryPoint = "theabyss_getUserNickname", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long GetUserNickname(byte[] buffer, uint bufferSize);

		/// <summary>
		/// Terminate is bound to theabyss_closeContext.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_closeContext", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void Terminate();

		/// <summary>
		/// Unlike the getters, no length is passed with this array.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_openOverlay", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long OpenOverlay(byte[] url);

		[DllImport(DllFilePath, EntryPoint = "theabyss_removeListener", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long RemoveListener(nint eventTypeCallback);

		/// <summary>
		/// nint is a pointer-sized integer, matching the native pointer width.
		/// </summary>
		[DllImport(DllFilePath, EntryPoint = "theabyss_addListener", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern long AddListener(EventType eventType, nint eventTypeCallback);
	}
}
