/*
 * Cube lifecycle states: nine base members take the values 0 to 8 in declaration order, and every
 * later name is an alias that shares one of those values.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgCubeState
	{
		NotCreated,
		Created,
		Building,
		Failed,
		Downloading,
		Outdated,

		// Meanings the callers use that had no member
		Deleted,
		Updating,
		Link,

		// Other spellings used by the callers
		NOT_CREATED = NotCreated,
		/// <summary>
		/// ToBuild, RemoteUpdated and NOT_CREATED all equal NotCreated (0), so code cannot tell
		/// them apart.
		/// </summary>
		ToBuild = NotCreated,
		Unbuilded = NotCreated,
		NotGenerated = NotCreated,
		RemoteUpdated = NotCreated,
		CREATED = Created,
		OK = Created,
		Builded = Created,
		Ready = Created,
		READY = Created,
		Available = Created,
		Complete = Created,
		RemoteArrived = Created,
		BUILDING = Building,
		OnCreation = Building,
		FAILED = Failed,
		Error = Failed,
		ERROR = Failed,
		Disable = Failed,
		DOWNLOADING = Downloading,
		INITIATING_DOWNLOAD = Downloading,
		UPDATING = Updating
	}
}
