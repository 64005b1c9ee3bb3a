namespace Minevan.Rentalin.Common.Data
{
	public enum SgJobState
	{
		Running,
		Queued,
		Stopped,

		// Other spellings used by the callers
		RUNNING = Running,
		EXECUTED = Running,
		QUEUED = Queued,
		Pending = Queued,
		FINISHED = Stopped,
		Stoped = Stopped,
		INACTIVE = Stopped
	}
}
