/*
 * Server-side handlers for client application actions, most of which treat aSource as the caller's
 * session model ID. The "get" handlers find an index or update zip, wrap it in a block info model,
 * add it to the session's block list and then enqueue a matching update on that session. The
 * "check" handlers enqueue a delete update and report whether the zip exists. Other handlers
 * report builder states and CRCs, start a rebuild, return the edition, or create a new client
 * session. All of them share the application's session model manager and its three index builders.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Messaging;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;
using System.Xml;

namespace Minevan.Rentalin.Server.Actions
{
    public class SgSrvClientApplicationAction : SgApplicationAction
    {
        public SgSrvClientApplicationAction(SgActionName aActionName) : base(aActionName) 
        {}

        /// <summary>
        /// aSource must be a boxed int, because a direct cast is used. The session's blocks are
        /// removed while the model is still in the manager, and then the model is removed by ID.
        /// The removed model is returned.
        /// </summary>
        public override Object ExecuteExit(object aSource, Object aData)
        {
            int lSessionModelID = (int)aSource;
            SgSessionModel lModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID(lSessionModelID);            
            lModel.RemoveBlocks();
            SgSrvApplication.Application.SrvMainModel.SessionModelManager.RemoveModel(lSessionModelID);
            return lModel;
        }

        /// <summary>
        /// Returns null without doing any work.
        /// </summary>
        public override Object ExecuteFirstTime(object aSource, Object aData)
        {
            return null;
        }

        /// <summary>
        /// The server does not support pausing, so dispatching this action here always throws.
        /// </summary>
        public override Object ExecutePauseActivities(object aSource, Object aData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The server does not support resuming, so dispatching this action here always throws.
        /// </summary>
        public override Object ExecuteResumeActivities(object aSource, Object aData)
        {
            throw new NotSupportedException();
        }

        public override Object ExecuteGetIndexFile(object aSource, Object aData)
        {
            string lPathDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            // Appends a trailing backslash only when the configured value lacks one, so "D:\idx"
            // becomes "D:\idx\" and "D:\idx\" stays unchanged. An empty value gives LastIndexOf
            // -1, which equals Length - 1, so nothing is added and the path becomes the relative
            // "IndexDir.zip". A missing (null) setting throws here.
            if (lPathDir.LastIndexOf("\\") != lPathDir.Length - 1)
            {
                lPathDir += "\\";
            }
            string lPathFile = lPathDir + "IndexDir.zip";
            // If the zip is absent, nothing is queued. The method returns null on both paths, so
            // the caller gets no sign of success.
            if (File.Exists(lPathFile))
            {
                SgSearchTermModel lModel = new SgSearchTermModel(0);
                SgBlockInfoModel lBlockInfoModel = SgBlockInfoModel.CreateInstance(lPathFile, "", "", lModel);                
                lBlockInfoModel.Description = lModel.Description;
                // Unlike the check handlers, this one casts aSource directly, so a non-int source
                // throws instead of being logged. An unknown ID returns null and is skipped
                // silently.
                SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
                if (lSessionModel != null)
                {
                    SgSrvApplication.Application.Log.Write(this, "IndexDir.zip on ExecuteGetIndexFile", DxLogLevel.LOG_DEBUG);
                    // The block is put into the session's block list before the update that refers
                    // to it is queued.
                    lSessionModel.AddIntoBlockList(lBlockInfoModel);
                    lSessionModel.EnqueueUpdate(SgActionName.SESSION_GET_INDEX_FILE, lBlockInfoModel);
                }
            }
            return null;
        }

        public override Object ExecuteDeleteIndexFile(object aSource, Object aData)
        {
            return null;
        }

        /// <summary>
        /// Returns true whenever the zip exists, even if the session lookup fails or throws. It
        /// returns false only when the file is missing.
        /// </summary>
        public override Object ExecuteCheckIndexFile(object aSource, Object aData)
        {
            string lPathDir = SgSrvApplication.Application.ConfigurationReader["IndexDir"];
            if (lPathDir.LastIndexOf("\\") != lPathDir.Length - 1)
            {
                lPathDir += "\\";
            }
            string lPathFile = lPathDir + "IndexDir.zip";
            if (File.Exists(lPathFile))
            {
                int lID = 0;
                try
                {
                    // The ID is parsed from aSource.ToString(), but the lookup still casts aSource
                    // to int. For example, a string "5" parses, then the cast throws, and the
                    // catch below logs the error. A null aSource throws in ToString, which is
                    // caught the same way. An ID of 0 skips the lookup.
                    lID = int.Parse(aSource.ToString());
                    if (lID != 0)
                    {
                        SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
                        if (lSessionModel != null)
                        {                            
                            // No block is attached. The update only tells the session to delete
                            // its index file.
                            lSessionModel.EnqueueUpdate(SgActionName.SESSION_DELETE_INDEX_FILE, null);
                        } 
                    }
                }
                catch (Exception lException)
                {
                    SgSrvApplication.Application.Log.Write(this, "Exception:\n" + lException, DxLogLevel.LOG_ERROR);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows the same steps as ExecuteGetIndexFile, but reads the "ModelsIndexDir" setting,
        /// uses ModelsIndex.zip, and describes the block with a models index model.
        /// </summary>
        public override Object ExecuteGetModelsIndexFile(object aSource, Object aData)
        {
            string lPathDir = SgSrvApplication.Application.ConfigurationReader["ModelsIndexDir"];
            if (lPathDir.LastIndexOf("\\") != lPathDir.Length - 1)
            {
                lPathDir += "\\";
            }
            string lPathFile = lPathDir + "ModelsIndex.zip";
            if (File.Exists(lPathFile))
            {
                SgModelsIndexModel lModel = new SgModelsIndexModel(0);
                SgBlockInfoModel lBlockInfoModel = SgBlockInfoModel.CreateInstance(lPathFile, "", "", lModel);
                lBlockInfoModel.Description = lModel.Description;
                SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
                if (lSessionModel != null)
                {
                    SgSrvApplication.Application.Log.Write(this, "IndexDir.zip on ExecuteGetIndexFile", DxLogLevel.LOG_DEBUG);
                    lSessionModel.AddIntoBlockList(lBlockInfoModel);
                    lSessionModel.EnqueueUpdate(SgActionName.SESSION_GET_MODELS_INDEX_FILE, lBlockInfoModel);
                }
            }
            return null;
        }

        public override Object ExecuteDeleteModelsIndexFile(object aSource, Object aData)
        {
            return null;
        }

        /// <summary>
        /// Works like ExecuteCheckIndexFile for ModelsIndex.zip and enqueues the models-index
        /// delete update.
        /// </summary>
        public override Object ExecuteCheckModelsIndexFile(object aSource, Object aData)
        {
            string lPathDir = SgSrvApplication.Application.ConfigurationReader["ModelsIndexDir"];
            if (lPathDir.LastIndexOf("\\") != lPathDir.Length - 1)
            {
                lPathDir += "\\";
            }
            string lPathFile = lPathDir + "ModelsIndex.zip";
            if (File.Exists(lPathFile))
            {
                int lID = 0;
                try
                {
                    lID = int.Parse(aSource.ToString());
                    if (lID != 0)
                    {
                        SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
                        if (lSessionModel != null)
                        {
                            lSessionModel.EnqueueUpdate(SgActionName.SESSION_DELETE_MODELS_INDEX_FILE, null);
                        }
                    }
                }
                catch (Exception lException)
                {
                    SgSrvApplication.Application.Log.Write(this, "Exception:\n" + lException, DxLogLevel.LOG_ERROR);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A folder model carries the builder states in its Name, joined in the fixed order
        /// models;cubes;cubesData. For example, states A, B and C give "A;B;C", and readers must
        /// split the text in that order.
        /// </summary>
        public override Object ExecuteGetIndexesState(object aSource, Object aData)
        {
            SgSrvApplication lApplication = (SgSrvApplication)DxApplication.Application;
            SgFolderModel lFolderModel = new SgFolderModel(0);
            lFolderModel.Name = lApplication.ModelsIndexBuilder.State + ";" + lApplication.CubesIndexBuilder.State + ";" + lApplication.CubesDataIndexBuilder.State;
            return lFolderModel;
        }

        public override Object ExecuteRecreateIndexes(object aSource, Object aData)
        {
            SgSrvApplication lApplication = (SgSrvApplication)DxApplication.Application;
            // Only the cubes data index builder is asked to rebuild here.
            lApplication.CubesDataIndexBuilder.RebuildIndex();
            return null;
        }

        public override Object ExecuteGetEdition(object aSource, Object aData)
        {
            // Wraps the edition's text in a self-closing element, so an edition printing as X
            // yields "<X/>".
            return "<" + (SgSrvApplication.Application.Edition).ToString() + "/>";
        }

        public override Object ExecuteGetUpdateFile(object aSource, Object aData)
        {
            // aData must be an XmlDocument. Its root element describes the update file, and that
            // file's PathFile and Name feed the block.
            XmlDocument lXmlDocument = (XmlDocument)aData;
            SgModelUpdateFile lModelUpdateFile = new SgModelUpdateFile(lXmlDocument.DocumentElement, null);
            SgBlockInfoModel lBlockInfoModel =
                SgBlockInfoModel.CreateInstance(lModelUpdateFile.PathFile, "", "", lModelUpdateFile);
            lBlockInfoModel.Description = lModelUpdateFile.Name;            
            SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
            if (lSessionModel != null)
            {
                SgSrvApplication.Application.Log.Write(this, "MARCO PRUEBAS", DxLogLevel.LOG_DEBUG);
                lSessionModel.AddIntoBlockList(lBlockInfoModel);
                lSessionModel.EnqueueUpdate(SgActionName.SESSION_GET_UPDATE_FILE, lBlockInfoModel);
            }
            // The block model is returned even when no session matches aSource, and in that case
            // nothing is queued.
            return lBlockInfoModel;
        }

        public override Object ExecuteGetSessionModelUpdateFile(object aSource, Object aData)
        {
            // Draws random non-negative IDs until one is not used by any user model. The new
            // session therefore gets a user ID that no existing user holds.
            Random lRandom = new Random();
            int lID = 0;
            while ((((SgSrvUserModelManager)SgSrvMainModel.MainModel.UserModelManager).ContainsModelByID
                (lID = lRandom.Next())));
            SgUserModel lUserModel = new SgUserModel(lID);
            lUserModel.UserState = SgUserState.ACTIVATED;
            lUserModel.UserRoleID = SgUserRole.ROLE_CLIENT_USER;
            // The client address is read from the logical call context under "ClientIP". If that
            // entry is absent, the cast yields null and ToString throws.
            IPAddress lIP = (IPAddress)CallContext.GetData("ClientIP");
            SgSessionModel lSessionModel = SgSrvApplication.Application.SrvMainModel.SessionModelManager.CreateSessionModel(lUserModel, lIP.ToString());
            // BlockInfoModelAdd is set before the session is added to the manager. The serialized
            // session is returned, and aSource is not used.
            lSessionModel.BlockInfoModelAdd = true;
            SgSrvApplication.Application.SrvMainModel.SessionModelManager.AddModel(lSessionModel);            
            return lSessionModel.Serialize();
        }  

        public override Object ExecuteCheckCubesIndexFile(object aSource, Object aData)
        {
            // The path comes from the cubes data builder's CubesIndexZipPath rather than from a
            // configuration setting, so no separator handling is needed.
            string lPathFile = SgSrvApplication.Application.CubesDataIndexBuilder.CubesIndexZipPath; 
            if (File.Exists(lPathFile))
            {
                int lID = 0;
                try
                {
                    lID = int.Parse(aSource.ToString());
                    if (lID != 0)
                    {
                        SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
                        if (lSessionModel != null)
                        {
                            lSessionModel.EnqueueUpdate(SgActionName.SESSION_DELETE_CUBES_INDEX_FILE, null);
                        }
                    }
                }
                catch (Exception lException)
                {
                    SgSrvApplication.Application.Log.Write(this, "Exception:\n" + lException, DxLogLevel.LOG_ERROR);
                }
                return true;
            }
            return false;
        }

        public override Object ExecuteDeleteCubesIndexFile(object aSource, Object aData)
        {
            return null;
        }

        public override Object ExecuteGetCubesIndexFile(object aSource, Object aData)
        {
            string lPathFile = SgSrvApplication.Application.CubesDataIndexBuilder.CubesIndexZipPath;
            // Returns early when the zip is missing. Otherwise it continues like
            // ExecuteGetIndexFile and also ends by returning null.
            if (!File.Exists(lPathFile))
            {
                return null;
            }
            // A search term model also describes the cubes index block.
            SgSearchTermModel lModel = new SgSearchTermModel(0);
            SgBlockInfoModel lBlockInfoModel = SgBlockInfoModel.CreateInstance(lPathFile, "", "", lModel);
            lBlockInfoModel.Description = lModel.Description;
            SgSessionModel lSessionModel = (SgSessionModel)SgSrvApplication.Application.SrvMainModel.SessionModelManager.GetModelByID((int)aSource);
            if (lSessionModel != null)
            {
                SgSrvApplication.Application.Log.Write(this, "IndexDir.zip on ExecuteGetCubesIndexFile", DxLogLevel.LOG_DEBUG);
                lSessionModel.AddIntoBlockList(lBlockInfoModel);
                lSessionModel.EnqueueUpdate(SgActionName.SESSION_GET_CUBES_INDEX_FILE, lBlockInfoModel);
            }
            return null;
        }

        public override object ExecuteGetCRCsCubesIndexFile(object aSource, object aData)
        {
            SgSrvApplication lApplication = (SgSrvApplication)DxApplication.Application;
            // The cubes index file's CRCs come from the cubes data builder.
            return lApplication.CubesDataIndexBuilder.GetCRCs();
        }

        public override object ExecuteGetCRCsIndexFile(object aSource, object aData)
        {
            SgSrvApplication lApplication = (SgSrvApplication)DxApplication.Application;
            // The plain index file's CRCs come from the cubes index builder, not from the cubes
            // data builder.
            return lApplication.CubesIndexBuilder.GetCRCs();
        }

        public override object ExecuteGetCRCsModelsIndexFile(object aSource, object aData)
        {
            SgSrvApplication lApplication = (SgSrvApplication)DxApplication.Application;
            // The models index file's CRCs come from the models index builder.
            return lApplication.ModelsIndexBuilder.GetCRCs();
        }

        public override object ExecuteReloadUpdateFiles(object aSource, object aData)
        {
            // Asks the application to refill its update files. Nothing is returned.
            SgSrvApplication.Application.FillUpdateFile();
            return null;
        }
    }
}
