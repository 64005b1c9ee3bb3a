using System;

namespace Minevan.Core.Db
{
	/// <summary>
	/// State of a database connector.
	/// </summary>
	public enum DxDbConnectorState
	{
		Closed = 0,
		Connected = 1,
		Lost = 2,
		Broken = 3,

		// Other spellings used by the callers
		INACTIVE = Closed,
		ACTIVE = Connected,
		ERROR = Lost
	}
}
