using System;
using System.Runtime.InteropServices;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Window messages sent to contained forms.
	/// </summary>
	internal static class NativeMethods
	{
		public const int WM_NCLBUTTONDOWN = 0xA1;
		public const int WM_NCACTIVATE = 0x86;

		/// <summary>
		/// SendMessage blocks until the receiving window has handled the message.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr aHandle, uint aMessage, IntPtr aWParam, IntPtr aLParam);
	}
}
