using System;
using System.Collections;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// Invoked on the given days of the week, every Frequency weeks counted from the start week.
	/// </summary>
	public class SgWeeklySchedule : SgSchedule
	{
		protected bool[] mDays = new bool[7];
		protected int mFrequency = 1;

		/// <param name="aDays">Day names (Domingo..Sábado) or numbers (0 = Sunday).</param>
		public SgWeeklySchedule(string aName, DateTime aStartTime, ArrayList aDays) : base(aName, aStartTime)
		{
			if (aDays == null || aDays.Count == 0)
				throw new SgSchedulerException("The weekly schedule " + aName + " has no days");
			foreach (object lDay in aDays)
			{
				// An unknown day name throws and fails the whole schedule.
				mDays[(int)ParseDay(lDay)] = true;
			}
			Restart();
		}

		/// <summary>
		/// Weeks between invocations (at least 1).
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
			// The Sunday of the start week; weeks are counted from it.
			DateTime lFirstWeek = mStartTime.Date.AddDays(-(int)mStartTime.DayOfWeek);
			// With a Wednesday start and Frequency 2, the start week is week 0 and fires, week 1
			// does not, week 2 does.
			return mDays[(int)aDay.DayOfWeek] && (aDay - lFirstWeek).Days / 7 % mFrequency == 0;
		}
	}
}
