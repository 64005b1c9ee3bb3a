namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// EXECUTED equals Running, not Finished. Stoped is an alias of Stopped.
	/// </summary>
	public enum SgJobState
	{
		Running,
		Queued,
		Stopped,

		// Meanings the callers use that had no member
		Finished,
		Inactive,

		// Other spellings used by the callers
		RUNNING = Running,
		EXECUTED = Running,
		QUEUED = Queued,
		Pending = Queued,
		FINISHED = Finished,
		Stoped = Stopped,
		INACTIVE = Inactive
	}
}
