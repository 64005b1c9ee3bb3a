/*
 * Stores the run history of tasks in the "taskhistory" table through the SgSrvModelManager base
 * and decides whether a task's dependencies allow it to start. A history row whose taskstate is
 * Inactive counts as closed. GetNonArchivedOrdenedList, GetHistoryByTaskID and Serialize leave
 * such rows out, and ChangeStatusForTaskID moves a task's open row into that state. On
 * construction, each open history is forced to Inactive, with its old state recorded in its
 * message. TaskCanStart reads task definitions from the main model's task manager and open
 * histories from the main model's history manager, walking the dependency chain recursively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using Minevan.Core.Data;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Data
{
	public class SgSrvTaskHistoryModelManager : SgSrvModelManager, ISgTaskHistoryModelManager
	{
		#region Constructors

		/// <summary>
		/// Queries and updates the table during construction, so the database manager must already
		/// be available.
		/// </summary>
		public SgSrvTaskHistoryModelManager()
		{
			IList mStoppedTasks = GetNonArchivedOrdenedList();
			if(null == mStoppedTasks)
			{
				return;
			}
			if(mStoppedTasks.Count>0)
			{
				foreach(SgTaskHistoryModel mModel in mStoppedTasks)
				{
					// Active and Ended break out to the reset below, and Inactive skips the row.
					// Any other state also leaves the switch and is reset, so every row loaded
					// here ends up Inactive.
					switch(mModel.TaskState)
					{

                        case SgTaskState.Active:
                        case SgTaskState.Ended:
						    break;

                        case SgTaskState.Inactive:
                            continue; 
					}

                    // The message records the previous state before the next line overwrites it,
                    // so these two assignments must stay in this order.
                    mModel.Message = "The task was reseted to stopped\nThe previous TaskState was: " + mModel.TaskState + "\nThe previous message was: " + mModel.Message + "\n" + mModel.Message;
                    mModel.TaskState = SgTaskState.Inactive;
                    UpdateModel(mModel);
				}
			}
		}

		#endregion Constructors

		#region SgSrvModelManager Members

		#region IDxModelManager Members

		public override string ModelManagerSerializableName
		{
			get
			{
				return "TaskHistories";
			}
		}

		public override string ModelSerializableName
		{
			get
			{
				return "TaskHistory";
			}
		}

		public override string DbTableName
		{
			get
			{
				return "taskhistory";
			}
		}

		#endregion IDxModelManager Members

		public override DxModel GetModelFromDataRow(DataRow aRow)
		{
			return new SgTaskHistoryModel(aRow);
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgTaskHistoryModel(aElement, null);
		}

		#endregion SgSrvModelManager Members

		#region ISgTaskHistoryModelManager Members
	
		public IList GetNonArchivedOrdenedList()
		{
			ArrayList mList = new ArrayList();

			// The Inactive value is placed in the SQL as its enum name, so the taskstate column is
			// compared as text. Rows come back oldest first, by creation date and then time.
			string mQuery = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				  + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				+ " WHERE taskstate!=" + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
				+ SgTaskState.Inactive + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
                + " ORDER BY creationdate,creationtime ASC";
            DataSet mDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(mQuery);
			if(mDataSet.Tables.Count == 0)
			{
				return mList;
			}
			int mTableNumber = 0;
			// As in the other queries, the second table is read when the DataSet holds more than
			// one.
			if(mDataSet.Tables.Count > 1)
			{
				mTableNumber ++;
			}

			int mCount = mDataSet.Tables[mTableNumber].Rows.Count;
			if(mCount == 0)
			{
				return mList;
			}

			for(int mIndex = 0; mIndex < mCount; mIndex ++)
			{
				DataRow mRow = mDataSet.Tables[mTableNumber].Rows[mIndex];
				mList.Add(GetModelFromDataRow(mRow));
			}
			return mList;
		}

		public IList GetAllOrdenedHistory()
		{
			ArrayList mList = new ArrayList();

			string mQuery = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				  + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
                  + " ORDER BY creationdate,creationtime ASC";
            DataSet mDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(mQuery);
			if(mDataSet.Tables.Count == 0)
			{
				return mList;
			}
			int mTableNumber = 0;
			if(mDataSet.Tables.Count > 1)
			{
				mTableNumber ++;
			}

			int mCount = mDataSet.Tables[mTableNumber].Rows.Count;
			if(mCount == 0)
			{
				return mList;
			}

			for(int mIndex = 0; mIndex < mCount; mIndex ++)
			{
				DataRow mRow = mDataSet.Tables[mTableNumber].Rows[mIndex];
				mList.Add(GetModelFromDataRow(mRow));
			}
			return mList;
		}

		/// <summary>
		/// Like GetNonArchivedOrdenedList but matches aTaskState exactly. Passing Inactive returns
		/// exactly the rows that list leaves out.
		/// </summary>
		public IList GetOrdenedListByState(SgTaskState aTaskState)
		{
			ArrayList mList = new ArrayList();

			string mQuery = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				  + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				+ " WHERE taskstate=" + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
				+ aTaskState + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
                + " ORDER BY creationdate,creationtime ASC";
            DataSet mDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(mQuery);
			if(mDataSet.Tables.Count == 0)
			{
				return mList;
			}
			int mTableNumber = 0;
			if(mDataSet.Tables.Count > 1)
			{
				mTableNumber ++;
			}

			int mCount = mDataSet.Tables[mTableNumber].Rows.Count;
			if(mCount == 0)
			{
				return mList;
			}

			for(int mIndex = 0; mIndex < mCount; mIndex ++)
			{
				DataRow mRow = mDataSet.Tables[mTableNumber].Rows[mIndex];
				mList.Add(GetModelFromDataRow(mRow));
			}
			return mList;
		}

		/// <summary>
		/// Looks for the task's open history and returns null when there is none. If several open
		/// rows match, only the first one the database returns is used.
		/// </summary>
		public SgTaskHistoryModel GetHistoryByTaskID(int aID)
		{
			string mQuery = "SELECT * FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				  + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
				+ " WHERE taskstate!=" + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
				+ SgTaskState.Inactive + SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar
                + " AND  taskid = " + aID;
            DataSet mDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(mQuery);
			if(mDataSet.Tables.Count == 0)
			{
				return null;
			}
			int mTableNumber = 0;
			if(mDataSet.Tables.Count > 1)
			{
				mTableNumber ++;
			}

			int mCount = mDataSet.Tables[mTableNumber].Rows.Count;
			if(mCount == 0)
			{
				return null;
			}
			DataRow mRow = mDataSet.Tables[mTableNumber].Rows[0];
			return (SgTaskHistoryModel)GetModelFromDataRow(mRow);
		}

		/// <summary>
		/// A task with no dependencies can always start. Otherwise each direct dependency is
		/// checked through the two-argument overload, stopping at the first failure. For example,
		/// if A depends on B and B depends on C, A can start only when B and C are both enabled and
		/// each has an open history in state Ended.
		/// </summary>
		public bool TaskCanStart(int aTaskID)
		{
            bool mCanStart = false;
            SgTaskModel mModel = (SgTaskModel)SgSrvMainModel.MainModel.TaskModelManager.GetModelByID(aTaskID);
            if (mModel.DependencyCount > 0)
            {
                foreach (int mDependencyTask in mModel.DependsOn.Values)
                {
                    mCanStart = TaskCanStart(aTaskID, mDependencyTask);
                    if (!mCanStart)
                    {
                        break;
                    }
                }
            }
            else
            {
                mCanStart = true;
            }
            return mCanStart;
        }

		/// <summary>
		/// A dependency fails if its task is NA or Disabled, if it has no open history, or if that
		/// history is not Ended. Once it has Ended, its own dependencies are checked the same way,
		/// recursively. aTaskID is passed down unchanged; only the dependency id moves along the
		/// chain.
		/// </summary>
		public bool TaskCanStart(int aTaskID, int aDependsTaskID)
		{
			bool mCanStart = true;
			SgTaskModel mDependsTaskModel = (SgTaskModel)SgSrvMainModel.MainModel.TaskModelManager.GetModelByID(aDependsTaskID);
			//Control if depend on task is disabled
			if(mDependsTaskModel.State.Equals(SgTaskState.NA) || mDependsTaskModel.State.Equals(SgTaskState.Disabled))
			{
				return false;
			}

			//Control if depend on not is executed
			SgTaskHistoryModel mDependsOnHistoryModel = SgSrvMainModel.MainModel.TaskHistoryModelManager.GetHistoryByTaskID(aDependsTaskID);
			if(null == mDependsOnHistoryModel)
			{
				return false;
			}

			//If depends task is executed comprovate if ends fine else update taskcanstart flat
			if (mDependsOnHistoryModel.TaskState.Equals(SgTaskState.Ended))
			{
				if (mDependsTaskModel.DependencyCount > 0)
				{
					foreach (int mDependencyTask in mDependsTaskModel.DependsOn.Values)
					{
						mCanStart = TaskCanStart(aTaskID, mDependencyTask);
						if (!mCanStart)
							break;
					}
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
			return mCanStart;
		}

		public void ChangeStatusForTaskID(int aTaskID)
		{
            // Only the open row found by GetHistoryByTaskID is closed; a task with no open history
            // is left as it is.
            SgTaskHistoryModel mModel = GetHistoryByTaskID(aTaskID);
            if (mModel == null)
            {
                return;
            }
            mModel.TaskState = SgTaskState.Inactive;
            UpdateModel(mModel);
		}

	

		/// <summary>
		/// Wraps the output in a ModelManagerSerializableName ("TaskHistories") element and writes
		/// only rows whose state is not Inactive, so closed histories never appear in the XML. As
		/// with the other serializers, aNode must be a document or belong to one.
		/// </summary>
		public override XmlElement Serialize(XmlNode aNode)
		{
			//Get main document from node param
			XmlDocument mDoc;
			if(aNode.OwnerDocument == null)
			{
				mDoc = (XmlDocument)aNode;
			}
			else
			{
				mDoc = aNode.OwnerDocument;
			}
			
			//Create XmlElement
			XmlElement mModelManagerElement = mDoc.CreateElement(ModelManagerSerializableName);
			aNode.AppendChild(mModelManagerElement);
			
			//Get All models and serialize them
			IList mList = GetModels();
            if (null == mList)
            {
                return mModelManagerElement;
            }
			foreach(SgTaskHistoryModel mModel in mList)
			{
				if (!mModel.TaskState.Equals(SgTaskState.Inactive))
				{
					mModel.Serialize(mModelManagerElement);
				}
			}

			return mModelManagerElement;
		}
		#endregion ISgTaskHistoryModelManager Members
	}
}
