using Minevan.Rentalin.Common.Actions;
using System.Xml;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using System.Collections;
using Minevan.Core.App;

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
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(srvNodeModel.DocumentElement, null);
			int id = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("job");
			jobModel.ID = id;
			SgSrvApplication.Application.SrvMainModel.JobModelManager.AddModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.ADD_JOB, jobModel);

			return jobModel;
		}

		protected override object ExecuteProperties(object aSource, object aData)
		{
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(srvNodeModel.DocumentElement, null);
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
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(srvNodeModel.DocumentElement, null);
			if (SgSrvApplication.Application.SrvMainModel.JobModelManager.GetModelByID(jobModel.ID) == null)
			{
				return null;
			}
			IList taskModelList = SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelsByJobID(jobModel.ID);
			foreach(SgTaskModel taskModer in taskModelList)
			{
				SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.DELETE_TASK, taskModer.Serialize().OuterXml);
			}

			SgSrvApplication.Application.SrvMainModel.JobModelManager.RemoveModel(jobModel.ID);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.DELETE_JOB, jobModel);

			return jobModel;
		}

		protected override object ExecuteJobNow(object aSource, object aData)
		{
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(srvNodeModel.DocumentElement, null);
			SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.EXECUTE_CLIENT_JOB, jobModel.Serialize().OuterXml);
			return null;
		}

		protected override object ExecuteJob(object aSource, object aData)
		{
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(srvNodeModel.DocumentElement, null);
			jobModel.State = SgJobState.EXECUTED;

			SgSrvApplication.Application.SrvMainModel.JobModelManager.UpdateModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_JOB, jobModel);


			IList taskModelList = SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelsByJobID(jobModel.ID);
			foreach (SgTaskModel taskModel in taskModelList)
			{
				SgSrvApplication.Application.Log.Write(this, "Starting Execution of task: " + taskModel.Name, DxLogLevel.DEBUG);
				SgSrvApplication.Application.ActionController.ExecuteAction(0, SgActionName.EXECUTE_CLIENT_TASK, taskModel.Serialize().OuterXml);
			}


			SgSrvApplication.Application.Log.Write(this, "Job ID:" + jobModel.ID + " executed", DxLogLevel.DEBUG);

			jobModel.State = SgJobState.FINISHED;
 			SgSrvApplication.Application.SrvMainModel.JobModelManager.UpdateModel(jobModel);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.PROPERTIES_JOB, jobModel);


			return jobModel;
		}

		protected override object ExecuteJob2(object aSource, object aData)
		{
			XmlDocument srvNodeModel = (System.Xml.XmlDocument)aData;
			SgJobModel jobModel = new SgJobModel(srvNodeModel.DocumentElement, null);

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
