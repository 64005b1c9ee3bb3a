namespace Minevan.Rentalin.Common.Data
{
	public enum SgJobState
	{
		Running,
		Queued,
		Stopped
	}
}
