using System;
using System.Collections;
using System.Threading;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Actions;
using Minevan.Core.Db;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Actions
{
    public class SgSrvActionController : DxActionController
	{
        public SgSrvActionController()
        {
            DxApplication.Application.Log.Write(this, "Before adding actions", DxLogLevel.DEBUG);
            AddActions();
            DxApplication.Application.Log.Write(this, "Adter adding actions", DxLogLevel.DEBUG);
        }

        public XmlDocument ExecuteAction(int aSessionID, SgActionName aActionName, IList aParameterList)
        {
            return (XmlDocument) ExecuteAction(aSessionID, aActionName, aParameterList);
        }

        public override object ExecuteAction(object aSessionID, object aActionName, object aData)
        {            
            IDxAction tAction = GetActionByName(aActionName);
            if(tAction == null)
            {
                DxApplication.Application.Log.Write(this, aActionName + " is not implemented", DxLogLevel.ERROR);
                throw(new NotImplementedException(aActionName + " is not implemented"));
            }
            
            int tSessionID = (int) aSessionID;
            SgSessionModel tSessionModel;
            //
            // Update the last access time
            //
            if (tSessionID != 0)
            {
                tSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(tSessionID);
                if (tSessionModel == null)
                {
                    throw new NotImplementedException("SESSION EXPIRED EXCEPTION is not implemented yet.");
                }

                tSessionModel.UpdateLastAccessTime();
            }

            //
            // Parse aData
            //
            XmlDocument tDocument;
            Object tData = null;
            if (aData != null)
            {
                tDocument = new XmlDocument();
                tDocument.LoadXml((string)aData);
                tData = tDocument;
            }
                        
            //
            // Record user action
            //
            bool tRecordUserAction = Boolean.Parse(SgSrvApplication.Application.ConfigurationReader["RecordUserActions"]);
            if (tRecordUserAction && !ControllerPaused)
            {
                int tUserID = (tSessionID != 0) ? ((SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(tSessionID)).UserID : 0;
                string tNameAction = aActionName.ToString();
                
                if (tNameAction != "ServerGetUpdates" &&
                    tNameAction != "ServerGetBlock")
                {
                    bool tResult = false;
                    SgModel tModel = null;
                    if (tData is XmlDocument)
                    {
                        try
                        {
                            tModel = new SgHistoryModel(((XmlDocument)tData).DocumentElement, null);
                            tResult = true;
                        } 
                        catch (Exception e) 
                        {
                            SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.ERROR);
                            tResult = false;
                        }
                    }

                    SgHistoryModel tHistoryModel = new SgHistoryModel(0);
                    DateTime tNow = DateTime.Now;
                    tHistoryModel.Name = tNameAction;                                            
                    tHistoryModel.Description = tResult ? "ID: " + tModel.ID + " - NAME: " + tModel.Name : "nulo";
                    tHistoryModel.CreationUserID = tUserID;
                    tHistoryModel.CreationDate = SgDateTimeTools.ToIntDate(tNow);
                    tHistoryModel.CreationTime = SgDateTimeTools.ToIntTime(tNow); 
                    tHistoryModel.LastChangeDate = SgDateTimeTools.ToIntDate(tNow);
                    tHistoryModel.LastChangeTime = SgDateTimeTools.ToIntTime(tNow);

                    lock (this)
                    {
                        int tIterationCount = 1, tMaxIterations = 3;
                        int tID = 0;
                        while(true)
                        {
                            try
                            {
                                tID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("history");
                                break;
                            }
                             catch(Exception e)
                            {
                                SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.ERROR);

                                if (SgSrvApplication.Application.DatabaseManager.Connector.State.Equals(DxDbConnectorState.INACTIVE))
                                {
                                    break;
                                } 
                                else if (SgSrvApplication.Application.DatabaseManager.Connector.State.Equals(DxDbConnectorState.ERROR)) 
                                {
                                    break;
                                } 
                                else 
                                {
                                    if (tIterationCount == tMaxIterations)
                                    {
                                        SgSrvApplication.Application.Log.Write(this, "DB Connection state:" + DxDbConnectorState.ERROR, DxLogLevel.ERROR);
                                        SgSrvApplication.Application.Log.Write(this, "Maximun retries reached", DxLogLevel.ERROR);                             
                                        break;
                                    } else {
                                        SgSrvApplication.Application.Log.Write(this, "DB Connection state:" + DxDbConnectorState.ERROR, DxLogLevel.ERROR);                                        
                                        SgSrvApplication.Application.Log.Write(this, "Retry: "+ tIterationCount +"/"+ tMaxIterations, DxLogLevel.ERROR);
                                        SgSrvApplication.Application.Log.Write(this, "Waiting 2 seconds to retyr", DxLogLevel.ERROR);
                                        tIterationCount++;
                                        Thread.Sleep(2000);
                                    }
                                }  
                            }
                        }

                        // The next line is executed only if connection is successfull, otherwise
                        // the history event must be ignored. 
                        switch (SgSrvApplication.Application.DatabaseManager.Connector.State)
                        {
                            case DxDbConnectorState.ACTIVE:
                                tHistoryModel.ID = tID;
                                SgSrvApplication.Application.SrvMainModel.HistoryModelManager.AddModel(tHistoryModel);
                                break;
                            case DxDbConnectorState.INACTIVE:
                                break;
                            case DxDbConnectorState.ERROR:
                                break;
                        }
                    }
                }
            }

            return tAction.Execute(aSessionID, tData);
        }       

        protected void AddActions()
        {
            //
			//Model Actions
			//
			AddAction(new SgSrvModelAction(SgActionName.SERVER_GET_MODEL));
			
			//
			//User Actions
			//
			AddAction(new SgSrvUserAction(SgActionName.SERVER_ADD_USER));
			AddAction(new SgSrvUserAction(SgActionName.SERVER_GET_USERS));
			AddAction(new SgSrvUserAction(SgActionName.SERVER_REMOVE_USER));
			AddAction(new SgSrvUserAction(SgActionName.SERVER_UPDATE_USER));  
			
			//
			//Folder Actions
			//
			AddAction(new SgSrvFolderAction(SgActionName.SERVER_ADD_FOLDER));
			AddAction(new SgSrvFolderAction(SgActionName.SERVER_REMOVE_FOLDER));
			AddAction(new SgSrvFolderAction(SgActionName.SERVER_UPDATE_FOLDER));
			
			//
			//ReportBook Actions
			//
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_ADD_ALLOTMENT));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_ADD_PAGE));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_ADD_PAGE_ARRAY));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_REMOVE_ALLOTMENT));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_REMOVE_PAGE));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_UPDATE_ALLOTMENT));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_UPDATE_PAGE));
			AddAction(new SgSrvReportBookAction(SgActionName.SERVER_UPDATE_PAGE_ARRAY));

			//
			//Tool Actions
			//
			AddAction(new SgSrvToolAction(SgActionName.SERVER_ADD_PROJECT));
			AddAction(new SgSrvToolAction(SgActionName.SERVER_ADD_TOOL));

			//
			//ToolProject Actions
			//
			AddAction(new SgSrvToolProjectAction(SgActionName.SERVER_GET_TOOL_PROJECT));
			AddAction(new SgSrvToolProjectAction(SgActionName.SERVER_ADD_FOLDER_TOOL_PROJECT));

			//
			//ToolProjectFile Actions
			//
			AddAction(new SgSrvToolProjectFileAction(SgActionName.SERVER_ADD_PROJECT_FILE));
			AddAction(new SgSrvToolProjectFileAction(SgActionName.SERVER_UPDATE_PROJECT_FILE));
			AddAction(new SgSrvToolProjectFileAction(SgActionName.SERVER_GET_PROJECT_FILE));
			AddAction(new SgSrvToolProjectFileAction(SgActionName.SERVER_GET_PROJECT_FILE_REVISION));
			AddAction(new SgSrvToolProjectFileAction(SgActionName.SERVER_GET_PROJECT_FILE_ITEM));
			AddAction(new SgSrvToolProjectFileAction(SgActionName.SERVER_GET_PROJECT_FILE_ITEM_REVISION));

			AddAction(new SgSrvToolProjectFileModificationAction(SgActionName.SERVER_ADD_PROJECT_FILE_MODIFICATION));
			
			//
			//Report Actions
			//
			AddAction(new SgSrvReportAction(SgActionName.SERVER_ADD_REPORT));
			AddAction(new SgSrvReportAction(SgActionName.SERVER_GET_REPORT_STATUS));
			AddAction(new SgSrvReportAction(SgActionName.SERVER_GET_REPORT));
			AddAction(new SgSrvReportAction(SgActionName.SERVER_GET_REPORT_REQUEST));

			//
			//Server Actions
			//
			AddAction(new SgSrvServerAction(SgActionName.SERVER_GET_CONNECTION_DATA));
			AddAction(new SgSrvServerAction(SgActionName.SERVER_GET_LOGIN_DATA));
			AddAction(new SgSrvServerAction(SgActionName.SERVER_GET_LOGOUT));
			AddAction(new SgSrvServerAction(SgActionName.SERVER_GET_SERVER_LIST));
			AddAction(new SgSrvServerAction(SgActionName.SERVER_GET_SERVER_STATUS));
			
			//
			//Repository Actions
			//
			AddAction(new SgSrvRepositoryAction(SgActionName.SERVER_ADD_REPOSITORY));
			AddAction(new SgSrvRepositoryAction(SgActionName.SERVER_GET_REPOSITORY));
			AddAction(new SgSrvRepositoryAction(SgActionName.SERVER_UPDATE_REPOSITORY));
			
			//
			//DataSource Actions
			//
			AddAction(new SgSrvDataSourceAction(SgActionName.SERVER_ADD_DATASOURCE));
			AddAction(new SgSrvDataSourceAction(SgActionName.SERVER_GET_DATASOURCE));
			AddAction(new SgSrvDataSourceAction(SgActionName.SERVER_UPDATE_DATASOURCE));

			//
			//Job Actions
			//
			AddAction(new SgSrvJobAction(SgActionName.SERVER_ADD_JOB));
			AddAction(new SgSrvJobAction(SgActionName.SERVER_UPDATE_JOB));
			AddAction(new SgSrvJobAction(SgActionName.SERVER_REMOVE_JOB));
			AddAction(new SgSrvJobAction(SgActionName.SERVER_GET_JOBS));
			AddAction(new SgSrvJobAction(SgActionName.SERVER_GET_JOB_REQUESTS));
			AddAction(new SgSrvJobAction(SgActionName.SERVER_UPDATE_JOB_REQUEST));

			//
			//Task Actions
			//
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASK));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASK_LOG));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASK_REQUEST));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASKS));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASKS_BY_REQUEST));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASK_FILES));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASK_FILE_LOG));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_GET_TASK_STATISTIC));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_UPDATE_TASK));
			AddAction(new SgSrvTaskAction(SgActionName.SERVER_REPORT_TASK_PROGRESS));

			//
			//Cube Actions
			//
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_ADD_CUBE));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_REMOVE_CUBE));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_UPDATE_CUBE));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_REMOVE_CUBE_INVENTORY));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_GET_CUBE));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_GET_CUBE_INVENTORY));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_GET_CUBE_LOG));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_GET_CUBE_ATTRIBUTE));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_GET_CELL));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_GET_CELLS_BY_AUTHORIZED));

			//
			//Mart Actions
			//
			AddAction(new SgSrvDataMartAction(SgActionName.SERVER_ADD_DATAMART));
			AddAction(new SgSrvDataMartAction(SgActionName.SERVER_GET_DATAMART));
			AddAction(new SgSrvDataMartAction(SgActionName.SERVER_UPDATE_DATAMART));
			AddAction(new SgSrvDataMartAction(SgActionName.SERVER_REMOVE_DATAMART));
			
			//
			//Help Actions
			//
			AddAction(new SgSrvClientHelpAction(SgActionName.SERVER_GET_OBJECT_HELP));
			AddAction(new SgSrvClientHelpAction(SgActionName.SERVER_ADD_OBJECT_HELP));

			//
			//License Actions
			//
			AddAction(new SgSrvLicenseAction(SgActionName.SERVER_ADD_LICENSE));
			AddAction(new SgSrvLicenseAction(SgActionName.SERVER_GET_LICENSE));
			AddAction(new SgSrvLicenseAction(SgActionName.SERVER_UPDATE_LICENSE));

			//
			//ClientApplication Actions
			//
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_APPLICATION));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_APPLICATION_PLUGIN));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_APPLICATION_PLUGIN_LIST));
			//
			//UserRole Actions
			//
			AddAction(new SgSrvUserRoleAction(SgActionName.SERVER_ADD_USERROLE));
			AddAction(new SgSrvUserRoleAction(SgActionName.SERVER_REMOVE_USERROLE));
			AddAction(new SgSrvUserRoleAction(SgActionName.SERVER_UPDATE_USERROLE));

			//
			//UserRolePermission Actions
			//
			AddAction(new SgSrvUserRolePermissionAction(SgActionName.SERVER_ADD_USERROLE_PERMISSION));
			AddAction(new SgSrvUserRolePermissionAction(SgActionName.SERVER_REMOVE_USERROLE_PERMISSION));

			//
			//Search Actions
			//
			AddAction(new SgSrvSearchAction(SgActionName.SERVER_FIND_CUBE_MATCHING_LITERAL_FROM_ATTRIBUTE));
			AddAction(new SgSrvSearchAction(SgActionName.SERVER_GET_CUBE_COLUMNS_TEMPORAL_INFORMATION));

			//
			// Miscelaneous Actions
			//
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_CLIENT_ATTACH_URIS));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_CLIENT_PROPERTIES));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_CLIENT_ALL_PROPERTIES));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_SET_CLIENT_PROPERTIES));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_SET_CLIENT_ATTACH_URI));
			AddAction(new SgSrvCubeAction(SgActionName.SERVER_SET_CUBE_DISPLAY_DESCRIPTION_SETTINGS));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_GET_CLIENT_COMPONENT_URI));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_SET_CLIENT_COMPONENT_URI));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_SET_APPLICATION_PLUGINS));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_SET_APPLICATION_PLUGIN));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_UPDATE_APPLICATION_PLUGIN));
			AddAction(new SgSrvClientApplicationAction(SgActionName.SERVER_UPDATE_APPLICATION_PLUGIN_LIST));
		}

        public void ExecuteASyncAction(int aSessionID, SgActionName aActionName, IList aParameterList)
        {
            SgSrvApplication.Application.Log.Write(this, "Before execute ASync Action", DxLogLevel.DEBUG);
            ExecuteASyncAction(aSessionID, aActionName, aParameterList);
            SgSrvApplication.Application.Log.Write(this, "After execute ASync Action", DxLogLevel.DEBUG);
        }

        private object mSessionID, mActionName, mData;
        private static readonly Object variablesLock = new Object();
        public void ExecuteASyncAction(object aSessionID, object aActionName, object aData)
        {
            mSessionID = aSessionID;
            mActionName = aActionName;
            mData = aData;

            ThreadStart tThreadStart = new ThreadStart(ProcessThread);
            Thread tThread = new Thread(tThreadStart);
            tThread.IsBackground = true;
            tThread.Start();
        }

        protected void ProcessThread()
        {
            try
            {
                IDxAction tAction = null;
                int tSessionID = 0;

                Object tData = null;
                lock (variablesLock)
                {
                    tAction = GetActionByName(mActionName);
                    if (tAction == null)
                    {
                        DxApplication.Application.Log.Write(this, mActionName + " is not implemented", DxLogLevel.ERROR);
                        throw (new NotImplementedException(mActionName + " is not implemented"));
                    }

                    tSessionID = (int)mSessionID;
                    if (tSessionID != 0)
                    {
                        SgSessionModel tSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(tSessionID);
                        if (tSessionModel == null)
                        {
                            throw new NotImplementedException("SESSION EXPIRED EXCEPTION is not implemented yet.");
                        }

                        //
                        // Update the last access time
                        //
                        tSessionModel.UpdateLastAccessTime();
                    }


                    //
                    // Parse aData
                    //

                    tData = null;
                    if (mData != null)
                    {
                        XmlDocument tDocument = new XmlDocument();
                        tDocument.LoadXml((string)mData);
                        tData = tDocument;
                    }
                }

                //
                // Execute action
                //
                tAction.Execute(tSessionID, tData);



            }
            catch (Exception exc)
            {
                DxApplication.Application.Log.Write(this, "Thread interrupted", DxLogLevel.DEBUG);
                if (!(exc is ThreadAbortException))
                    DxApplication.Application.Log.Write(this, "Exception: \n{0}", DxLogLevel.ERROR, exc);
                else
                    DxApplication.Application.Log.Write(this, "Thread aborted exception:\n" + exc, DxLogLevel.DEBUG);

            }
        }
	}
}
