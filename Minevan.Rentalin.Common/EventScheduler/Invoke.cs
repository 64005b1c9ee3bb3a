/*
 * Callback type that takes only the name of a schedule.
 */
namespace Minevan.Rentalin.Common.EventScheduler
{
	public delegate void Invoke(string scheduleName);
}
