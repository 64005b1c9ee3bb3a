/*
 * Handles the server side of task actions: creating, editing, deleting, running and archiving ETL,
 * Cube and RETL task models. New tasks take an ID from the task table and an execution order
 * within their job, and ETL tasks also write their XML into files in the configured save
 * directory, named by task ID. A run request goes through ExecuteTaskNow. If the number of
 * executing tasks is under the ParallelTasks setting and the history manager lets the task start,
 * ExecuteTask runs on a background delegate; otherwise the request waits in a static queue. When a
 * background run returns, FinishBackgroundTask closes its history entry, resets the task to READY,
 * drops it from the executing lists and calls StartStoredTasks to pull queued work. The queue and
 * executing lists are static, so every instance shares them, and all changes to them are guarded
 * by mSyncExecutingTaskList.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.Actions;
using Minevan.Core.App;
using Minevan.XTral;
using Minevan.XTral.DataBase;
using Minevan.XTral.DataBase.MySQL;
using Minevan.XTral.DataBase.PostgreSQL;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Actions;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// Each handler reads its input as an XmlDocument whose root element is a task or task-history
	/// model. Each edit to the task store is paired with an UpdateManager notice (TaskNew,
	/// TaskUpdate or TaskRemove).
	/// </summary>
	public class SgSrvTaskAction : SgTaskAction
	{
		#region private fields
		// One task queue for all the registered instances (one per action name).
		protected static Queue			mTaskExecutionQueue = new Queue();
		/// <summary>
		/// Holds the caller source of each queued run, under the int key that is also placed in
		/// mTaskExecutionQueue. mTaskDataTable and mTaskIDTable use that same key, and
		/// StartStoredTasks removes all three entries together under the lock.
		/// </summary>
		protected static Hashtable		mTaskSourceTable = new Hashtable();
		/// <summary>
		/// Holds the original request XmlDocument for each queued key. This is what ExecuteTask
		/// receives once the run is dequeued.
		/// </summary>
		protected static Hashtable		mTaskDataTable = new Hashtable();
		/// <summary>
		/// Holds the task ID for each queued key, so StartStoredTasks can load the stored model and
		/// history before starting the run.
		/// </summary>
		protected static Hashtable		mTaskIDTable = new Hashtable();
		/// <summary>
		/// Holds the AsyncResult of each running background ExecuteTask. mExecutingTaskIDList holds
		/// that run's task ID at the same index, so both lists must be added to and removed from in
		/// step. FinishBackgroundTask and CheckOperations find an ID by the index of its
		/// AsyncResult.
		/// </summary>
		protected static ArrayList		mExecutingTaskList = new ArrayList();
		protected static ArrayList		mExecutingTaskIDList = new ArrayList();
		/// <summary>
		/// The cap on concurrent background runs for this instance. It is compared against the
		/// static, shared count in mExecutingTaskList.
		/// </summary>
		protected int			mSimultaneousTaskNumber;
		/// <summary>
		/// Has the same signature as ExecuteTask, so BeginInvoke can run a task on a thread-pool
		/// thread and call FinishBackgroundTask when it returns.
		/// </summary>
		private delegate object BackgroundTaskExecute(object aSource, object aData);
		/// <summary>
		/// The lock for the queue, the three keyed tables and both executing lists. Every add or
		/// remove on them happens inside it.
		/// </summary>
		public static object mSyncExecutingTaskList = new object(); 
		#endregion

		#region constructor
		public SgSrvTaskAction(SgActionName aActionName) : base(aActionName)
		{
			// Parsing fails with an exception if ParallelTasks is missing or not an integer. With
			// a value of 0, the slot checks in ExecuteTaskNow and StartStoredTasks never pass, so
			// no run can start.
			mSimultaneousTaskNumber = Int32.Parse(SgSrvApplication.Application.ConfigurationReader["ParallelTasks"]);
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Reads the task type from the XML and hands the full XML text to the matching
		/// type-specific new action through the action controller. Any type other than ETL, Cube or
		/// RETL throws.
		/// </summary>
		protected override object ExecuteNew(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTask = new SgTaskModel(aXmlData.DocumentElement, null);
			switch(aTask.Type)
			{
				case SgTaskType.ETL:
					return SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.ETLTaskNew, aXmlData.OuterXml);
				case SgTaskType.Cube:
					return SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.CubeTaskNew, aXmlData.OuterXml);
				case SgTaskType.RETL:
					return SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.RETLTaskNew, aXmlData.OuterXml);
				default:
					throw new Exception("Task Type non existent");
			}
		}

		/// <summary>
		/// Returns null and changes nothing when no stored task has the ID in the XML. Otherwise it
		/// removes the stored model and returns the model parsed from the request, not the stored
		/// one.
		/// </summary>
		protected override object ExecuteDelete(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTask = new SgTaskModel(aXmlData.DocumentElement, null);
			if(SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelByID(aTask.ID) == null)
				return null;
			SgSrvApplication.Application.SrvMainModel.TaskModelManager.RemoveModel(aTask.ID);
			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskRemove, aTask);
			return aTask;
		}

		/// <summary>
		/// Rebuilds a typed model from the request XML and replaces the stored one. The state is
		/// always reset to READY, and the execution order is taken from the request. An unknown ID
		/// returns null without any change.
		/// </summary>
		protected override object ExecuteProperties(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTask = new SgTaskModel(aXmlData.DocumentElement, null);
			if(SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelByID(aTask.ID) == null)
				return null;
			switch(aTask.Type)
			{
				case SgTaskType.Cube:
				{
					SgTaskModel newModel = new SgTaskModel(aXmlData.DocumentElement, null);
					SgCubeTaskModel Model = new SgCubeTaskModel(newModel.ID);
					Model.Name = newModel.Name;
					Model.Description = newModel.Description;
					Model.CreationDate = newModel.CreationDate;
					Model.CreationTime = newModel.CreationTime;
					Model.LastChangeDate = newModel.LastChangeDate;
					Model.LastChangeTime = newModel.LastChangeTime;
					Model.CreationUserID = newModel.CreationUserID;
					Model.Type = newModel.Type;
					Model.JobID = newModel.JobID;
					Model.State = SgTaskState.READY;
					Model.ExecutionOrder = newModel.ExecutionOrder;
					// CubeID comes as a string in the generic parameter table. If it is missing or
					// not a number, parsing throws before the store is touched.
					Model.CubeID = Int32.Parse((string)newModel.Parameters["CubeID"]);
					
					Model.DependsOn = newModel.DependsOn;
					SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(Model);
					SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, Model);
					return Model;
				}
				case SgTaskType.ETL:
				{
					SgTaskModel newModel = new SgTaskModel(aXmlData.DocumentElement, null);
					SgETLTaskModel Model = new SgETLTaskModel(newModel.ID);
					Model.Name = newModel.Name;
					Model.Description = newModel.Description;
					Model.CreationDate = newModel.CreationDate;
					Model.CreationTime = newModel.CreationTime;
					Model.LastChangeDate = newModel.LastChangeDate;
					Model.LastChangeTime = newModel.LastChangeTime;
					Model.CreationUserID = newModel.CreationUserID;
					Model.Type = newModel.Type;
					Model.JobID = newModel.JobID;
					Model.State = SgTaskState.READY;
					// For ETL, the source/target XML is rebuilt from the current repository and
					// job settings, not taken from the request.
					Model.DependsOn = newModel.DependsOn;
					Model.ExecutionOrder = newModel.ExecutionOrder;
					Model.SourceRepositoryID = Int32.Parse((string)newModel.Parameters["SourceRepositoryID"]);
					
					// XTral uses only temporal files
					string xtralSourceTarget = ((SgSrvRepositoryModelManager)SgSrvApplication.Application.SrvMainModel.RepositoryModelManager).GetXtralSourceTarget(Model.SourceRepositoryID, newModel.JobID);
					string xtralTransformation = (string)newModel.Parameters["TransformationXML"];
					string xtralFilter = (string)newModel.Parameters["FilterXML"] ?? ""; // a task saved without a filter has no FilterXML

					// Let's create tasks with unique file names
					DateTime currentDateTime = DateTime.Now;
					// File names depend only on the task ID, so editing a task overwrites the same
					// files. For example, with ID 42 and XmlSavesDir "saves", the paths become
					// "saves\SourceTarget_42.xml", "saves\Transformation_42.xml" and
					// "saves\Filter_42.xml".
					long fileSuffix = Model.ID;
					
					string xtralSourceTargetFileName = SgSrvApplication.Application.ConfigurationReader["XmlSavesDir"] + "\\" + "SourceTarget_" + fileSuffix + ".xml";
					string xtralTransformationFileName = SgSrvApplication.Application.ConfigurationReader["XmlSavesDir"] + "\\"+ "Transformation_" + fileSuffix + ".xml";
					string xtralFilterFileName = SgSrvApplication.Application.ConfigurationReader["XmlSavesDir"] + "\\" + "Filter_" + fileSuffix + ".xml";
					
					XmlDocument sourceTargetDoc = new XmlDocument();
					sourceTargetDoc.LoadXml(xtralSourceTarget);
					// Any older file for this ID is removed before the freshly parsed document is
					// saved under that name.
					if (File.Exists(xtralSourceTargetFileName))
						File.Delete(xtralSourceTargetFileName);
					sourceTargetDoc.Save(xtralSourceTargetFileName);
					
					Model.SourceXML = xtralSourceTargetFileName;
					
					// A kept transformation or filter comes back as the task's own file name: its file is read again.
					XmlDocument transformationDoc = new XmlDocument();
					// If the TransformationXML parameter equals "saves\Transformation_42.xml",
					// that file's content is parsed; any other value is parsed as XML text. The
					// file must be read before the delete below, because the same path is then
					// removed and rewritten.
					transformationDoc.LoadXml(xtralTransformation == xtralTransformationFileName ? File.ReadAllText(xtralTransformationFileName) : xtralTransformation);
					if (File.Exists(xtralTransformationFileName))
						File.Delete(xtralTransformationFileName);
					transformationDoc.Save(xtralTransformationFileName);

					Model.TransformationXML = xtralTransformationFileName;

					// if we don't have a filter we don't save the xtral file of this filter
					if (xtralFilter != "") 
					{
						XmlDocument filterDoc = new XmlDocument();
						// Uses the same path-or-text rule as the transformation. The read again
						// has to come before the delete of the same file.
						filterDoc.LoadXml(xtralFilter == xtralFilterFileName ? File.ReadAllText(xtralFilterFileName) : xtralFilter);
						if (File.Exists(xtralFilterFileName))
							File.Delete(xtralFilterFileName);
						filterDoc.Save(xtralFilterFileName); 
						
						// When the filter is empty, FilterXML is not assigned here, and no Filter_
						// file is written or removed.
						Model.FilterXML = xtralFilterFileName;
					}

					SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(Model);
					SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, Model);
					return Model;
				}
				case SgTaskType.RETL:
				{
					SgTaskModel newModel = new SgTaskModel(aXmlData.DocumentElement, null);
					SgRETLTaskModel Model = new SgRETLTaskModel(newModel.ID);

					Model.Name = newModel.Name;
					Model.Description = newModel.Description;
					Model.CreationDate = newModel.CreationDate;
					Model.CreationTime = newModel.CreationTime;
					Model.LastChangeDate = newModel.LastChangeDate;
					Model.LastChangeTime = newModel.LastChangeTime;
					Model.CreationUserID = newModel.CreationUserID;
					Model.Type = newModel.Type;
					Model.JobID = newModel.JobID;
					Model.State = SgTaskState.READY;
					Model.DependsOn = newModel.DependsOn;
					Model.ExecutionOrder = newModel.ExecutionOrder;

					// The directory is stored as given. ExecuteTask later treats a blank value as
					// a request to load from the remote provider instead of from a directory.
					Model.Directory = (string) newModel.Parameters["Directory"];

					SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(Model);

					SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, Model);
					return Model;
				}
				default:
					// Any other task type is neither stored nor announced.
					return null;
			}
		}

		/// <summary>
		/// Runs on a background thread when started by ExecuteTaskNow or StartStoredTasks, and
		/// returns null on every path. On failure, each branch writes FAIL, the time and the
		/// exception text into the task's history before rethrowing. FinishBackgroundTask then sees
		/// FAIL and does not overwrite it with ENDED.
		/// </summary>
		protected override object ExecuteTask(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTask = new SgTaskModel(aXmlData.DocumentElement, null);
			// An unknown task ID does nothing here. The completion callback still closes the
			// history entry as ENDED.
			if(SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelByID(aTask.ID) == null)
				return null;

			switch(aTask.Type)
			{
				case SgTaskType.ETL:
				{

					SgSrvApplication.Application.Log.Write(this, "Beggining XTRAL Task", DxLogLevel.Debug);
					// The XTral log level is set through the type, not the instance, so this
					// applies to XTral work started afterwards on any thread.
					XtralLog.CurrentLogLevel = XtralLog.LogLevel.Debug;
					Minevan.XTral.XTral xtral = new Minevan.XTral.XTral();
					// The ETL model is parsed from the request XML, so the file paths used below
					// are those the request carries, not those in the store.
					SgETLTaskModel aETLTask = new SgETLTaskModel(aXmlData.DocumentElement, null);

					try
					{
						// XTral is fed in this order: source/target parameters, the task's
						// transformation file, the optional filter file, then the shared
						// transformations file named in the configuration. Only after all of them
						// does it execute.
						xtral.SetSourceTargetParameters(aETLTask.SourceXML);
						
						xtral.SetTransformationXMLFile(aETLTask.TransformationXML);
						if (aETLTask.FilterXML != null && aETLTask.FilterXML != "")
						{
							xtral.AddFilterFromFile(aETLTask.FilterXML);
						}

						xtral.AddTransformationsFromFile(SgSrvApplication.Application.ConfigurationReader[@"TransformationsFile"]);
						xtral.ExecuteTransformations();
					}
					catch(Exception e)
					{
						SgSrvApplication.Application.Log.Write(this, "Error on XTRAL task\n"+e, DxLogLevel.Error);
						SgSrvApplication.Application.Log.Write(this, "Finishing XTRAL Task", DxLogLevel.Debug);
		
						// The history entry looked up here is the one ExecuteTaskNow stored or
						// StartStoredTasks moved to STARTED for this run.
						SgTaskHistoryModel historyModel = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(aTask.ID);
						DateTime xCurrentDateTime = DateTime.Now;
						historyModel.LastChangeDate = SgDateTimeTools.ToIntDate(xCurrentDateTime);
						historyModel.LastChangeTime = SgDateTimeTools.ToIntTime(xCurrentDateTime);
						historyModel.TaskState = SgTaskState.FAIL;
						historyModel.Message = "An exception has ocurred\n"+e;
						SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(historyModel);
						throw e;
					}
					SgSrvApplication.Application.Log.Write(this, "Finishing XTRAL Task", DxLogLevel.Debug);
					
					break;
				}
				case SgTaskType.RETL:
				{
					
					SgSrvApplication.Application.Log.Write(this, "Beggining RETL Task", DxLogLevel.Debug);

					SgRETLTaskModel aRETLTask = new SgRETLTaskModel(aXmlData.DocumentElement, null);
					try
					{
						// check if the user has given a directory
						if (!aRETLTask.Directory.Trim().Equals(""))
						{
							// then we are trying to update the tables from that directory.
							UpdateTablesFromDirectory(aRETLTask.Directory, aTask);
							return null;
						}

						// The target data mart is reached through the task's job, and the remote
						// provider is then asked for loadable data for that data mart.
						SgJobModel aJobModel = (SgJobModel) SgSrvMainModel.MainModel.JobModelManager.GetModelByID(aTask.JobID);

						SgDataMartModel aDataMartModel = (SgDataMartModel) SgSrvMainModel.MainModel.DataMartModelManager.GetModelByID(aJobModel.DataMartID);

						XmlDocument theDocument =  SgSrvApplication.Application.InfoProviderServerManager.ExecuteAction(SgActionName.DataMartCreateLoadableDataFromTime, aDataMartModel); 
						SgBlockInfoModel theBlockInfoModel = new SgBlockInfoModel(theDocument.DocumentElement, null);
						// The reply only describes the data: it gives how many blocks must be
						// fetched one by one.
						int blockCount = theBlockInfoModel.BlockCount;


						// Each block is the base64 of a piece of the file (SgSessionModel.GetBlock).
						MemoryStream builder = new MemoryStream();
						// Blocks are fetched in index order, CurrentIndex is advanced by hand
						// after each one, and each block is decoded from base64 and appended. For
						// example, 3 blocks give indices 0, 1 and 2, joined in that order. The 5
						// ms pause per block means 100 blocks add at least half a second.
						for(int i=0; i < blockCount; i++)
						{
							string currentBlock = SgSrvApplication.Application.InfoProviderServerManager.GetNextBlock(theBlockInfoModel);
							theBlockInfoModel.CurrentIndex = theBlockInfoModel.CurrentIndex + 1;
							byte[] currentBytes = Convert.FromBase64String(currentBlock);
							builder.Write(currentBytes, 0, currentBytes.Length);
							Thread.Sleep(5);
						}

						// The provider is told about the update only after every block has been
						// read.
						SgSrvApplication.Application.InfoProviderServerManager.ExecuteAction(SgActionName.DataMartMetaInformationUpdated, theBlockInfoModel);

						XmlDocument updateInfo = new XmlDocument();
						// The bytes are decoded as UTF-8 only after all blocks are joined, since a
						// block boundary may fall inside a multi-byte character.
						updateInfo.LoadXml(Encoding.UTF8.GetString(builder.ToArray()));
						SgSrvApplication.Application.Log.Write(this, "This is the XML:" + updateInfo.OuterXml, DxLogLevel.Warn);

						SgDataMartUpdateModel dataMartUpdateModel = new SgDataMartUpdateModel(updateInfo.DocumentElement, null);
						// The assembled XML carries the CREATE statements, the data statements and
						// the new last-update stamp applied to the target repository.
						UpdateTablesFromDataMartUpdateModel(aDataMartModel, dataMartUpdateModel);
					}
					catch(Exception e)
					{
						SgSrvApplication.Application.Log.Write(this, "Error on RemoteLoading task\n"+e, DxLogLevel.Error);
						SgSrvApplication.Application.Log.Write(this, "Finishing RemoteLoading Task", DxLogLevel.Debug);
		
						SgTaskHistoryModel historyModel = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(aTask.ID);
						DateTime xCurrentDateTime = DateTime.Now;
						historyModel.LastChangeDate = SgDateTimeTools.ToIntDate(xCurrentDateTime);
						historyModel.LastChangeTime = SgDateTimeTools.ToIntTime(xCurrentDateTime);
						historyModel.TaskState = SgTaskState.FAIL;
						historyModel.Message = "An exception has ocurred\n"+e;
						SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(historyModel);
						throw e;
					}
					break;
				}
				case SgTaskType.Cube:
				{
					SgSrvApplication.Application.Log.Write(this, "Beggining Cube Task", DxLogLevel.Debug);
					try
					{
						SgCubeTaskModel aCubeTask = new SgCubeTaskModel(aXmlData.DocumentElement, null);
						// The cube is looked up by the CubeID in the request XML. Its serialized
						// form is the input for the cube creation action.
						SgCubeModel aCube = (SgCubeModel) SgSrvMainModel.MainModel.CubeModelManager.GetModelByID(aCubeTask.CubeID);
					
						SgSrvApplication.Application.Log.Write(this, "Before invoking the execution CubeCreatePhysical", DxLogLevel.Debug);

						// The CubeCreate action is fetched and run synchronously on this
						// background thread, and its result is checked directly.
						IDxAction action = ((SgSrvActionController)SgSrvApplication.Application.ActionController).GetActionByName(SgActionName.CubeCreate);
						object result = action.Execute(aSource, aCube.Serialize());

						// A null result counts as failure. Throwing it sends control to the catch
						// below, which records FAIL in the history.
						if(result == null)
						{
							throw new Exception("Cube not created");
						}

						SgSrvApplication.Application.Log.Write(this, "After invoking the execution CubeCreatePhysical", DxLogLevel.Debug);
					}
					catch(Exception e)
					{
						SgSrvApplication.Application.Log.Write(this, "Error on Cube task\n"+e, DxLogLevel.Error);
						SgSrvApplication.Application.Log.Write(this, "Finishing Cube Task", DxLogLevel.Debug);
		
						SgTaskHistoryModel historyModel = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(aTask.ID);
						DateTime xCurrentDateTime = DateTime.Now;
						historyModel.LastChangeDate = SgDateTimeTools.ToIntDate(xCurrentDateTime);
						historyModel.LastChangeTime = SgDateTimeTools.ToIntTime(xCurrentDateTime);
						historyModel.TaskState = SgTaskState.FAIL;
						historyModel.Message = "An exception has ocurred\n"+e;
						SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(historyModel);
						throw e;
					}
					break;
				}
			}
			// Reached after a successful run of any type, and also for task types with no case
			// above.
			return null;
		}

		/// <summary>
		/// Applies a data mart update to the data mart's target repository. All CREATE statements
		/// run first, then the data statements. Each statement runs in its own try, so a failure is
		/// logged and the rest still run. The data mart's last-update stamp is then copied and
		/// saved, even if some statements failed.
		/// </summary>
		public void UpdateTablesFromDataMartUpdateModel(SgDataMartModel dataMartModel, SgDataMartUpdateModel dataMartUpdateModel)
		{
			// Let's take the repository information
			SgRepositoryModel repositoryModel = (SgRepositoryModel) SgSrvMainModel.MainModel.RepositoryModelManager.GetModelByID(dataMartModel.TargetRepositoryID);
			AXTConnectionManager connectionManager = GetConnectionManager(repositoryModel);

			// It is possible that parallel creation of tables be more efficient that issuing one statement per table?
			foreach (string tableName in dataMartUpdateModel.CreateTableStatements.Keys)
			{
				SgSrvApplication.Application.Log.Write(this, "Received CREATE statement:" + dataMartUpdateModel.CreateTableStatements[tableName], DxLogLevel.Debug);
				try
				{
					connectionManager.ExecuteStatement(dataMartUpdateModel.CreateTableStatements[tableName].ToString());
				}
				catch(Exception e)
				{
					SgSrvApplication.Application.Log.Write(this, "Could not create the table:" + tableName + ". It is possible that the table already exists.", DxLogLevel.Debug);
					SgSrvApplication.Application.Log.Write(this, "" + e, DxLogLevel.Error);
				}
			}
			// Data statements run in list order, only after every CREATE attempt, so the tables
			// they target were created first when that was possible.
			for (int i = 0; i < dataMartUpdateModel.Statements.Count; i++)
			{
				SgSrvApplication.Application.Log.Write(this, "Received statement:" + dataMartUpdateModel.Statements[i].ToString(), DxLogLevel.Debug);
				try
				{
					connectionManager.ExecuteStatement(dataMartUpdateModel.Statements[i].ToString());
				}
				catch(Exception e)
				{
					SgSrvApplication.Application.Log.Write(this, "Could not execute statement:" + dataMartUpdateModel.Statements[i].ToString() + ". It is possible that the row already exists.", DxLogLevel.Debug);
					SgSrvApplication.Application.Log.Write(this, "" + e, DxLogLevel.Error);
				}
			}

			// update the dataMartModel
			dataMartModel.LastDataMartUpdateDate = dataMartUpdateModel.LastDataMartUpdateDate;
			dataMartModel.LastDataMartUpdateTime = dataMartUpdateModel.LastDataMartUpdateTime;
			SgSrvMainModel.MainModel.DataMartModelManager.UpdateModel(dataMartModel);

		}

		/// <summary>
		/// Loads every *.xml file in the top level of the directory into the job's data mart. Each
		/// file is parsed, applied, copied to a backup name and then deleted, so it is not loaded
		/// again on the next run. One timestamp is taken before the loop, so with date value D and
		/// time value T, the file "load.xml" becomes "load.xml.D_T.bk".
		/// </summary>
		public void UpdateTablesFromDirectory(string aDirectory, SgTaskModel aTaskModel)
		{
			
			SgJobModel aJobModel = (SgJobModel) SgSrvMainModel.MainModel.JobModelManager.GetModelByID(aTaskModel.JobID);

			SgDataMartModel aDataMartModel = (SgDataMartModel) SgSrvMainModel.MainModel.DataMartModelManager.GetModelByID(aJobModel.DataMartID);
			// If the directory does not exist, this throws before any file is read. The exception
			// reaches ExecuteTask's catch, which records FAIL.
			string[] xmlFiles = Directory.GetFiles(aDirectory,"*.xml");
			
			XmlDocument aTransformationDocument;

			SgDataMartUpdateModel aDataMartUpdateModel;
			DateTime currentDateTime = DateTime.Now;
			int currentDate = SgDateTimeTools.ToIntDate(currentDateTime);
			int currentTime = SgDateTimeTools.ToIntTime(currentDateTime);
			for (int i = 0; i < xmlFiles.Length; i++)
			{
				try
				{
					string filename = xmlFiles[i];
					string backupFilename = xmlFiles[i] + "." + currentDate + "_" + currentTime + ".bk";
					SgSrvApplication.Application.Log.Write(this, "Loading the following file:" + filename, DxLogLevel.Debug);
					aTransformationDocument = new XmlDocument();
					aTransformationDocument.Load(filename);
					aDataMartUpdateModel = new SgDataMartUpdateModel(aTransformationDocument.DocumentElement, null);
					UpdateTablesFromDataMartUpdateModel(aDataMartModel, aDataMartUpdateModel);
					// The copy does not overwrite, so an existing backup name makes it throw. The
					// file is then kept, although its statements have already been applied.
					File.Copy(filename, backupFilename, false);
					File.Delete(filename);
				}
				catch(Exception e)
				{
					// A failure on one file is only logged. The remaining files are still
					// processed, and a file that failed to parse stays in place.
					SgSrvApplication.Application.Log.Write(this, "" + e, DxLogLevel.Error);
				}
			}
		}
		/// <summary>
		/// Builds a connection manager for MySQL or PostgreSQL from the repository's server,
		/// database name and credentials. For any other DBMS it logs a warning and returns null.
		/// </summary>
		protected AXTConnectionManager GetConnectionManager(SgRepositoryModel	aRepositoryModel)
		{
			AXTConnectionManager connectionManager = null;
				if (aRepositoryModel.Type == SgDataSourceDbDbms.MySQL)
				{
				    connectionManager = new XTMySQLConnectionManager(aRepositoryModel.Server, aRepositoryModel.DbName, aRepositoryModel.UserName, aRepositoryModel.UserPassword);
				}
				else if (aRepositoryModel.Type == SgDataSourceDbDbms.PostgreSQL)
				{
				    connectionManager =  new XTPostgreSQLConnectionManager(aRepositoryModel.Server, aRepositoryModel.DbName, aRepositoryModel.UserName, aRepositoryModel.UserPassword);
				}

				if (connectionManager != null)
					return connectionManager;

			SgSrvApplication.Application.Log.Write(this, "Fatal error: Data Base not supported. Please contact Minevan.", DxLogLevel.Warn);
			return null;
		}
		/// <summary>
		/// Creates and stores a new ETL task. The ID is taken from the task table first, because
		/// the XML file names are built from it. The execution order is assigned for the job, and
		/// the source/target, transformation and optional filter XML are written to files, whose
		/// paths are stored in the model.
		/// </summary>
		protected override object ExecuteETLNew(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTaskModel = new SgTaskModel(aXmlData.DocumentElement, null);
			
			// Now the task specific parameters are here
			SgETLTaskModel aETLTaskModel = new SgETLTaskModel(0);
			int newTaskID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("task");
			aETLTaskModel.ID = newTaskID;
	        // Common task data

			aETLTaskModel.Name = aTaskModel.Name;
			aETLTaskModel.Description = aTaskModel.Description;
			aETLTaskModel.CreationDate = aTaskModel.CreationDate;
			aETLTaskModel.CreationTime = aTaskModel.CreationTime;
			aETLTaskModel.LastChangeDate = aTaskModel.LastChangeDate;
			aETLTaskModel.LastChangeTime = aTaskModel.LastChangeTime;
			aETLTaskModel.CreationUserID = aTaskModel.CreationUserID;
			aETLTaskModel.Type = aTaskModel.Type;
			aETLTaskModel.JobID = aTaskModel.JobID;
			aETLTaskModel.DependsOn = aTaskModel.DependsOn;
			aETLTaskModel.State = SgTaskState.READY;
			// The execution order is always newly assigned for the job here. ExecuteProperties
			// keeps the order the request carries.
			aETLTaskModel.ExecutionOrder = SgSrvApplication.Application.SrvMainModel.TaskModelManager.NewExecutionID(aTaskModel.JobID);
					// ETL specific data
			aETLTaskModel.SourceRepositoryID = Int32.Parse((string)aTaskModel.Parameters["SourceRepositoryID"]);
			
			// XTral uses only temporal files
			string xtralSourceTarget = ((SgSrvRepositoryModelManager)SgSrvApplication.Application.SrvMainModel.RepositoryModelManager).GetXtralSourceTarget(aETLTaskModel.SourceRepositoryID, aTaskModel.JobID);
			string xtralTransformation = (string)aTaskModel.Parameters["TransformationXML"];
			// A missing FilterXML parameter is treated as no filter, so no Filter_ file is
			// written.
			string xtralFilter = (string)aTaskModel.Parameters["FilterXML"] ?? "";

			// Let's create tasks with unique file names
			DateTime currentDateTime = DateTime.Now;
			long fileSuffix = aETLTaskModel.ID;
					
			string xtralSourceTargetFileName = SgSrvApplication.Application.ConfigurationReader["XmlSavesDir"] + "\\" + "SourceTarget_" + fileSuffix + ".xml";
			string xtralTransformationFileName = SgSrvApplication.Application.ConfigurationReader["XmlSavesDir"] + "\\"+ "Transformation_" + fileSuffix + ".xml";
			string xtralFilterFileName = SgSrvApplication.Application.ConfigurationReader["XmlSavesDir"] + "\\" + "Filter_" + fileSuffix + ".xml";
					
			XmlDocument sourceTargetDoc = new XmlDocument();
			sourceTargetDoc.LoadXml(xtralSourceTarget);
			if (File.Exists(xtralSourceTargetFileName))
				File.Delete(xtralSourceTargetFileName);
			sourceTargetDoc.Save(xtralSourceTargetFileName);
					
			aETLTaskModel.SourceXML = xtralSourceTargetFileName;
					
			XmlDocument transformationDoc = new XmlDocument();
			// Unlike ExecuteProperties, the transformation parameter is always parsed as XML text,
			// never as a file path.
			transformationDoc.LoadXml(xtralTransformation);
			if (File.Exists(xtralTransformationFileName))
				File.Delete(xtralTransformationFileName);
			transformationDoc.Save(xtralTransformationFileName);

			aETLTaskModel.TransformationXML = xtralTransformationFileName;

			// if we don't have a filter we don't save the xtral file of this filter
			if (xtralFilter != "") 
			{
				XmlDocument filterDoc = new XmlDocument();
				filterDoc.LoadXml(xtralFilter);
				if (File.Exists(xtralFilterFileName))
					File.Delete(xtralFilterFileName);
				filterDoc.Save(xtralFilterFileName); 
						
				aETLTaskModel.FilterXML = xtralFilterFileName;
			}

			// The model is stored before the TaskNew notice is queued.
			SgSrvApplication.Application.SrvMainModel.TaskModelManager.AddModel(aETLTaskModel);

			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskNew, aETLTaskModel);
			return aETLTaskModel;
		}

		/// <summary>
		/// Creates and stores a new Cube task with a new ID from the task table and a new execution
		/// order for its job. Its only specific parameter is CubeID, which must parse as an
		/// integer.
		/// </summary>
		protected override object ExecuteCubeNew(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTaskModel = new SgTaskModel(aXmlData.DocumentElement, null);

			SgCubeTaskModel aCubeTask = new SgCubeTaskModel(0);
			int newTaskID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("task");
			aCubeTask.ID = newTaskID;

			aCubeTask.Name = aTaskModel.Name;
			aCubeTask.Description = aTaskModel.Description;
			aCubeTask.CreationDate = aTaskModel.CreationDate;
			aCubeTask.CreationTime = aTaskModel.CreationTime;
			aCubeTask.LastChangeDate = aTaskModel.LastChangeDate;
			aCubeTask.LastChangeTime = aTaskModel.LastChangeTime;
			aCubeTask.CreationUserID = aTaskModel.CreationUserID;
			aCubeTask.Type = aTaskModel.Type;
			aCubeTask.JobID = aTaskModel.JobID;
			aCubeTask.State = SgTaskState.READY;
			aCubeTask.DependsOn = aTaskModel.DependsOn;
			aCubeTask.ExecutionOrder = SgSrvApplication.Application.SrvMainModel.TaskModelManager.NewExecutionID(aTaskModel.JobID);
			
			// Now the task specific parameters are here
			aCubeTask.CubeID = Int32.Parse((string)aTaskModel.Parameters["CubeID"]);

			SgSrvApplication.Application.SrvMainModel.TaskModelManager.AddModel(aCubeTask);

			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskNew, aCubeTask);
			return aCubeTask;
		}

		/// <summary>
		/// Creates and stores a new RETL task. Its only specific parameter is the directory; when
		/// it is blank, ExecuteTask loads from the remote provider instead.
		/// </summary>
		protected override object ExecuteRETLNew(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTaskModel = new SgTaskModel(aXmlData.DocumentElement, null);

			SgRETLTaskModel aRETLTaskModel = new SgRETLTaskModel(0);
			
			#region also update the id of the task model from task table
			int newTaskID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("task");
			aRETLTaskModel.ID = newTaskID;
			#endregion
			
			aRETLTaskModel.Name = aTaskModel.Name;
			aRETLTaskModel.Description = aTaskModel.Description;
			aRETLTaskModel.CreationDate = aTaskModel.CreationDate;
			aRETLTaskModel.CreationTime = aTaskModel.CreationTime;
			aRETLTaskModel.LastChangeDate = aTaskModel.LastChangeDate;
			aRETLTaskModel.LastChangeTime = aTaskModel.LastChangeTime;
			aRETLTaskModel.CreationUserID = aTaskModel.CreationUserID;
			aRETLTaskModel.Type = aTaskModel.Type;
			aRETLTaskModel.JobID = aTaskModel.JobID;
			aRETLTaskModel.State = SgTaskState.READY;
			aRETLTaskModel.DependsOn = aTaskModel.DependsOn;
			aRETLTaskModel.ExecutionOrder = SgSrvApplication.Application.SrvMainModel.TaskModelManager.NewExecutionID(aTaskModel.JobID);

			aRETLTaskModel.Directory = (string) aTaskModel.Parameters["Directory"];

			SgSrvApplication.Application.SrvMainModel.TaskModelManager.AddModel(aRETLTaskModel);

			SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskNew, aRETLTaskModel);
			return aRETLTaskModel;
		}

		/// <summary>
		/// Handles a run request. It first builds a new history entry, with an ID from the
		/// taskhistory table and the current time, in state RUNNING. The request then goes one of
		/// three ways: it starts in the background, fails at once because a dependency failed, or
		/// is queued, with any READY dependencies started after it.
		/// </summary>
		protected override object ExecuteTaskNow(object aSource, object aData)
		{
			XmlDocument aXmlData = (XmlDocument)aData;
			SgTaskModel aTaskModel = new SgTaskModel(aXmlData.DocumentElement, null);

			SgSrvApplication.Application.Log.Write(this, "Entering to ExecuteTaskNow", DxLogLevel.Debug);

			// Let's update the task history
			SgTaskHistoryModel aTaskHistoryModel = new SgTaskHistoryModel(0);
			int newHistoryID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("taskhistory");
			aTaskHistoryModel.ID = newHistoryID;
			DateTime currentDateTime = DateTime.Now;
			aTaskHistoryModel.Name = aTaskModel.Name;
			aTaskHistoryModel.CreationDate = SgDateTimeTools.ToIntDate(currentDateTime);
			aTaskHistoryModel.CreationTime = SgDateTimeTools.ToIntTime(currentDateTime);
			aTaskHistoryModel.LastChangeDate = aTaskHistoryModel.CreationDate;
			aTaskHistoryModel.LastChangeTime = aTaskHistoryModel.CreationTime;
			// The history entry records user 0 as its creator, whoever asked for the run.
			aTaskHistoryModel.CreationUserID = 0; 
			aTaskHistoryModel.TaskState = SgTaskState.RUNNING;
			aTaskHistoryModel.TaskID = aTaskModel.ID;
			aTaskHistoryModel.Message = "";


			// if the amount of executing tasks is available and the task could start
			if (mExecutingTaskList.Count < mSimultaneousTaskNumber && SgSrvMainModel.MainModel.TaskHistoryModelManager.TaskCanStart(aTaskModel.ID) == true)
			{
				#region verified the tasks can start so we indicate that the task will begin
				SgTaskModel auxTask =aTaskModel;
				// Indicate the task has started
				auxTask.State = SgTaskState.STARTED;
				SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(auxTask);
				SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, auxTask);

				SgSrvApplication.Application.Log.Write(this, "It has a free slot to execute task", DxLogLevel.Debug);
				#region add a new history to the taks table
				aTaskHistoryModel.TaskState = SgTaskState.STARTED;
				// ChangeStatusForTaskID runs before AddModel, so the new entry is not yet among
				// the stored entries it acts on.
				SgSrvMainModel.MainModel.TaskHistoryModelManager.ChangeStatusForTaskID(aTaskHistoryModel.TaskID);
				SgSrvMainModel.MainModel.TaskHistoryModelManager.AddModel(aTaskHistoryModel);
				#endregion

				// Execute the ETL process in the background
				AsyncCallback callback = new AsyncCallback(FinishBackgroundTask);
				BackgroundTaskExecute taskExecutor = new BackgroundTaskExecute(ExecuteTask);
				// Now the task is added to the hashtable of executing tasks
				lock(mSyncExecutingTaskList) 
				{
					AsyncResult result = (AsyncResult) taskExecutor.BeginInvoke(aSource, aData, callback, null);
					mExecutingTaskList.Add(result);
					mExecutingTaskIDList.Add(auxTask.ID);
					SgSrvApplication.Application.Log.Write(this, "New Task AsyncResult added to the list of executing tasks", DxLogLevel.Debug);

				}
				#endregion
			}
			else
			{
				SgTaskModel task = aTaskModel;
				bool dependencyFailed = false;
				#region verify for dependant tasks 
				// Dependencies are checked only when the task cannot start now. Any dependency
				// whose history is FAIL makes this run fail at once.
				if (task.DependsOn.Count > 0)
				{
					
					foreach (int idTask in task.DependsOn.Values)
					{
						SgTaskHistoryModel taskhistory = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(idTask);
						if (taskhistory != null)
						{
							if (taskhistory.TaskState == SgTaskState.FAIL)
							{
								dependencyFailed = true;
								break;
							}
						}
					}
				}
				#endregion
				// The task keeps READY, and a FAIL history entry is stored. This run ends here and
				// is not queued.
				if (dependencyFailed)
				{
					#region if there are dependant tasks indicate the task ready and fail it
					task.State = SgTaskState.READY;

					aTaskHistoryModel.TaskState = SgTaskState.FAIL;
					SgSrvMainModel.MainModel.TaskHistoryModelManager.ChangeStatusForTaskID(aTaskHistoryModel.TaskID);
					SgSrvMainModel.MainModel.TaskHistoryModelManager.AddModel(aTaskHistoryModel);
					#endregion
				}
				else
				{
					#region add the task to the waiting queue in order to wait for slot availablity
					// RUNNING on the task marks it as waiting for a slot. The history entry keeps
					// the RUNNING state it was built with.
					task.State = SgTaskState.RUNNING;

					//Indicate some situations of an waiting task
					SgSrvMainModel.MainModel.TaskHistoryModelManager.ChangeStatusForTaskID(aTaskHistoryModel.TaskID);
					SgSrvMainModel.MainModel.TaskHistoryModelManager.AddModel(aTaskHistoryModel);

					SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(task);
					SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, task);
					SgSrvApplication.Application.Log.Write(this, "It doesn't have a free slot to execute task", DxLogLevel.Debug);
					// The task has to wait until other processes have ended
					lock (mSyncExecutingTaskList) 
					{
						// The key is the current tick count cast to int. If it is already taken,
						// it is incremented until free, so a taken key of 1000 leads to 1001. The
						// queue keeps keys in arrival order, so waiting runs are started first in,
						// first out.
						int key = (int)DateTime.Now.Ticks;
						while (mTaskSourceTable.ContainsKey(key))
							key++;
						mTaskExecutionQueue.Enqueue(key);
						mTaskSourceTable.Add(key, aSource);
						mTaskDataTable.Add(key, aData);
						mTaskIDTable.Add(key, task.ID);
						SgSrvApplication.Application.Log.Write(this, "Task added to the waiting proccesses", DxLogLevel.Debug);
					}
					#endregion
					#region execute the dependant tasks
					// After this task is queued, each dependency still READY is run through
					// ExecuteTaskNow. For example, if B depends on A, B is queued, and A either
					// takes a free slot or is queued behind B. When a slot frees, StartStoredTasks
					// dequeues B and checks TaskCanStart again.
					if (task.DependsOn.Count > 0)
					{
						foreach (int idTask in task.DependsOn.Values)
						{
							// here verifies that if a dependant tasks isnt executing, start the execution
							SgTaskModel auxtask = (SgTaskModel) SgSrvMainModel.MainModel.TaskModelManager.GetModelByID(idTask);
							if (auxtask.State == SgTaskState.READY)
							{
								this.ExecuteTaskNow(aSource, auxtask.Serialize());
							}
						}
					}
					#endregion
				}
			}
			SgSrvApplication.Application.Log.Write(this, "Exiting ExecuteTaskNow", DxLogLevel.Debug);
			return null;
		}

		
		#region auxiliary methods

		#region check the executing operations
		// This method verifies if any of the executing pocedures have ended
		// its execution. if so it is going to remove from the executing tasks list
		private void CheckOperations()
		{
			SgSrvApplication.Application.Log.Write(this, "Entering CheckOperations", DxLogLevel.Debug);
			// parallelProcs is zero?
			bool noTaskRunning = false;
			lock(mSyncExecutingTaskList)
			{
				if (mExecutingTaskList.Count == 0)
				{
					noTaskRunning = true;
				}
			}
			if (noTaskRunning == true)
			{
				SgSrvApplication.Application.Log.Write(this, "There weren't found any Pending task", DxLogLevel.Debug);
				
				return;
			}

			lock(mSyncExecutingTaskList) 
			{	
				// The following statements iterate in the list of Futures looking for finished futures
				for (int executingTask = 0; executingTask < mExecutingTaskList.Count; executingTask ++)
				{
					SgSrvApplication.Application.Log.Write(this, "Looking for Finished tasks because Exceptions tasklist id: {0}",
						DxLogLevel.Debug, executingTask);

					// Look for a finished task
					AsyncResult executingResult = (AsyncResult) mExecutingTaskList[executingTask];

					// If the future has computed the result (finished?)
					if (executingResult.IsCompleted)
					{
						SgSrvApplication.Application.Log.Write(this, "Finished task found with id: {0}",
							DxLogLevel.Debug, executingTask);
						
						// The ID is read at the same index before either list is changed.
						int idTask = (int) mExecutingTaskIDList[executingTask];
						SgTaskModel auxTask = (SgTaskModel) SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelByID(idTask);
						// new State
						auxTask.State = SgTaskState.READY;

						SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(auxTask);
						SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, auxTask);
						
						// Remove it from the execution task list
						mExecutingTaskIDList.RemoveAt(executingTask);
						mExecutingTaskList.Remove(executingResult);
						
						SgSrvApplication.Application.Log.Write(this, "Finished task with id: {0} removed from Executing List",
							DxLogLevel.Debug, executingTask);

						executingTask --; // Iterate list twice (because current item is deleted)
					}
				}
			}
			SgSrvApplication.Application.Log.Write(this, "Exiting CheckOperations", DxLogLevel.Debug);
		}
		#endregion check the executing operations

		#region background execution
		// This method is called when an asynchronous is killed.
		private void FinishBackgroundTask(IAsyncResult result)
		{
			SgSrvApplication.Application.Log.Write(this, "Entering FinishBackgroundTask", DxLogLevel.Debug);
			AsyncResult executedTask = (AsyncResult) result;
			lock(mSyncExecutingTaskList)
			{
				SgSrvApplication.Application.Log.Write(this, "Removing Finished Task", DxLogLevel.Debug);
				// The ID is found at the index of this run's AsyncResult. This relies on the two
				// lists being aligned, and on the entry being added under the lock before this
				// callback could take it.
				int taskid = (int) mExecutingTaskIDList[mExecutingTaskList.IndexOf(executedTask)];
				SgTaskModel auxTask = (SgTaskModel) SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelByID(taskid);

				SgTaskHistoryModel taskHistory = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(taskid);
				// modifica el estado de la tarea, en el caso que el estado de la tarea no
				// sea uno que haya sido modificado anteriormente al estado FAIL
				if (taskHistory != null && !taskHistory.TaskState.Equals(SgTaskState.FAIL))
				{
					DateTime xCurrentDateTime = DateTime.Now;
					taskHistory.LastChangeDate = SgDateTimeTools.ToIntDate(xCurrentDateTime);
					taskHistory.LastChangeTime = SgDateTimeTools.ToIntTime(xCurrentDateTime);
					taskHistory.TaskState = SgTaskState.ENDED;
					SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(taskHistory);
				}
				// new State
				auxTask.State = SgTaskState.READY;

				SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(auxTask);
				SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, auxTask);
				// The ID is removed first, by the AsyncResult's index. Removing the AsyncResult
				// first would make IndexOf return -1 here.
				mExecutingTaskIDList.RemoveAt(mExecutingTaskList.IndexOf(executedTask));
				mExecutingTaskList.Remove(executedTask);
			}
			// Called after the lock is released, because StartStoredTasks takes the lock itself.
			// Each finished run gives the queue a chance to start work.
			StartStoredTasks();
			SgSrvApplication.Application.Log.Write(this, "Exiting FinishBackgroundTask", DxLogLevel.Debug);

		}
		
		#endregion
		#region put stored tasks in execution when possible
		// This method could start a process of the list, the necessary amount
		// of processes or none, depending of the user defined number of
		// parallel processes.
		private void StartStoredTasks()
		{
			SgSrvApplication.Application.Log.Write(this, "Entering StartStoredTasks", DxLogLevel.Debug);
			if (mTaskExecutionQueue.Count == 0)
			{
				// if there are no pending tasks.
				SgSrvApplication.Application.Log.Write(this, "There weren't any pending tasks", DxLogLevel.Error);
				SgSrvApplication.Application.Log.Write(this, "Exiting StartStoredTasks", DxLogLevel.Error);
				return;
			}
			// The slot count is read once before the loop. Since at most one run is started per
			// call, one free slot is enough.
			if (mExecutingTaskList.Count < mSimultaneousTaskNumber)
			{
				// if there are pending tasks.
				SgSrvApplication.Application.Log.Write(this, "There are pending tasks", DxLogLevel.Error);
				SgSrvApplication.Application.Log.Write(this, "There is a free slot for a new task", DxLogLevel.Error);
				bool Found = false;
				while (!Found)
				{
					// if there are free slots.
					SgSrvApplication.Application.Log.Write(this, "While", DxLogLevel.Debug);
					
					object source = null;
					object data = null;
					int taskID = 0;
					lock(mSyncExecutingTaskList)
					{
						SgSrvApplication.Application.Log.Write(this, "lock", DxLogLevel.Debug);
						// Leaves the while loop when every remaining key has been used up by runs
						// that could not start.
						if (mTaskExecutionQueue.Count == 0)
							break;
						// All three table entries for the key are removed together, under the same
						// lock as the dequeue.
						int key = (int) mTaskExecutionQueue.Dequeue();
						source = mTaskSourceTable[key];
						data = mTaskDataTable[key];
						taskID = (int) mTaskIDTable[key];
						mTaskIDTable.Remove(key);
						mTaskSourceTable.Remove(key);
						mTaskDataTable.Remove(key);
					}
					
					// The model is loaded fresh from the store by ID. ExecuteTask, however,
					// receives the request XML that was saved when the run was queued.
					SgTaskModel auxModel = (SgTaskModel) SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModelByID(taskID);
					
					if(SgSrvMainModel.MainModel.TaskHistoryModelManager.TaskCanStart(auxModel.ID) == true)
					{
						#region if the task Can Start indicate STARTED and execute
						SgSrvApplication.Application.Log.Write(this, "Verify OK", DxLogLevel.Debug);
						// new State
						auxModel.State = SgTaskState.STARTED;

						SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(auxModel);
						SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, auxModel);
						
						//Changing the History
						SgTaskHistoryModel historyModel = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(taskID);
						if (historyModel != null)
						{
							DateTime xCurrentDateTime = DateTime.Now;
							historyModel.LastChangeDate = SgDateTimeTools.ToIntDate(xCurrentDateTime);
							historyModel.LastChangeTime = SgDateTimeTools.ToIntTime(xCurrentDateTime);
							historyModel.TaskState = SgTaskState.STARTED;
							SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(historyModel);
						}
						// Execute the ETL process in the background
						AsyncCallback callback = new AsyncCallback(FinishBackgroundTask);
						BackgroundTaskExecute taskExecutor = new BackgroundTaskExecute(ExecuteTask);
						// Now the task is added to the hashtable of executing tasks
						lock(mSyncExecutingTaskList) 
						{
							AsyncResult result = (AsyncResult) taskExecutor.BeginInvoke(source, data, callback, null);
							mExecutingTaskList.Add(result);
							mExecutingTaskIDList.Add(taskID);
							SgSrvApplication.Application.Log.Write(this, "New Task AsyncResult added to the list of executing tasks", DxLogLevel.Debug);
								
						}
						Found = true;
						#endregion
					}
					else
					{
						#region if the task can't start indicete FAIL and READY
						SgSrvApplication.Application.Log.Write(this, "Verify !OK", DxLogLevel.Debug);

						// Let's update the task history
						SgTaskHistoryModel historyModel = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(taskID);
						// An entry already at FAIL keeps its own message. Otherwise it is failed
						// with a message about the unmet dependency.
						if (historyModel != null && !historyModel.TaskState.Equals(SgTaskState.FAIL))
						{
							DateTime xCurrentDateTime = DateTime.Now;
							historyModel.LastChangeDate = SgDateTimeTools.ToIntDate(xCurrentDateTime);
							historyModel.LastChangeTime = SgDateTimeTools.ToIntTime(xCurrentDateTime);
							historyModel.TaskState = SgTaskState.FAIL;
							historyModel.Message = "The task required for this one hasn't ended or ended incorrectly";
							SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(historyModel);
						}

						// new State
						auxModel.State = SgTaskState.READY;

						SgSrvApplication.Application.SrvMainModel.TaskModelManager.UpdateModel(auxModel);
						SgSrvApplication.Application.UpdateManager.Add(SgActionName.TaskUpdate, auxModel);
						#endregion
					}
				}
			}
			else
			{
				// if there are pending tasks.
				SgSrvApplication.Application.Log.Write(this, "There are pending tasks", DxLogLevel.Debug);
				SgSrvApplication.Application.Log.Write(this, "There aren't any free slot for a new task", DxLogLevel.Debug);
			}
			SgSrvApplication.Application.Log.Write(this, "Exiting StartStoredTasks", DxLogLevel.Debug);

		}
		#endregion put stored tasks in execution when possible

		protected override object ExecuteTask2(object aSource, object aData)
		{
			return null;
		}

		/// <summary>
		/// Returns the history model manager object itself, not a list copied from it.
		/// </summary>
		protected override object ExecuteTaskGetHisotry(object aSource, object aData)
		{
			return SgSrvMainModel.MainModel.TaskHistoryModelManager;
		}

		/// <summary>
		/// Archives the listed history entries. Each is looked up by ID in the store, and only the
		/// stored state decides the outcome; the state in the incoming XML is not used. READY, FAIL
		/// and ENDED become ARCHIVED. RUNNING, STARTED and already ARCHIVED entries stay as they
		/// are.
		/// </summary>
		protected override object ExecuteTaskArchiveHistory(object aSource, object aData)
		{
			DxXmlSerializableArrayList models = new DxXmlSerializableArrayList(((XmlDocument)aData).DocumentElement, new SgXmlInstantiator());
			int cont = models == null ? 0 : models.Count;
			for(int i = 0; i < cont; i++)
			{
				SgTaskHistoryModel model = (SgTaskHistoryModel) models[i];
				// Only the ID of the incoming model is used; every other field comes from the
				// stored entry.
				SgTaskHistoryModel auxHistory = (SgTaskHistoryModel) SgSrvMainModel.MainModel.TaskHistoryModelManager.GetModelByID(model.ID);

				
				switch(auxHistory.TaskState)
				{
					case SgTaskState.READY:
					case SgTaskState.FAIL:
					case SgTaskState.ENDED:
						auxHistory.TaskState = SgTaskState.ARCHIVED;
						// new State
						SgSrvMainModel.MainModel.TaskHistoryModelManager.UpdateModel(auxHistory);
						break;

				}
				
			}

			return null;
		}
		#endregion auxiliary methods
		#endregion

	}
    }
