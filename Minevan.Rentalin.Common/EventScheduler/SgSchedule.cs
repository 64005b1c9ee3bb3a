using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// A named schedule: it is invoked at the time of day of its start time on the days its kind selects,
	/// never before its start time. SgScheduler fires OnTrigger at NextInvokeTime.
	/// </summary>
	public abstract class SgSchedule
	{
		#region Constants

		/// <summary>
		/// How many days ahead the next invocation is searched for.
		/// </summary>
		protected const int mSearchDays = 4000;

		#endregion

		#region Members

		protected string mName;
		protected DateTime mStartTime;
		protected DateTime mNextInvokeTime;
		protected string mFrequencyType;

		/// <summary>
		/// Raised (with the schedule name) when the schedule is due.
		/// </summary>
		public event Invoke OnTrigger;

		#endregion

		#region Constructors

		protected SgSchedule(string aName, DateTime aStartTime)
		{
			mName = aName;
			mStartTime = aStartTime;
			// Stays the raw start time until a derived constructor calls Restart.
			mNextInvokeTime = aStartTime;
			mFrequencyType = "";
		}

		#endregion

		#region Properties

		public string Name
		{
			get { return mName; }
		}

		public DateTime StartTime
		{
			get { return mStartTime; }
		}

		/// <summary>
		/// The next time the schedule is due.
		/// </summary>
		public DateTime NextInvokeTime
		{
			get { return mNextInvokeTime; }
		}

		/// <summary>
		/// The frequency type name (an SgFrequencyType spelling); setting it recomputes the first invocation.
		/// </summary>
		public string FrequencyType
		{
			get { return mFrequencyType; }
			set
			{
				mFrequencyType = value == null ? "" : value;
				Restart();
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Moves NextInvokeTime to the first invocation after both now and the current NextInvokeTime.
		/// Throws SgSchedulerException when there is none.
		/// </summary>
		public void CalculateNext()
		{
			DateTime lNow = DateTime.Now;
			// Searching after the later of now and the last due time skips times missed while not
			// running and never returns the same time twice.
			mNextInvokeTime = FindNext(mNextInvokeTime > lNow ? mNextInvokeTime : lNow);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// True when aDay (a date, midnight) is a day of invocation.
		/// </summary>
		protected abstract bool IsInvokeDay(DateTime aDay);

		/// <summary>
		/// Sets NextInvokeTime to the first invocation at or after the start time.
		/// </summary>
		protected void Restart()
		{
			// One tick before the start, because FindNext is strictly after and the start time
			// itself must qualify.
			mNextInvokeTime = FindNext(mStartTime.AddTicks(-1));
		}

		/// <summary>
		/// The first invocation strictly after aAfter (and not before the start time).
		/// </summary>
		protected DateTime FindNext(DateTime aAfter)
		{
			// Starts on aAfter's own date, since a candidate later that same day can still
			// qualify.
			DateTime lDay = aAfter.Date;
			// The bound makes a schedule that never matches, such as only February on day 30,
			// throw instead of looping forever.
			for (int i = 0; i <= mSearchDays; i++, lDay = lDay.AddDays(1))
			{
				DateTime lCandidate = lDay + mStartTime.TimeOfDay;
				if (lCandidate > aAfter && lCandidate >= mStartTime && IsInvokeDay(lDay))
					return lCandidate;
			}
			throw new SgSchedulerException("The schedule " + mName + " has no invocation after " + aAfter);
		}

		/// <summary>
		/// Reads a day name (Domingo..Sábado, Sunday..Saturday) or number (0 = Sunday) as a day of week.
		/// </summary>
		protected static DayOfWeek ParseDay(object aDay)
		{
			// Invariant culture so that a boxed number reads as plain digits.
			string lText = Normalize(Convert.ToString(aDay, CultureInfo.InvariantCulture));
			int lNumber;
			// Sunday is 0, as in DayOfWeek; 7 falls through to the names and then throws.
			if (int.TryParse(lText, out lNumber) && lNumber >= 0 && lNumber <= 6)
				return (DayOfWeek)lNumber;
			foreach (DiaDeSemana lDia in Enum.GetValues(typeof(DiaDeSemana)))
			{
				if (Normalize(lDia.ToString()) == lText)
					return (DayOfWeek)(int)lDia;
			}
			foreach (DayOfWeek lDay in Enum.GetValues(typeof(DayOfWeek)))
			{
				if (Normalize(lDay.ToString()) == lText)
					return lDay;
			}
			throw new SgSchedulerException("Unknown day of week: " + aDay);
		}

		/// <summary>
		/// Reads a month name (Enero..Diciembre, January..December) or number (1 = January) as 1..12.
		/// </summary>
		protected static int ParseMonth(object aMonth)
		{
			string lText = Normalize(Convert.ToString(aMonth, CultureInfo.InvariantCulture));
			int lNumber;
			if (int.TryParse(lText, out lNumber) && lNumber >= 1 && lNumber <= 12)
				return lNumber;
			foreach (MonthOfYear lMes in Enum.GetValues(typeof(MonthOfYear)))
			{
				if (Normalize(lMes.ToString()) == lText)
					return (int)lMes + 1;
			}
			// MonthNames has thirteen entries; only the first twelve are month names.
			string[] lEnglish = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
			for (int i = 0; i < 12; i++)
			{
				if (Normalize(lEnglish[i]) == lText)
					return i + 1;
			}
			throw new SgSchedulerException("Unknown month: " + aMonth);
		}

		/// <summary>
		/// Lower case, trimmed, without accents.
		/// </summary>
		protected static string Normalize(string aText)
		{
			// FormD splits an accented letter into its base letter and a combining mark, which the
			// loop drops: "Sábado" becomes "sabado".
			string lText = (aText == null ? "" : aText.Trim().ToLowerInvariant()).Normalize(NormalizationForm.FormD);
			StringBuilder lResult = new StringBuilder(lText.Length);
			foreach (char lChar in lText)
			{
				if (CharUnicodeInfo.GetUnicodeCategory(lChar) != UnicodeCategory.NonSpacingMark)
					lResult.Append(lChar);
			}
			return lResult.ToString();
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Raises OnTrigger.
		/// </summary>
		internal void Trigger()
		{
			// Copied first so that an unsubscribe between the check and the call cannot leave a
			// null handler.
			Invoke lHandler = OnTrigger;
			if (lHandler != null)
				lHandler(mName);
		}

		#endregion
	}
}
