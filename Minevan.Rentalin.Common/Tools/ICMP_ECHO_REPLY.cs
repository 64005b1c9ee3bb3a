/*
 * Byte-packed sequential layout of an ICMP echo reply, used to marshal native reply buffers; the
 * field order and sizes must stay as they are.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// Estructura de respuesta.
	/// </summary> 
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ICMP_ECHO_REPLY
	{
		public uint Address;
		public uint Status;
		public uint RoundTripTime;
		public ushort DataSize;
		public ushort Reserved;
		public IntPtr Data;
		public IP_OPTION_INFORMATION Options;
	}
}
