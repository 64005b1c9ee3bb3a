using System;
using System.Collections;
using System.Threading;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.EventScheduler
{
	/// <summary>
	/// Keeps the schedules and fires each one's OnTrigger when its NextInvokeTime comes (one
	/// System.Threading.Timer set to the earliest schedule); then computes its next invocation, or drops it
	/// when it has none.
	/// </summary>
	public static class SgScheduler
	{
		#region Members

		/// <summary>
		/// The longest wait of the timer; it is re-armed then (long waits and clock changes).
		/// </summary>
		private const int mMaxWait = 3600000;

		private static readonly ArrayList mSchedules = new ArrayList();
		private static readonly object mLock = new object();
		private static Timer mTimer;

		/// <summary>
		/// The schedule that is due first, null when there is none.
		/// </summary>
		public static SgSchedule m_nextSchedule;

		#endregion

		#region Public methods

		public static void AddSchedule(SgSchedule aSchedule)
		{
			lock (mLock)
			{
				mSchedules.Add(aSchedule);
				Reschedule();
			}
		}

		public static void RemoveSchedule(SgSchedule aSchedule)
		{
			lock (mLock)
			{
				mSchedules.Remove(aSchedule);
				Reschedule();
			}
		}

		public static void RemoveSchedule(string aName)
		{
			lock (mLock)
			{
				SgSchedule lSchedule = GetSchedule(aName);
				// Names need not be unique, so every schedule with this name is removed.
				while (lSchedule != null)
				{
					mSchedules.Remove(lSchedule);
					lSchedule = GetSchedule(aName);
				}
				Reschedule();
			}
		}

		public static SgSchedule GetSchedule(string aName)
		{
			lock (mLock)
			{
				foreach (SgSchedule lSchedule in mSchedules)
				{
					if (lSchedule.Name == aName)
						return lSchedule;
				}
				return null;
			}
		}

		public static SgSchedule GetScheduleAt(int aIndex)
		{
			lock (mLock)
			{
				// A bad index throws ArgumentOutOfRangeException.
				return (SgSchedule)mSchedules[aIndex];
			}
		}

		public static int Count()
		{
			lock (mLock)
			{
				return mSchedules.Count;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Finds the first due schedule and arms the timer for it. Called under the lock.
		/// </summary>
		private static void Reschedule()
		{
			SgSchedule lNext = null;
			foreach (SgSchedule lSchedule in mSchedules)
			{
				// Strict less-than keeps the earliest added schedule among those due at the same
				// time.
				if (lNext == null || lSchedule.NextInvokeTime < lNext.NextInvokeTime)
					lNext = lSchedule;
			}
			m_nextSchedule = lNext;

			if (mTimer == null)
				mTimer = new Timer(new TimerCallback(ProcessTimer), null, Timeout.Infinite, Timeout.Infinite);
			if (lNext == null)
			{
				mTimer.Change(Timeout.Infinite, Timeout.Infinite);
				return;
			}
			double lWait = (lNext.NextInvokeTime - DateTime.Now).TotalMilliseconds;
			// A time already past fires at once; one due in 3 hours wakes after 1 hour, finds
			// nothing due and re-arms.
			mTimer.Change((int)Math.Max(0, Math.Min(lWait, mMaxWait)), Timeout.Infinite);
		}

		private static void ProcessTimer(object aState)
		{
			ArrayList lDue = new ArrayList();
			lock (mLock)
			{
				DateTime lNow = DateTime.Now;
				// Iterates over a copy because schedules with no further time are removed inside
				// the loop.
				foreach (SgSchedule lSchedule in mSchedules.ToArray())
				{
					if (lSchedule.NextInvokeTime > lNow)
						continue;
					lDue.Add(lSchedule);
					try
					{
						// The next time is computed before triggering, so a slow handler cannot
						// make the timer fire the same time again.
						lSchedule.CalculateNext();
					}
					catch (SgSchedulerException)
					{
						// Still triggered this last time through lDue.
						mSchedules.Remove(lSchedule);
					}
				}
				Reschedule();
			}

			// Handlers run outside the lock, so a slow one does not block other threads' Add and
			// Remove calls.
			foreach (SgSchedule lSchedule in lDue)
			{
				try
				{
					lSchedule.Trigger();
				}
				catch (Exception ex)
				{
					// A failing handler is logged and the rest still run.
					if (DxApplication.Application != null && DxApplication.Application.Log != null)
						DxApplication.Application.Log.Write(typeof(SgScheduler), "Schedule " + lSchedule.Name + " failed: " + ex, DxLogLevel.Error);
				}
			}
		}

		#endregion
	}
}
