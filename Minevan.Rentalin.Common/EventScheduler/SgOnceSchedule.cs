using System;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// Invoked once, at its start time.
	/// </summary>
	public class SgOnceSchedule : SgSchedule
	{
		public SgOnceSchedule(string aName, DateTime aStartTime) : base(aName, aStartTime)
		{
		}

		protected override bool IsInvokeDay(DateTime aDay)
		{
			// After this one day CalculateNext finds nothing and throws, so SgScheduler drops the
			// schedule.
			return aDay == mStartTime.Date;
		}
	}
}
