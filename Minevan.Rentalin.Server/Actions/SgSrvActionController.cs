/*
 * Dispatches named client actions to registered action objects on the server, either inline or on
 * a background thread. The constructor fills the name-to-action registry through AddActions.
 * ExecuteAction and ProcessThread both look the action up by name, refresh the caller's session
 * access time when a session ID is given, and parse the XML string payload into an XmlDocument
 * before calling the action's Execute. The synchronous path can also store one history entry per
 * call when the RecordUserActions setting is true, getting its ID from the history table with a
 * bounded retry under a lock on the controller. The asynchronous path stores no history, does its
 * setup under a static lock, and logs errors instead of throwing them.
 */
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
    /// <summary>
    /// Server-side controller built on DxActionController: it registers the server action set and
    /// adds session checks, payload parsing and optional history recording around each action's
    /// Execute.
    /// </summary>
    public class SgSrvActionController : DxActionController
	{
        /// <summary>
        /// Registration happens in the constructor, so every name is resolvable by GetActionByName
        /// before the first ExecuteAction or ExecuteASyncAction call.
        /// </summary>
        public SgSrvActionController()
        {
            DxApplication.Application.Log.Write(this, "Before adding actions", DxLogLevel.DEBUG);
            AddActions();
            DxApplication.Application.Log.Write(this, "Adter adding actions", DxLogLevel.DEBUG);
        }

        /// <summary>
        /// Typed entry point that boxes its arguments and forwards them to the object overload. The
        /// action's return value must be an XmlDocument or null, or the cast here throws
        /// InvalidCastException.
        /// </summary>
        public XmlDocument ExecuteAction(int aSessionID, SgActionName aActionName, IList aParameterList)
        {
            return (XmlDocument) ExecuteAction((object) aSessionID, (object) aActionName, (object) aParameterList);
        }

        /// <summary>
        /// Runs one action synchronously in this order: resolve the action, validate and touch the
        /// session, parse the payload, optionally record history, then execute and return the
        /// action's result.
        /// </summary>
        public override object ExecuteAction(object aSessionID, object aActionName, object aData)
        {            
            // An unknown name is logged and rejected before any session or payload work is done,
            // so an unregistered action never touches session state.
            IDxAction tAction = GetActionByName(aActionName);
            if(tAction == null)
            {
                DxApplication.Application.Log.Write(this, aActionName + " is not implemented", DxLogLevel.ERROR);
                throw(new NotImplementedException(aActionName + " is not implemented"));
            }
            
            // The session ID must arrive as a boxed int, or the unboxing cast throws. Zero means
            // no session and skips the lookup and the access-time update.
            int tSessionID = (int) aSessionID;
            SgSessionModel tSessionModel;
            //
            // Update the last access time
            //
            if (tSessionID != 0)
            {
                // A non-zero ID with no live session model stops the call here with
                // NotImplementedException, before the payload is parsed or history is written.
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
            // tData stays null when no payload is sent, and the action then receives null rather
            // than an empty document.
            Object tData = null;
            if (aData != null)
            {
                // The payload must be a string holding well-formed XML. LoadXml throws
                // XmlException otherwise, and the action is not executed.
                tDocument = new XmlDocument();
                tDocument.LoadXml((string)aData);
                tData = tDocument;
            }
                        
            //
            // Record user action
            //
            bool tRecordUserAction = Boolean.Parse(SgSrvApplication.Application.ConfigurationReader["RecordUserActions"]);
            // Boolean.Parse accepts only "True" or "False" (case-insensitive), so a missing or
            // other setting value throws before the action runs. Recording also stops while
            // ControllerPaused is set.
            if (tRecordUserAction && !ControllerPaused)
            {
                // The session is fetched again only to read UserID. For a non-zero ID it was
                // already found above, and calls without a session are recorded as user 0.
                int tUserID = (tSessionID != 0) ? ((SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(tSessionID)).UserID : 0;
                string tNameAction = aActionName.ToString();
                
                // The check compares the action's ToString text, so ServerGetUpdates and
                // ServerGetBlock calls never produce history entries. All other actions do when
                // recording is on.
                if (tNameAction != "ServerGetUpdates" &&
                    tNameAction != "ServerGetBlock")
                {
                    bool tResult = false;
                    SgModel tModel = null;
                    if (tData is XmlDocument)
                    {
                        try
                        {
                            // The request's root element is read through the SgHistoryModel
                            // constructor only to pull out an ID and a Name for the description.
                            // Any failure is logged and does not stop the action.
                            tModel = new SgHistoryModel(((XmlDocument)tData).DocumentElement, null);
                            tResult = true;
                        } 
                        catch (Exception e) 
                        {
                            SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.ERROR);
                            tResult = false;
                        }
                    }

                    // A fresh entry is built for each recorded call. Its ID is set only after one
                    // is taken from the history table inside the lock below.
                    SgHistoryModel tHistoryModel = new SgHistoryModel(0);
                    // One timestamp feeds all four date and time fields, so an entry's creation
                    // and last-change values are always equal.
                    DateTime tNow = DateTime.Now;
                    tHistoryModel.Name = tNameAction;                                            
                    // For example, a payload model with ID 12 and Name "Sales" gives "ID: 12 -
                    // NAME: Sales". An absent or unreadable payload gives the literal "nulo".
                    tHistoryModel.Description = tResult ? "ID: " + tModel.ID + " - NAME: " + tModel.Name : "nulo";
                    tHistoryModel.CreationUserID = tUserID;
                    tHistoryModel.CreationDate = SgDateTimeTools.ToIntDate(tNow);
                    tHistoryModel.CreationTime = SgDateTimeTools.ToIntTime(tNow); 
                    tHistoryModel.LastChangeDate = SgDateTimeTools.ToIntDate(tNow);
                    tHistoryModel.LastChangeTime = SgDateTimeTools.ToIntTime(tNow);

                    // This controller's monitor is held while an ID is fetched and the entry
                    // added, so concurrent synchronous calls on this instance do these steps one
                    // at a time. The retry sleeps also run while it is held.
                    lock (this)
                    {
                        // The counter starts at 1 and tops out at 3, which allows at most three ID
                        // requests with two sleeps between them.
                        int tIterationCount = 1, tMaxIterations = 3;
                        int tID = 0;
                        while(true)
                        {
                            try
                            {
                                // A successful fetch leaves the loop at once with the new ID in
                                // tID.
                                tID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("history");
                                break;
                            }
                             catch(Exception e)
                            {
                                SgSrvApplication.Application.Log.Write(this, "Exception:\n" + e, DxLogLevel.ERROR);

                                // When the connector already reports INACTIVE or ERROR, retrying
                                // is pointless, so the loop ends without an ID.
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
                                    // Trace with the connector in another state: failure 1 logs
                                    // Retry 1/3, sleeps 2 s and sets the count to 2; failure 2
                                    // logs Retry 2/3, sleeps and sets it to 3; failure 3 logs the
                                    // maximum and stops. That adds up to about 4 seconds of
                                    // waiting.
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
                            // The connector state after the loop decides whether the entry is
                            // stored. Only ACTIVE assigns tID and hands the model to the history
                            // manager, while INACTIVE and ERROR drop the entry silently.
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

            // The action always runs once the earlier steps pass, whether or not a history entry
            // was written. It receives the original boxed session ID and the parsed document or
            // null.
            return tAction.Execute(aSessionID, tData);
        }       

        /// <summary>
        /// Registers every server action once for each name its base class handles (the case labels of SgAction.cs);
        /// the other spellings in SgActionName are aliases of these names and reach the same registration.
        /// </summary>
        protected void AddActions()
        {
            // Model Actions
            AddAction(new SgSrvModelAction(SgActionName.ModelGetMainModel));

            // User Actions
            AddAction(new SgSrvUserAction(SgActionName.UserNew));
            // Each line creates a separate instance of the same action class bound to one
            // SgActionName value. ExecuteAction and ProcessThread find it by that value through
            // GetActionByName.
            AddAction(new SgSrvUserAction(SgActionName.UserDelete));
            AddAction(new SgSrvUserAction(SgActionName.UserProperties));
            AddAction(new SgSrvUserAction(SgActionName.UserLogin));
            AddAction(new SgSrvUserAction(SgActionName.UserLoginValidate));
            AddAction(new SgSrvUserAction(SgActionName.UserChangePassword));

            // UserRole Actions
            AddAction(new SgSrvUserRoleAction(SgActionName.UserRoleNew));
            AddAction(new SgSrvUserRoleAction(SgActionName.UserRoleDelete));
            AddAction(new SgSrvUserRoleAction(SgActionName.UserRoleProperties));

            // UserRolePermission Actions
            AddAction(new SgSrvUserRolePermissionAction(SgActionName.UserRolePermissionNew));
            AddAction(new SgSrvUserRolePermissionAction(SgActionName.UserRolePermissionDelete));

            // Folder Actions
            AddAction(new SgSrvFolderAction(SgActionName.FolderNew));
            AddAction(new SgSrvFolderAction(SgActionName.FolderDelete));
            AddAction(new SgSrvFolderAction(SgActionName.FolderProperties));

            // ReportBook Actions
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookNew));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookOpen));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookClose));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookDelete));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookPublish));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookPublishCopy));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookClone));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookProperties));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookUpdateReportStyle));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookExport));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookImport));
            AddAction(new SgSrvReportBookAction(SgActionName.ReportBookOfflineImport));

            // Report Actions
            AddAction(new SgSrvReportAction(SgActionName.ReportNew));
            AddAction(new SgSrvReportAction(SgActionName.ReportNew2));
            AddAction(new SgSrvReportAction(SgActionName.ReportUpdate));
            AddAction(new SgSrvReportAction(SgActionName.ReportDelete));
            AddAction(new SgSrvReportAction(SgActionName.ReportProperties));
            AddAction(new SgSrvReportAction(SgActionName.ReportOpen));
            AddAction(new SgSrvReportAction(SgActionName.ClientReportTabbed));
            AddAction(new SgSrvReportAction(SgActionName.ClientReportCascade));
            AddAction(new SgSrvReportAction(SgActionName.ClientReportTile));
            AddAction(new SgSrvReportAction(SgActionName.ReportCreateChart));
            AddAction(new SgSrvReportAction(SgActionName.ReportCreateIndependentChart));
            AddAction(new SgSrvReportAction(SgActionName.ReportCubeInfo));

            // Repository Actions
            AddAction(new SgSrvRepositoryAction(SgActionName.RepositoryNew));
            AddAction(new SgSrvRepositoryAction(SgActionName.RepositoryDelete));
            AddAction(new SgSrvRepositoryAction(SgActionName.RepositoryProperties));

            // DataSource Actions
            AddAction(new SgSrvDataSourceAction(SgActionName.DataSourceNew));
            AddAction(new SgSrvDataSourceAction(SgActionName.DataSourceDelete));
            AddAction(new SgSrvDataSourceAction(SgActionName.DataSourceProperties));

            // DataMart Actions
            AddAction(new SgSrvDataMartAction(SgActionName.DataMartNew));
            AddAction(new SgSrvDataMartAction(SgActionName.DataMartDelete));
            AddAction(new SgSrvDataMartAction(SgActionName.DataMartProperties));
            AddAction(new SgSrvDataMartAction(SgActionName.DataMartRetrieveUpdates));
            AddAction(new SgSrvDataMartAction(SgActionName.DataMartSaveData));
            AddAction(new SgSrvDataMartAction(SgActionName.DataMartCreateUpdateXML));

            // Job Actions
            AddAction(new SgSrvJobAction(SgActionName.JobNew));
            AddAction(new SgSrvJobAction(SgActionName.JobDelete));
            AddAction(new SgSrvJobAction(SgActionName.JobProperties));
            AddAction(new SgSrvJobAction(SgActionName.JobExecute));
            AddAction(new SgSrvJobAction(SgActionName.JobExecuteNow));
            AddAction(new SgSrvJobAction(SgActionName.JobExecute2));

            // Task Actions (the instances share one task queue)
            AddAction(new SgSrvTaskAction(SgActionName.TaskNew));
            AddAction(new SgSrvTaskAction(SgActionName.TaskETLNew));
            AddAction(new SgSrvTaskAction(SgActionName.TaskCubeNew));
            AddAction(new SgSrvTaskAction(SgActionName.TaskRETLNew));
            AddAction(new SgSrvTaskAction(SgActionName.TaskDelete));
            AddAction(new SgSrvTaskAction(SgActionName.TaskProperties));
            AddAction(new SgSrvTaskAction(SgActionName.TaskExecute));
            AddAction(new SgSrvTaskAction(SgActionName.TaskExecuteNow));
            AddAction(new SgSrvTaskAction(SgActionName.TaskExecute2));
            AddAction(new SgSrvTaskAction(SgActionName.TaskGetHistory));
            AddAction(new SgSrvTaskAction(SgActionName.TaskArchiveHistory));

            // Cube Actions
            AddAction(new SgSrvCubeAction(SgActionName.CubeNew));
            AddAction(new SgSrvCubeAction(SgActionName.CubeDelete));
            AddAction(new SgSrvCubeAction(SgActionName.CubeProperties));
            AddAction(new SgSrvCubeAction(SgActionName.CubeCreateLogicalPhysical));
            AddAction(new SgSrvCubeAction(SgActionName.CubeCreatePhysical));
            AddAction(new SgSrvCubeAction(SgActionName.CubeGetPhysicalInformation));
            AddAction(new SgSrvCubeAction(SgActionName.CubeGetPhysicalCube));
            AddAction(new SgSrvCubeAction(SgActionName.CubeChangeState));
            AddAction(new SgSrvCubeAction(SgActionName.CubeChangeLocalState));
            AddAction(new SgSrvCubeAction(SgActionName.CubeShowDownloadWindow));
            AddAction(new SgSrvCubeAction(SgActionName.CubeCreateCodes));
            AddAction(new SgSrvCubeAction(SgActionName.CubePropertiesNoRecreate));
            AddAction(new SgSrvCubeAction(SgActionName.CubeVerify));

            // Tool Actions
            AddAction(new SgSrvToolAction(SgActionName.ToolNew));
            AddAction(new SgSrvToolAction(SgActionName.ToolDelete));
            AddAction(new SgSrvToolAction(SgActionName.ToolProperties));

            // ToolProject Actions
            AddAction(new SgSrvToolProjectAction(SgActionName.ToolProjectNew));
            AddAction(new SgSrvToolProjectAction(SgActionName.ToolProjectDelete));
            AddAction(new SgSrvToolProjectAction(SgActionName.ToolProjectProperties));
            AddAction(new SgSrvToolProjectAction(SgActionName.ToolProjectOpen));

            // ToolProjectFile Actions
            AddAction(new SgSrvToolProjectFileAction(SgActionName.ToolProjectFileNew));
            AddAction(new SgSrvToolProjectFileAction(SgActionName.ToolProjectFileDelete));
            AddAction(new SgSrvToolProjectFileAction(SgActionName.ToolProjectFileProperties));
            AddAction(new SgSrvToolProjectFileAction(SgActionName.ToolProjectFileOpen));
            AddAction(new SgSrvToolProjectFileAction(SgActionName.ToolProjectFileCheckin));
            AddAction(new SgSrvToolProjectFileAction(SgActionName.ToolProjectFileCheckout));

            // ToolProjectFileModification Actions
            AddAction(new SgSrvToolProjectFileModificationAction(SgActionName.ToolProjectFileModificationNew));

            // Server Actions
            AddAction(new SgSrvServerAction(SgActionName.ServerGetUpdates));
            AddAction(new SgSrvServerAction(SgActionName.ServerFirstTime));
            AddAction(new SgSrvServerAction(SgActionName.ServerRegisterException));
            // This name and ServerGetUpdates, registered above, are the two actions that
            // ExecuteAction leaves out of history recording.
            AddAction(new SgSrvServerAction(SgActionName.ServerGetBlock));
            AddAction(new SgSrvServerAction(SgActionName.ServerRemoveBlock));
            // Unlike the two names above, this server action is recorded in history like any other
            // call whenever recording is on.
            AddAction(new SgSrvServerAction(SgActionName.ServerPing));

            // ClientApplication Actions
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationExit));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationFirstTime));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationPauseActivities));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationResumeActivities));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationDeleteIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationCheckIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetModelsIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationDeleteModelsIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationCheckModelsIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationRecreateIndexes));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetIndexesState));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetEdition));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetUpdateFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetSessionModelUpdateFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationDeleteCubesIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetCubesIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationCheckCubesIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetCRCsIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetCRCsModelsIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationGetCRCsCubesIndexFile));
            AddAction(new SgSrvClientApplicationAction(SgActionName.ApplicationReloadUpdateFiles));

            // ClientHelp Actions
            AddAction(new SgSrvClientHelpAction(SgActionName.ClientHelpUserContents));
            AddAction(new SgSrvClientHelpAction(SgActionName.ClientHelpAdminContents));
            AddAction(new SgSrvClientHelpAction(SgActionName.ClientHelpAbout));
            AddAction(new SgSrvClientHelpAction(SgActionName.ClientHelpBlock));
            AddAction(new SgSrvClientHelpAction(SgActionName.ClientHelpInfoProvider));

            // Search Actions
            AddAction(new SgSrvSearchAction(SgActionName.SearchNew));
            AddAction(new SgSrvSearchAction(SgActionName.SearchExecute));

            // License Actions
            AddAction(new SgSrvLicenseAction(SgActionName.LicenseUserSessionCheck));
            AddAction(new SgSrvLicenseAction(SgActionName.LicenseUploadLicense));
            AddAction(new SgSrvLicenseAction(SgActionName.LicenseNewUserCheck));
        }


        /// <summary>
        /// The second log line is written as soon as the thread has started, not after the action
        /// finishes. The caller gets no result and no exception from the action.
        /// </summary>
        public void ExecuteASyncAction(int aSessionID, SgActionName aActionName, IList aParameterList)
        {
            SgSrvApplication.Application.Log.Write(this, "Before execute ASync Action", DxLogLevel.DEBUG);
            ExecuteASyncAction((object) aSessionID, (object) aActionName, (object) aParameterList);
            SgSrvApplication.Application.Log.Write(this, "After execute ASync Action", DxLogLevel.DEBUG);
        }

        /// <summary>
        /// Being static, this lock is shared by every controller instance. Setup for all background
        /// actions in the process runs one call at a time, while their Execute calls can overlap.
        /// </summary>
        private static readonly Object variablesLock = new Object();
        /// <summary>
        /// Runs the action on a background thread; each call hands its own arguments to its thread.
        /// </summary>
        public void ExecuteASyncAction(object aSessionID, object aActionName, object aData)
        {
            // The anonymous delegate captures this call's own parameters, so each thread works on
            // the arguments it was started with.
            Thread tThread = new Thread(delegate() { ProcessThread(aSessionID, aActionName, aData); });
            // A background thread does not keep the process alive, so a running action can be cut
            // off when the process exits.
            tThread.IsBackground = true;
            tThread.Start();
        }

        /// <summary>
        /// This is the body of the background thread. It repeats ExecuteAction's lookup, session
        /// check and payload parsing under variablesLock, then runs the action outside the lock and
        /// records no history.
        /// </summary>
        protected void ProcessThread(object aSessionID, object aActionName, object aData)
        {
            try
            {
                IDxAction tAction = null;
                int tSessionID = 0;

                Object tData = null;
                lock (variablesLock)
                {
                    // Failures inside this block, such as an unknown name, a bad session ID cast,
                    // an expired session or malformed XML, go to the catch below. Nothing is
                    // rethrown to the thread that started the work.
                    tAction = GetActionByName(aActionName);
                    if (tAction == null)
                    {
                        DxApplication.Application.Log.Write(this, aActionName + " is not implemented", DxLogLevel.ERROR);
                        throw (new NotImplementedException(aActionName + " is not implemented"));
                    }

                    // The value is kept as an int and boxed again when passed to Execute. Zero
                    // skips the session lookup, as in the synchronous path.
                    tSessionID = (int)aSessionID;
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
                    // A null payload again reaches the action as null, and a non-null payload must
                    // be an XML string.
                    if (aData != null)
                    {
                        XmlDocument tDocument = new XmlDocument();
                        tDocument.LoadXml((string)aData);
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
                // Every exception first logs this debug line. It is then split by type, so thread
                // aborts stay at debug level while all other failures are logged as errors with
                // the exception as a format argument.
                DxApplication.Application.Log.Write(this, "Thread interrupted", DxLogLevel.DEBUG);
                // Any exception that is not a ThreadAbortException takes this branch, which covers
                // both setup failures and exceptions thrown by the action itself.
                if (!(exc is ThreadAbortException))
                    DxApplication.Application.Log.Write(this, "Exception: \n{0}", DxLogLevel.ERROR, exc);
                else
                    DxApplication.Application.Log.Write(this, "Thread aborted exception:\n" + exc, DxLogLevel.DEBUG);

            }
        }
	}
}
