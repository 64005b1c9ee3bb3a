using System;
using System.Collections;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// Invoked in the given months on a day of the month ("15") or on the n-th weekday of the month
	/// ("2-Martes"; n = 4 is the last one).
	/// </summary>
	public class SgMonthlySchedule : SgSchedule
	{
		/// <summary>
		/// Indexed by month number 1..12; slot 0 stays unused.
		/// </summary>
		protected bool[] mMonths = new bool[13];
		protected int mDay;
		protected int mWeekNumber;
		protected DayOfWeek mWeekday;

		/// <param name="aMonths">Month names (Enero..Diciembre) or numbers (1 = January).</param>
		/// <param name="aMonthlyDay">"day" or "n-weekday".</param>
		public SgMonthlySchedule(string aName, DateTime aStartTime, ArrayList aMonths, string aMonthlyDay) : base(aName, aStartTime)
		{
			if (aMonths == null || aMonths.Count == 0)
				throw new SgSchedulerException("The monthly schedule " + aName + " has no months");
			foreach (object lMonth in aMonths)
			{
				// One unknown month name throws and fails the whole schedule.
				mMonths[ParseMonth(lMonth)] = true;
			}

			string lMonthlyDay = aMonthlyDay == null ? "" : aMonthlyDay.Trim();
			int lDash = lMonthlyDay.IndexOf('-');
			if (lDash < 0)
			{
				// A day such as 31 never matches a shorter month, so that month is skipped, not
				// moved to its last day.
				if (!int.TryParse(lMonthlyDay, out mDay) || mDay < 1 || mDay > 31)
					throw new SgSchedulerException("The monthly schedule " + aName + " has no valid day: " + aMonthlyDay);
			}
			else
			{
				// In "2-Martes" the number is 2; any number of 4 or more means the last such
				// weekday.
				if (!int.TryParse(lMonthlyDay.Substring(0, lDash), out mWeekNumber) || mWeekNumber < 1)
					throw new SgSchedulerException("The monthly schedule " + aName + " has no valid day: " + aMonthlyDay);
				mWeekday = ParseDay(lMonthlyDay.Substring(lDash + 1));
			}
			Restart();
		}

		protected override bool IsInvokeDay(DateTime aDay)
		{
			if (!mMonths[aDay.Month])
				return false;
			// mDay stays 0 in the weekday form, which leads to the weekday checks.
			if (mDay > 0)
				return aDay.Day == mDay;
			if (aDay.DayOfWeek != mWeekday)
				return false;
			// The last one: a week later falls in the next month.
			if (mWeekNumber >= 4)
				return aDay.AddDays(7).Month != aDay.Month;
			// Day 15 gives 14 / 7 + 1 = 3, the third such weekday of the month.
			return (aDay.Day - 1) / 7 + 1 == mWeekNumber;
		}
	}
}
