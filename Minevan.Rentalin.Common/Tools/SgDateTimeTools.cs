using System;

namespace Minevan.Rentalin.Common.Tools
{
	/// <summary>
	/// Dates and times as the models keep them: dates as yyyymmdd ints, times as hhmmss ints.
	/// The conversions from DateTime can also be called as extension methods (aDate.ToIntDate()).
	/// </summary>
	public static class SgDateTimeTools
	{
		#region Constants

		/// <summary>
		/// The smallest date (0001-01-01) as yyyymmdd.
		/// </summary>
		public const int MinDate = 10101;

		#endregion

		#region Public methods

		/// <summary>
		/// The date part of aDateTime as yyyymmdd.
		/// </summary>
		public static int ToIntDate(this DateTime aDateTime)
		{
			// Year 1234, month 5, day 6 gives 12340506.
			return aDateTime.Year * 10000 + aDateTime.Month * 100 + aDateTime.Day;
		}

		/// <summary>
		/// The time part of aDateTime as hhmmss.
		/// </summary>
		public static int ToIntTime(this DateTime aDateTime)
		{
			// 15:07:09 gives 150709.
			return aDateTime.Hour * 10000 + aDateTime.Minute * 100 + aDateTime.Second;
		}

		/// <summary>
		/// The DateTime of a yyyymmdd date at midnight.
		/// </summary>
		public static DateTime ToDateTime(int aDate)
		{
			return ToDateTime(aDate, 0);
		}

		/// <summary>
		/// The DateTime of a yyyymmdd date and a hhmmss time. A date under MinDate gives DateTime.MinValue's day.
		/// </summary>
		public static DateTime ToDateTime(int aDate, int aTime)
		{
			DateTime lDate = DateTime.MinValue;
			// Anything below MinDate, 0 included, gives 0001-01-01.
			if (aDate >= MinDate)
			{
				// Month and day 0 become 1, larger values roll over: 12340231 gives 3 March 1234,
				// 12341301 gives 1 January 1235.
				lDate = new DateTime(aDate / 10000, 1, 1).AddMonths(Math.Max(aDate / 100 % 100, 1) - 1).AddDays(Math.Max(aDate % 100, 1) - 1);
			}
			if (aTime > 0)
			{
				// A time of 0 or less adds nothing; hours past 23 roll into the next day, as
				// 250000 gives 01:00:00 the day after.
				lDate = lDate.AddHours(aTime / 10000).AddMinutes(aTime / 100 % 100).AddSeconds(aTime % 100);
			}
			return lDate;
		}

		#endregion
	}
}
