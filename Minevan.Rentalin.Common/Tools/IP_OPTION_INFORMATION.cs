using System;
using System.Runtime.InteropServices;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// Estructura de las opciones ICMP
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct IP_OPTION_INFORMATION
	{
		public byte TTL; //Time To Live.
		public byte TOS; // Type Of Service
		public byte Flags;
		public byte OptionsSize;
		/// <summary>
		/// Pack = 1 puts OptionsData at offset 4, right after the four bytes.
		/// </summary>
		public IntPtr OptionsData;
		/// <summary>
		/// Its offset is 8 or 12, depending on pointer size.
		/// </summary>
		public int RealOptionData;
	}
}
