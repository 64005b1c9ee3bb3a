/*
 * Keeps the shared static SgScheduler in step with the server's job models. Each job gets at most
 * one schedule, named by the job's ID as a string, whose trigger runs the job through the action
 * controller. The constructor first builds the trigger delegate, then loads schedules for the jobs
 * already present, and only then subscribes to the job manager's added, removed and edited events.
 * Added and edited jobs go through AddJob, which clears any schedule under that name before
 * building a new one; removal detaches the delegate and drops the schedule. After each change the
 * scheduler's next pending schedule is logged.
 */
namespace Minevan.Rentalin.Server.Managers
{
    using System;
    using System.Collections;
    using Minevan.Core.App;
    using Minevan.Core.Data;
    using Minevan.Rentalin.Common.Actions;
    using Minevan.Rentalin.Common.Data;
    using Minevan.Rentalin.Common.EventScheduler;
    using Minevan.Rentalin.Common.Tools;
    using Minevan.Rentalin.Server.App;

    public class SgSrvScheduleManager
    {
        /// <summary>
        /// The one delegate that AddJob attaches to each schedule's OnTrigger, and that edit,
        /// removal and unload detach again; it wraps ScheduleCallBack, so a trigger hands over the
        /// schedule's name.
        /// </summary>
        protected Minevan.Rentalin.Common.EventScheduler.Invoke scheduleInvoke;

        public SgSrvScheduleManager()
        {
            // Must exist before InitSchedules below, because AddJob attaches this field to every
            // schedule it builds.
            this.scheduleInvoke = new Invoke(this.ScheduleCallBack);
            
            this.InitSchedules();

            // Subscribed only after the initial load, so jobs present at start-up are scheduled by
            // LoadSchedules and later changes arrive one at a time through these handlers.
            SgMainModel.MainModel.JobModelManager.ModelAdded += new DxModelUpdateEventHandler(this.ProcessJobModelAdded);
            SgMainModel.MainModel.JobModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessJobModelRemoved);
            SgMainModel.MainModel.JobModelManager.ModelEdited += new DxModelUpdateEventHandler(this.ProcessJobModelEdited);

            SgSrvApplication.Application.Log.Write(this, "Schedule manager initialized successfully", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
        }

        private void InitSchedules()
        {
            this.LoadSchedules();
        }

        /// <summary>
        /// Reads the job list from the server main model and passes each job to AddJob; a null list
        /// returns at once, which also skips the next-job log.
        /// </summary>
        private void LoadSchedules()
        {
            IList lJobs;

            lJobs = SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModels();

            if (lJobs == null)
            {
                return;
            }

            foreach (SgJobModel lModel in lJobs)
            {
                this.AddJob(lModel);
            }

            // m_nextSchedule is a static field of SgScheduler, read here only for logging; null
            // means nothing is pending.
            if (SgScheduler.m_nextSchedule != null)
            {
                SgSchedule lNextSchedule = SgScheduler.m_nextSchedule as SgSchedule;
                SgSrvApplication.Application.Log.Write(this, "NEXT JOB: " + lNextSchedule.Name, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                SgSrvApplication.Application.Log.Write(this, "DATETIME: " + lNextSchedule.NextInvokeTime.ToString(), DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
            else
            {
                SgSrvApplication.Application.Log.Write(this, "THERE AREN'T ANY PENDING JOBS", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
        }

        /// <summary>
        /// Registers one schedule for a job, named by the job ID as text (job 42 becomes "42");
        /// ScheduleCallBack turns that name back into the ID with int.Parse to find the job.
        /// </summary>
        private void AddJob(SgJobModel aModel)
        {
            
            string lJobName = aModel.ID.ToString();
            // UpdateModel also raises ModelAdded: a job has one schedule at a time.
            SgScheduler.RemoveSchedule(lJobName);

            SgSrvApplication.Application.Log.Write(this, "Starting Job: " + lJobName, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            SgSrvApplication.Application.Log.Write(this, "JobTime: " + aModel.StartTime, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            SgSrvApplication.Application.Log.Write(this, "JobDate: " + aModel.StartDate, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            
            try
            {
                SgSchedule lSchedule = null;

                // The schedule type picks the schedule class. Every kind starts at StartDate and
                // StartTime combined into one DateTime; daily also takes FrequencyType and
                // Frequency, weekly takes Days and Frequency, and monthly takes Months and
                // MonthlyDay.
                switch (aModel.ScheduleType)
                {
                    case SgScheduleType.SG_SCHEDULE_DAILY:
                        lSchedule = new SgDailySchedule(lJobName, SgDateTimeTools.ToDateTime(aModel.StartDate, aModel.StartTime));
                        lSchedule.FrequencyType = aModel.FrequencyType.ToString();
                        ((SgDailySchedule)lSchedule).Frequency = aModel.Frequency;
                        break;
                    case SgScheduleType.SG_SCHEDULE_WEEKLY:
                        lSchedule = new SgWeeklySchedule(lJobName, SgDateTimeTools.ToDateTime(aModel.StartDate, aModel.StartTime), aModel.Days);
                        ((SgWeeklySchedule)lSchedule).Frequency = aModel.Frequency;
                        break;
                    case SgScheduleType.SG_SCHEDULE_MONTHLY:
                        lSchedule = new SgMonthlySchedule(lJobName, SgDateTimeTools.ToDateTime(aModel.StartDate, aModel.StartTime), aModel.Months, aModel.MonthlyDay);
                        break;
                    case SgScheduleType.SG_SCHEDULE_ONE_TIME:
                        lSchedule = new SgOnceSchedule(lJobName, SgDateTimeTools.ToDateTime(aModel.StartDate, aModel.StartTime));
                        break;
                    case SgScheduleType.SG_SCHEDULE_NONE:
                        SgSrvApplication.Application.Log.Write(this, "Job: " + lJobName + " added succesfully without schedule", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                        break;
                    default:
                        break;
                }

                // Reached for SG_SCHEDULE_NONE and for unlisted types. The job is left with no
                // schedule, because RemoveSchedule above has already cleared any earlier one under
                // its name.
                if (lSchedule == null)
                {
                    return;
                }

                // A start already in the past goes through CalculateNext once before it is
                // registered. For example, a start of 08:00 today checked at 09:30 has fewer ticks
                // than now, so the call is made.
                if (lSchedule.NextInvokeTime.Ticks < DateTime.Now.Ticks)
                {
                    lSchedule.CalculateNext();
                }

                SgSrvApplication.Application.Log.Write(this, "Scheduled Time: " + lSchedule.NextInvokeTime.ToString(), DxLogLevel.SG_LOG_LEVEL_LEVEL_2);

                // Attached before AddSchedule, so the schedule carries its handler from the moment
                // SgScheduler holds it.
                lSchedule.OnTrigger += this.scheduleInvoke;

                SgScheduler.AddSchedule(lSchedule);

                SgSrvApplication.Application.Log.Write(this, "Job: " + lJobName + " added succesfully", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
            catch (SgSchedulerException lNotSchedulableException)
            {
                // Only SgSchedulerException thrown in the try block is caught; the job is logged
                // and left without a schedule, and other exceptions reach the caller.
                SgSrvApplication.Application.Log.Write(this, lNotSchedulableException.Message, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                SgSrvApplication.Application.Log.Write(this, "Job ID: " + aModel.ID, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
        }

        /// <summary>
        /// Detaches this manager's delegate from schedules in SgScheduler and removes them, walking
        /// by position with Count() read again on every pass.
        /// </summary>
        private void UnLoadSchedules()
        {
            SgSchedule lSchedule;

            for (int i = 0; i < SgScheduler.Count(); i++)
            {
                lSchedule = SgScheduler.GetScheduleAt(i);
                lSchedule.OnTrigger -= this.scheduleInvoke;
                SgScheduler.RemoveSchedule(lSchedule);
            }
        }

        /// <summary>
        /// Runs when a schedule triggers. The name is the job ID text written by AddJob, so
        /// int.Parse recovers the ID. The job model is then fetched and serialized to XML, and its
        /// OuterXml is passed with EXECUTE_JOB_BY_SCHEDULER to the action controller.
        /// </summary>
        private void ScheduleCallBack(string scheduleName)
        {            
            SgSrvApplication.Application.Log.Write(this, "Execute Job ID:" + scheduleName, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            SgJobModel lModel = (SgJobModel)SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModelByID(int.Parse(scheduleName));
            SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.EXECUTE_JOB_BY_SCHEDULER, lModel.Serialize().OuterXml);

            if (SgScheduler.m_nextSchedule != null)
            {
                SgSchedule lNextSchedule = SgScheduler.m_nextSchedule as SgSchedule;
                SgSrvApplication.Application.Log.Write(this, "Next JOB ID: " + lNextSchedule.Name, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                SgSrvApplication.Application.Log.Write(this, "Next time: " + lNextSchedule.NextInvokeTime.ToString(), DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
            else
            {
                SgSrvApplication.Application.Log.Write(this, "THERE AREN'T ANY PENDING JOBS", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
        }

        /// <summary>
        /// Handles ModelAdded by passing the job to AddJob, then logs what is next in the
        /// scheduler.
        /// </summary>
        protected void ProcessJobModelAdded(
            object aSource,
            DxModelUpdatedEventArgs aEvent)
        {
            SgJobModel lModel = (SgJobModel)aEvent.Model;

            SgSrvApplication.Application.Log.Write(this, "JOB ID: " + lModel.ID + " ADDED", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);

            this.AddJob(lModel);

            if (SgScheduler.m_nextSchedule != null)
            {
                SgSchedule lNextSchedule = SgScheduler.m_nextSchedule as SgSchedule;
                SgSrvApplication.Application.Log.Write(this, "Next JOB ID: " + lNextSchedule.Name, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                SgSrvApplication.Application.Log.Write(this, "Next time: " + lNextSchedule.NextInvokeTime.ToString(), DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
            else
            {
                SgSrvApplication.Application.Log.Write(this, "THERE AREN'T ANY PENDING JOBS", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
        }

        /// <summary>
        /// Drops the schedule registered under the removed job's ID, first detaching this manager's
        /// delegate from it.
        /// </summary>
        protected void ProcessJobModelRemoved(
            object aSource,
            DxModelUpdatedEventArgs aEvent)
        {
            SgJobModel lModel = (SgJobModel)aEvent.Model;

            SgSrvApplication.Application.Log.Write(this, "JOB ID: " + lModel.ID + " REMOVED", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);

            SgSchedule lSchedule;

            lSchedule = SgScheduler.GetSchedule(lModel.ID.ToString());

                // Any exception from detaching is logged and swallowed, so RemoveSchedule below
                // still runs.
                try
                {
                    lSchedule.OnTrigger -= this.scheduleInvoke;
                }
                catch (Exception)
                {
                    SgSrvApplication.Application.Log.Write(this, "NO TIENE EVENTOS QUE REMOVER", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);

                }
            
            SgScheduler.RemoveSchedule(lModel.ID.ToString());

            if (SgScheduler.m_nextSchedule != null)
            {
                SgSchedule lNextSchedule = SgScheduler.m_nextSchedule as SgSchedule;
                SgSrvApplication.Application.Log.Write(this, "Next JOB ID: " + lNextSchedule.Name, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                SgSrvApplication.Application.Log.Write(this, "Next time: " + lNextSchedule.NextInvokeTime.ToString(), DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
            else
            {
                SgSrvApplication.Application.Log.Write(this, "THERE AREN'T ANY PENDING JOBS", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
        }

        /// <summary>
        /// Rebuilds the job's schedule from the edited model. It detaches the delegate from the old
        /// schedule and removes it, then AddJob builds a fresh one from the new settings.
        /// </summary>
        protected void ProcessJobModelEdited(
            object aSource,
            DxModelUpdatedEventArgs aEvent)
        {
            SgJobModel lModel = (SgJobModel)aEvent.Model;

            SgSrvApplication.Application.Log.Write(this, "JOB ID: " + lModel.ID + " EDITED", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);

            SgSchedule lSchedule;

            lSchedule = SgScheduler.GetSchedule(lModel.ID.ToString());

                // As on removal, a failed detach is only logged, here at error level, and the
                // rebuild goes on.
                try
                {
                    lSchedule.OnTrigger -= this.scheduleInvoke;
                }
                catch (Exception)
                {
                    SgSrvApplication.Application.Log.Write(this, "NO TIENE EVENTO QUE QUITAR", DxLogLevel.SG_LOG_LEVEL_ERROR);
                }
            

            SgSrvApplication.Application.Log.Write(this, "PASO", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);

            // AddJob also removes under this name, so the old schedule is gone before the new one
            // is built.
            SgScheduler.RemoveSchedule(lModel.ID.ToString());

            this.AddJob(lModel);

            if (SgScheduler.m_nextSchedule != null)
            {
                SgSchedule lNextSchedule = SgScheduler.m_nextSchedule as SgSchedule;
                SgSrvApplication.Application.Log.Write(this, "Next JOB ID: " + lNextSchedule.Name, DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
                SgSrvApplication.Application.Log.Write(this, "Next time: " + lNextSchedule.NextInvokeTime.ToString(), DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
            else
            {
                SgSrvApplication.Application.Log.Write(this, "THERE AREN'T ANY PENDING JOBS", DxLogLevel.SG_LOG_LEVEL_LEVEL_2);
            }
        }
    }
}
