/*
 * Callback that receives what happened to a schedule and that schedule's name.
 */
namespace Minevan.Rentalin.Common.EventScheduler
{
	public delegate void SgSchedulerEventDelegate(SgSchedulerEventType type, string scheduleName);
}
