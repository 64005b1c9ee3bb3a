/*
 * Recurrence kinds for scheduled events, from ONCE at 0 to MONTHLY at 4.
 */
namespace Minevan.Rentalin.Common.EventScheduler
{
	public enum SgEventScheduleType
	{
		ONCE,
		INTERVAL,
		DAILY,
		WEEKLY,
		MONTHLY,
	}
}
