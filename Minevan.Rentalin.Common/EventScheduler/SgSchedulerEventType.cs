/*
 * What happened to a schedule (created, deleted or invoked), valued 0 to 2.
 */
namespace Minevan.Rentalin.Common.EventScheduler
{
	public enum SgSchedulerEventType
	{
		CREATED,
		DELETED,
		INVOKED
	}
}
