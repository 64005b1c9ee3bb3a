using System;

namespace Minevan.Core.App
{
	/// <summary>
	/// Remoting channels; the name is the remote object's URI.
	/// </summary>
	public enum DxRemoteConnectorType
	{
		/// <summary>
		/// Values 0 and 1 follow this order, so reordering changes stored or compared numbers.
		/// </summary>
		TCP,
		HTTP
	}
}
