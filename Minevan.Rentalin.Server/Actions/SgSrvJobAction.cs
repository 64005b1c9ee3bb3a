/*
 * Runs job requests on the server: create, update, delete and three run paths. Handlers parse the
 * XmlDocument payload into an SgJobModel, work against the job and task managers of SrvMainModel,
 * and queue changes in UpdateManager. Deleting and running a job fan out per task by sending
 * serialized task XML back through ActionController, so each task is handled by its own action.
 * ExecuteJob also wraps each task run in a task history row, opened before the dispatch and closed
 * after it.
 */
using Minevan.Rentalin.Common.Actions;
using System.Xml;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using System.Collections;
using Minevan.Core.App;
using System;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions
{
	public class SgSrvJobAction : SgJobAction
	{
		public SgSrvJobAction(SgActionName aActionName)
			: base(aActionName)
		{

		}

		protected override object ExecuteNew(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(xmlDocument.DocumentElement, null);
			// A fresh ID from the "job" table overrides any ID in the XML.
			int id = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("job");
			jobModel.ID = id;
			SgSrvApplication.Application.SrvMainModel.JobModelManager.AddModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.ADD_JOB, jobModel);

			return jobModel;
		}

		protected override object ExecuteProperties(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(xmlDocument.DocumentElement, null);
			// An unknown job ID yields null, and nothing is stored or queued.
			if(SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModelByID(jobModel.ID) == null)
			{
				return null;
			}
			SgSrvApplication.Application.SrvMainModel.JobModelManager.UpdateModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_JOB, jobModel);

			return jobModel;
		}

		protected override object ExecuteDelete(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(xmlDocument.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModelByID(jobModel.ID) == null)
			{
				return null;
			}
			// Tasks are deleted one by one through DELETE_TASK before the job itself is removed,
			// so each task goes through the task delete path while its job still exists.
			IList taskModelList = SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelsByJobID(jobModel.ID);
			foreach(SgTaskModel taskModel in taskModelList)
			{
				SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.DELETE_TASK, taskModel.Serialize().OuterXml);
			}

			SgSrvApplication.Application.SrvMainModel.JobModelManager.RemoveModel(jobModel.ID);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DELETE_JOB, jobModel);

			return jobModel;
		}

		protected override object ExecuteJobNow(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(xmlDocument.DocumentElement, null);
			// Only forwards the job as EXECUTE_CLIENT_JOB with source 0; nothing is stored, and
			// the result is always null.
			SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.EXECUTE_CLIENT_JOB, jobModel.Serialize().OuterXml);
			return null;
		}

		protected override object ExecuteJob(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(xmlDocument.DocumentElement, null);
			// The state from the XML is overwritten, and the whole parsed model then replaces the
			// stored job and is queued, so EXECUTED is published before any task starts.
			jobModel.State = SgJobState.EXECUTED;

			SgSrvApplication.Application.SrvMainModel.JobModelManager.UpdateModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_JOB, jobModel);


			IList taskModelList = SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelsByJobID(jobModel.ID);
			foreach (SgTaskModel taskModel in taskModelList)
			{
				SgSrvApplication.Application.Log.Write(this, "Starting Execution of task: " + taskModel.Name, DxLogLevel.DEBUG);
				// EndTaskHistory looks the row up by task ID only after the dispatch returns, so a
				// task that set FAIL during its run keeps that state.
				StartTaskHistory(taskModel);
				SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.EXECUTE_CLIENT_TASK, taskModel.Serialize().OuterXml);
				EndTaskHistory(taskModel.ID);
			}


			SgSrvApplication.Application.Log.Write(this, "Job ID:" + jobModel.ID + " executed", DxLogLevel.DEBUG);

			// FINISHED is stored and queued once the loop is done, after every task dispatch has
			// returned.
			jobModel.State = SgJobState.FINISHED;
 			SgSrvApplication.Application.SrvMainModel.JobModelManager.UpdateModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_JOB, jobModel);


			return jobModel;
		}

		/// <summary>Adds the task's history row (started) before the job runs it, as the task queue does.</summary>
		private void StartTaskHistory(SgTaskModel aTask)
		{
			// The row's ID comes from the "taskhistory" table, and the creation and last-change
			// fields share one timestamp, taken once so that date and time agree.
			SgTaskHistoryModel lHistory = new SgTaskHistoryModel(SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("taskhistory"));
			DateTime lNow = DateTime.Now;
			lHistory.Name = aTask.Name;
			lHistory.CreationDate = lHistory.LastChangeDate = SgDateTimeTools.ToIntDate(lNow);
			lHistory.CreationTime = lHistory.LastChangeTime = SgDateTimeTools.ToIntTime(lNow);
			lHistory.TaskState = SgTaskState.STARTED;
			lHistory.TaskID = aTask.ID;
			lHistory.Message = "";
			// ChangeStatusForTaskID runs on this task ID before the new row is added.
			SgSrvMainModel.MainModel.TaskHistoryModelManager.ChangeStatusForTaskID(aTask.ID);
			SgSrvMainModel.MainModel.TaskHistoryModelManager.AddModel(lHistory);
		}

		/// <summary>Marks the task's history row ended, unless the task marked it failed.</summary>
		private void EndTaskHistory(int aTaskID)
		{
			SgTaskHistoryModel lHistory = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(aTaskID);
			// A task with no history row is skipped as well.
			if (lHistory == null || lHistory.TaskState == SgTaskState.FAIL)
				return;
			DateTime lNow = DateTime.Now;
			lHistory.LastChangeDate = SgDateTimeTools.ToIntDate(lNow);
			lHistory.LastChangeTime = SgDateTimeTools.ToIntTime(lNow);
			lHistory.TaskState = SgTaskState.ENDED;
			SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(lHistory);
		}

		protected override object ExecuteJob2(object aSource, object aData)
		{
			XmlDocument xmlDocument = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(xmlDocument.DocumentElement, null);

			// Unlike ExecuteJob, this path neither changes the job state nor writes task history;
			// it only dispatches each task and returns the parsed job.
			IList taskModelList = SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelsByJobID(jobModel.ID);
			foreach (SgTaskModel taskModel in taskModelList)
			{
				SgSrvApplication.Application.Log.Write(this, "Starting Execution of task: " + taskModel.Name, DxLogLevel.DEBUG);
				SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.EXECUTE_CLIENT_TASK, taskModel.Serialize().OuterXml);
			}

			SgSrvApplication.Application.Log.Write(this, "Job ID:" + jobModel.ID + " launched all it's tasks", DxLogLevel.DEBUG);

			return jobModel;
		}
	}
}
