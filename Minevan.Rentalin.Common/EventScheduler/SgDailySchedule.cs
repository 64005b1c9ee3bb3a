using System;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// Invoked every Frequency days from the start day, or on every working day (Monday to Friday)
	/// when the frequency type is Weekday.
	/// </summary>
	public class SgDailySchedule : SgSchedule
	{
		protected int mFrequency = 1;

		public SgDailySchedule(string aName, DateTime aStartTime) : base(aName, aStartTime)
		{
			// mFrequency is already 1 here, since field initializers run before the constructor
			// body.
			Restart();
		}

		/// <summary>
		/// Days between invocations (at least 1).
		/// </summary>
		public int Frequency
		{
			get { return mFrequency; }
			set
			{
				mFrequency = Math.Max(value, 1);
				Restart();
			}
		}

		protected override bool IsInvokeDay(DateTime aDay)
		{
			if (IsWeekdayFrequency())
				return aDay.DayOfWeek != DayOfWeek.Saturday && aDay.DayOfWeek != DayOfWeek.Sunday;
			// Counts whole days from the start date: a start on the 1st with Frequency 3 fires on
			// the 1st, 4th, 7th and so on.
			return (aDay - mStartTime.Date).Days % mFrequency == 0;
		}

		private bool IsWeekdayFrequency()
		{
			try
			{
				// Case-insensitive; an empty or unknown type name counts as not Weekday.
				return (SgFrequencyType)Enum.Parse(typeof(SgFrequencyType), mFrequencyType, true) == SgFrequencyType.Weekday;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}
	}
}
