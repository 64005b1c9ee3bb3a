/*
 * Loads task models from the task table and XML, sets every stored task to Ready when the manager
 * is built, and answers task queries by job, by data mart and for display paths. Job, data mart
 * and folder lookups go through the shared SgSrvMainModel.MainModel managers. GetModelsByJobID
 * returns tasks in ExecutionOrder, and NewExecutionID builds on it to pick the next order number.
 */
using System;using System.Collections;using System.Data;using System.Xml;using Minevan.Core.App;using Minevan.Core.Data;using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvTaskModelManager : SgSrvModelManager, ISgTaskModelManager
	{
		public SgSrvTaskModelManager() 
		{ 
			IList oTasks = GetModels();
			if (oTasks == null) return;
			if (oTasks.Count > 0) //Tüm joblardaki taskların harekete hazır bekler duruma getir 
			foreach(SgTaskModel oModel in oTasks) 
			{
				// Only tasks whose state is not Ready are written back with UpdateModel, so a task
				// that is already ready causes no update.
				if(oModel.State!=SgTaskState.Ready) 
				{
					oModel.State=SgTaskState.Ready;
					UpdateModel(oModel);		
				}
			}
		}

		public override string ModelManagerSerializableName
		{
			get{ return "Tasks"; }
		}

		public override string ModelSerializableName
		{
			get{ return "Task"; }
		}

		public override string DbTableName
		{
			get{ return "task"; }
		}

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			SgTaskType taskType;
			// The type column must hold an SgTaskType name as text, and Enum.Parse throws on a
			// name it does not know; a known type with no case below falls back to a plain
			// SgTaskModel.
			taskType=(SgTaskType) Enum.Parse(typeof(SgTaskType),(string) aRow["type"]);
			switch(taskType)
			{
				case SgTaskType.ETL:
					return new SgETLTaskModel(aRow);
				case SgTaskType.OLAP:
					return new SgCubeTaskModel(aRow);
				case SgTaskType.REtl:
					return new SgRETLTaskModel(aRow);
			}
			return new SgTaskModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgTaskModel(aElement);		
		}

		public IList GetModelsByDataMartID(int aDataMartID)
		{
			ArrayList oList=new ArrayList();
			IList oAllTasks=GetModels();
			IList oJobs=SgSrvMainModel.MainModel.JobModelManager.GetModelsByDataMartID(aDataMartID);
			if(oJobs==null) return oList;
			ArrayList oaJobIDs=new ArrayList();
			if(oJobs.Count>0) foreach(SgJobModel oModel in oJobs) 
				{
					oaJobIDs.Add(oModel.ID);
				}			
				
			if(oAllTasks==null) return oList;
			foreach(SgTaskModel oModel in oAllTasks) 
			{
				if(oaJobIDs.Contains(oModel.JobID)) oList.Add(oModel);
			}
			return oList;
		}

		public IList GetModelsByJobID(int aJobID)
		{
			ArrayList oList=new ArrayList();
			IList oAllTasks=GetModels();
			if(oAllTasks==null) return oList;
			foreach(SgTaskModel oModel in oAllTasks) 
			{
				if(oModel.JobID==aJobID) oList.Add(oModel);
			}
			if(oList.Count==0) return oList;
			ArrayList oArKeyList=new ArrayList(oList.Count);
			foreach(SgTaskModel oModel in oList) oArKeyList.Add(oModel.ExecutionOrder);
			Array oKeyArray=oArKeyList.ToArray();
			
			Array oArrList=oList.ToArray();
			// Array.Sort with two arrays reorders the tasks by their ExecutionOrder keys, so tasks
			// with orders 3, 1, 2 come back ordered 1, 2, 3; tasks with the same order have no
			// fixed order, and the result is an Array rather than the ArrayList built above.
			Array.Sort(oKeyArray,oArrList);
			return oArrList;
		}

		public int NewExecutionID(int aJobID) 
		{
			IList oList=this.GetModelsByJobID(aJobID);
			// Starting at 0 means a job with no tasks gets 1, and tasks with orders 1, 4, 2 give
			// 5.
			int i=0;
			foreach(SgTaskModel oModel in oList) 
				if(oModel.ExecutionOrder>i) i=oModel.ExecutionOrder;
			return ++i;
		}

		public override SgSearchItemType SearchItemType
		{
			get
			{
				return SgSearchItemType.Task;
			}
		}

		public override string GetObjectPath(int aID)
		{
			string path="";
			SgTaskModel oTask=(SgTaskModel) GetModelByID(aID);
			if(oTask==null) { SgSrvApplication.Application.Log.Write(this, "Null task model founded with ID:"+aID, DxLogLevel.Warning); return path; }
			SgJobModel oJob=(SgJobModel) SgSrvMainModel.MainModel.JobModelManager.GetModelByID(oTask.JobID);
			if(oJob==null) { SgSrvApplication.Application.Log.Write(this, "Null job model founded with ID:"+oTask.JobID, DxLogLevel.Warning); return path; }
			SgDataMartModel oDM=(SgDataMartModel) SgSrvMainModel.MainModel.DataMartModelManager.GetModelByID(oJob.DataMartID);
			if(oDM==null) { SgSrvApplication.Application.Log.Write(this, "Null datamart model founded with ID:"+oJob.DataMartID, DxLogLevel.Warning); return path; }
			path=oDM.Name+@"\"+oJob.Name;
			//Folder 
			int folderID=oDM.FolderID;
			// Folder names are prepended while walking up ParentFolderID until it is 0. For
			// example, root folder Sales above data mart DM with job Nightly gives
			// Sales\DM\Nightly; a missing folder stops the walk and keeps the partial path.
			while(folderID!=0) 
			{
				SgFolderModel oFolder=(SgFolderModel) SgSrvMainModel.MainModel.FolderModelManager.GetModelByID(folderID);
				if(oFolder==null) 
				{
					SgSrvApplication.Application.Log.Write(this, "Null folder model founded with ID:"+folderID, DxLogLevel.Warning); 
					break;
				}
				path=oFolder.Name+@"\"+path;
				if(oFolder.ParentFolderID==0) break;
				folderID=oFolder.ParentFolderID;
			}
			return path;
		}
	}
}
