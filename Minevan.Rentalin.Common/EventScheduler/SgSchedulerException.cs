using System;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// Thrown when a schedule has no (further) invocation time.
	/// </summary>
	public class SgSchedulerException : Exception
	{
		/// <summary>
		/// Also thrown by constructors given no days, no months or no valid day.
		/// </summary>
		public SgSchedulerException(string aMessage) : base(aMessage)
		{
		}
	}
}
