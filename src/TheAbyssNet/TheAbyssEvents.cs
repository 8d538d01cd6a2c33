using System.Runtime.InteropServices;

namespace TheAbyssNet
{
	/// <summary>
	/// Event ids for TheAbyssNative.AddListener; declared here so they win over UnityEngine.EventType.
	/// </summary>
	public enum EventType
	{
		InvoiceStatusEvent,
		OverlayStatusEvent
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NativeOverlayStatusEvent
	{
		[MarshalAs(UnmanagedType.U1)]
		public bool isVisible;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NativeInvoiceStatusEvent
	{
		public ulong orderId;
		[MarshalAs(UnmanagedType.U1)]
		public bool isSuccessful;
	}
}
