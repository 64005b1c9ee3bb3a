/*
 * Maps each SgActionName value to a handler method through a family of abstract action classes,
 * one per area such as cubes, reports, tasks or users. SgAction stores the name given at
 * construction and bases equality, hashing and its display string on that name. Each area class
 * overrides Execute with a switch that calls the matching abstract handler, passing the caller's
 * source and data through unchanged and returning the handler's result. A concrete subclass is
 * built for one name but must implement every handler of its area, because only the stored name
 * decides which handler runs. Most area classes catch any exception, pass it to
 * DxApplication.Application.ProcessException and return null, while SgClientHelpAction and
 * SgServerAction let exceptions reach the caller.
 */
using Minevan.Core.Actions;
using System;
using Minevan.Core;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Actions
{
    /// <summary>
    /// Base of every action class below. Its only state is the action name, and subclasses supply
    /// Execute by switching on that name.
    /// </summary>
    public abstract class SgAction : IDxAction
    {
        /// <summary>
        /// Set by the constructor and read by each Execute switch to choose the handler. It is
        /// protected so subclasses read it directly. A name that a subclass's switch does not list
        /// ends up in that switch's default branch, or in no branch for the user class.
        /// </summary>
        protected SgActionName mActionName;

        /// <summary>
        /// The event's source object and payload are passed through untyped, so each handler must
        /// cast them to what it expects. The result is whatever the chosen handler returns, or null
        /// in the catching subclasses when anything throws.
        /// </summary>
        public abstract object Execute(object aSource, object aData);
        /// <summary>
        /// The name given here fixes which handler Execute dispatches to. Nothing checks that the
        /// name belongs to the subclass's area, so a mismatched name shows up only when Execute
        /// runs.
        /// </summary>
        public SgAction(SgActionName aActionName) { mActionName = aActionName; }

        /// <summary>
        /// Compares the action with an SgActionName value rather than with another action. Passing
        /// SgActionName.CubeNew to an action built with CubeNew gives true. Passing any other
        /// object, including null or a second SgAction with the same name, gives false, because the
        /// type test fails first and the unboxing cast is never reached.
        /// </summary>
        public override bool Equals(object aObject) {
            return aObject is SgActionName && mActionName == (SgActionName)aObject;
        }

        /// <summary>
        /// Uses the enum's numeric value as the hash, so every action built with the same name gets
        /// the same hash code whatever its concrete type.
        /// </summary>
        public override int GetHashCode() {
            return (int)mActionName;
        }

        /// <summary>
        /// Appends the name to the default object text. For a concrete subclass the result is its
        /// full type name followed by a space and the bracketed name, ending for example in "
        /// [CubeDelete]".
        /// </summary>
        public override string ToString() {
            return base.ToString() + " [" + mActionName + "]";
        }

        /// <summary>
        /// Returns the stored name boxed as object, so callers must cast it back to SgActionName
        /// before they can compare it or switch on it.
        /// </summary>
        public object GetName() {
            return mActionName;
        }
    }

    /// <summary>
    /// Routes the application-level names. These cover exit, first run, pausing and resuming
    /// activities, and the index, model index and cube index files with their CRC lists. They also
    /// cover recreating indexes, index state, edition, update files and reloading them.
    /// </summary>
    public abstract class SgApplicationAction : SgAction
    {
        public SgApplicationAction(SgActionName aActionName) : base(aActionName) {}

        /// <summary>
        /// The switch lists 22 names. Any other name, including one from another area, reaches the
        /// default branch, and its exception is caught below just like a handler failure.
        /// </summary>
        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ApplicationExit: return ExecuteExit(aSource, aData);
                    case SgActionName.ApplicationFirstTime: return ExecuteFirstTime(aSource, aData);
                    case SgActionName.ApplicationPauseActivities: return ExecutePauseActivities(aSource, aData);
                    case SgActionName.ApplicationResumeActivities: return ExecuteResumeActivities(aSource, aData);
                    case SgActionName.ApplicationGetIndexFile: return ExecuteGetIndexFile(aSource, aData);
                    case SgActionName.ApplicationDeleteIndexFile: return ExecuteDeleteIndexFile(aSource, aData);
                    case SgActionName.ApplicationCheckIndexFile: return ExecuteCheckIndexFile(aSource, aData);
                    case SgActionName.ApplicationGetModelsIndexFile: return ExecuteGetModelsIndexFile(aSource, aData);
                    case SgActionName.ApplicationDeleteModelsIndexFile: return ExecuteDeleteModelsIndexFile(aSource, aData);
                    case SgActionName.ApplicationCheckModelsIndexFile: return ExecuteCheckModelsIndexFile(aSource, aData);
                    case SgActionName.ApplicationRecreateIndexes: return ExecuteRecreateIndexes(aSource, aData);
                    case SgActionName.ApplicationGetIndexesState: return ExecuteGetIndexesState(aSource, aData);
                    case SgActionName.ApplicationGetEdition: return ExecuteGetEdition(aSource, aData);
                    case SgActionName.ApplicationGetUpdateFile: return ExecuteGetUpdateFile(aSource, aData);
                    case SgActionName.ApplicationGetSessionModelUpdateFile: return ExecuteGetSessionModelUpdateFile(aSource, aData);
                    case SgActionName.ApplicationDeleteCubesIndexFile: return ExecuteDeleteCubesIndexFile(aSource, aData);
                    case SgActionName.ApplicationGetCubesIndexFile: return ExecuteGetCubesIndexFile(aSource, aData);
                    case SgActionName.ApplicationCheckCubesIndexFile: return ExecuteCheckCubesIndexFile(aSource, aData);
                    case SgActionName.ApplicationGetCRCsIndexFile: return ExecuteGetCRCsIndexFile(aSource, aData);
                    case SgActionName.ApplicationGetCRCsModelsIndexFile: return ExecuteGetCRCsModelsIndexFile(aSource, aData);
                    case SgActionName.ApplicationGetCRCsCubesIndexFile: return ExecuteGetCRCsCubesIndexFile(aSource, aData);
                    case SgActionName.ApplicationReloadUpdateFiles: return ExecuteReloadUpdateFiles(aSource, aData);
                    // The message is built from the enum's name text. For example, an application
                    // action built with a report name gives "ReportOpen is not implemented yet".
                    default: throw new NotImplementedException(mActionName + " is not implemented yet");
                }
            }
            catch (Exception ex) {
                // The first argument is passed as null and only the exception is handed on, so the
                // report carries no reference to aSource or aData. What happens next depends on
                // the application object's ProcessException.
                DxApplication.Application.ProcessException(null, ex);
            }
            // Reached only after a caught exception, because every case returns directly. A caller
            // therefore gets null both for a failure and for a handler that itself returned null,
            // and cannot tell the two apart from the result.
            return null;
        }

        /// <summary>
        /// These handlers are public, unlike those of most other area classes, so code holding an
        /// SgApplicationAction can call one directly. Such a direct call skips both the switch and
        /// the exception handling in Execute.
        /// </summary>
        public abstract object ExecuteExit(object aSource, object aData);
        public abstract object ExecuteFirstTime(object aSource, object aData);
        public abstract object ExecutePauseActivities(object aSource, object aData);
        public abstract object ExecuteResumeActivities(object aSource, object aData);
        public abstract object ExecuteGetIndexFile(object aSource, object aData);
        public abstract object ExecuteDeleteIndexFile(object aSource, object aData);
        public abstract object ExecuteCheckIndexFile(object aSource, object aData);
        public abstract object ExecuteGetModelsIndexFile(object aSource, object aData);
        public abstract object ExecuteDeleteModelsIndexFile(object aSource, object aData);
        public abstract object ExecuteCheckModelsIndexFile(object aSource, object aData);
        public abstract object ExecuteRecreateIndexes(object aSource, object aData);
        public abstract object ExecuteGetIndexesState(object aSource, object aData);
        public abstract object ExecuteGetEdition(object aSource, object aData);
        public abstract object ExecuteGetUpdateFile(object aSource, object aData);
        public abstract object ExecuteGetSessionModelUpdateFile(object aSource, object aData);
        public abstract object ExecuteDeleteCubesIndexFile(object aSource, object aData);
        public abstract object ExecuteGetCubesIndexFile(object aSource, object aData);
        public abstract object ExecuteCheckCubesIndexFile(object aSource, object aData);
        public abstract object ExecuteGetCRCsIndexFile(object aSource, object aData);
        public abstract object ExecuteGetCRCsModelsIndexFile(object aSource, object aData);
        public abstract object ExecuteGetCRCsCubesIndexFile(object aSource, object aData);
        public abstract object ExecuteReloadUpdateFiles(object aSource, object aData);
    }

    /// <summary>
    /// Routes the client help names: user contents, admin contents, about, block and info provider.
    /// </summary>
    public abstract class SgClientHelpAction : SgAction
    {
        public SgClientHelpAction(SgActionName aActionName) : base(aActionName) { }

        /// <summary>
        /// Has no try block. An exception from a handler, and the NotImplementedException for an
        /// unlisted name, propagate to the caller instead of being reported and turned into null.
        /// </summary>
        public override object Execute(object aSource, object aData) {
            switch (mActionName) {
                case SgActionName.ClientHelpUserContents: return ExecuteUserContents(aSource, aData);
                case SgActionName.ClientHelpAdminContents: return ExecuteAdminContents(aSource, aData);
                case SgActionName.ClientHelpAbout: return ExecuteAbout(aSource, aData);
                case SgActionName.ClientHelpBlock: return ExecuteBlock(aSource, aData);
                case SgActionName.ClientHelpInfoProvider: return ExecuteInfoProvider(aSource, aData);
                default: throw new NotImplementedException(mActionName + " is not implemented");
            }
        }

        protected abstract object ExecuteUserContents(object aSource, object aData);
        protected abstract object ExecuteAdminContents(object aSource, object aData);
        protected abstract object ExecuteAbout(object aSource, object aData);
        protected abstract object ExecuteBlock(object aSource, object aData);
        protected abstract object ExecuteInfoProvider(object aSource, object aData);
    }

    /// <summary>
    /// Routes cube names, from creating and deleting a cube through its logical and physical forms,
    /// state and local state changes, the download window, code creation and verification.
    /// </summary>
    public abstract class SgCubeAction : SgAction
    {
        public SgCubeAction(SgActionName aActionName) : base(aActionName) { }

        /// <summary>
        /// As in the other catching classes, the whole switch sits inside the try. The default
        /// branch's NotImplementedException is therefore caught, passed to ProcessException and
        /// turned into a null result rather than escaping.
        /// </summary>
        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.CubeNew: return ExecuteNew(aSource, aData);
                    case SgActionName.CubeDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.CubeProperties: return ExecuteProperties(aSource, aData);
                    // Names and handlers do not always match word for word.
                    // CubeCreateLogicalPhysical calls ExecuteNewLogicalPhysical, and
                    // CubePropertiesNoRecreate calls ExecuteCubePropertiesNoRecreate, so follow
                    // the case labels when tracing a name.
                    case SgActionName.CubeCreateLogicalPhysical: return ExecuteNewLogicalPhysical(aSource, aData);
                    case SgActionName.CubeCreatePhysical: return ExecuteNewPhysical(aSource, aData);
                    case SgActionName.CubeGetPhysicalInformation: return ExecuteGetPhysicalInformation(aSource, aData);
                    case SgActionName.CubeGetPhysicalCube: return ExecuteGetPhysicalCube(aSource, aData);
                    case SgActionName.CubeChangeState: return ExecuteChangeState(aSource, aData);
                    case SgActionName.CubeChangeLocalState: return ExecuteChangeLocalState(aSource, aData);
                    case SgActionName.CubeShowDownloadWindow: return ExecuteShowDownloadWindow(aSource, aData);
                    case SgActionName.CubeCreateCodes: return ExecuteCreateCodes(aSource, aData);
                    case SgActionName.CubePropertiesNoRecreate: return ExecuteCubePropertiesNoRecreate(aSource, aData);
                    case SgActionName.CubeVerify: return ExecuteCubeVerify(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
        protected abstract object ExecuteNewLogicalPhysical(object aSource, object aData);
        protected abstract object ExecuteNewPhysical(object aSource, object aData);
        protected abstract object ExecuteGetPhysicalInformation(object aSource, object aData);
        protected abstract object ExecuteGetPhysicalCube(object aSource, object aData);
        protected abstract object ExecuteChangeState(object aSource, object aData);
        protected abstract object ExecuteChangeLocalState(object aSource, object aData);
        protected abstract object ExecuteShowDownloadWindow(object aSource, object aData);
        protected abstract object ExecuteCreateCodes(object aSource, object aData);
        protected abstract object ExecuteCubePropertiesNoRecreate(object aSource, object aData);
        protected abstract object ExecuteCubeVerify(object aSource, object aData);
    }

    /// <summary>
    /// Routes data mart names, including retrieving updates, saving data and creating the update
    /// XML.
    /// </summary>
    public abstract class SgDataMartAction : SgAction
    {
        public SgDataMartAction(SgActionName aActionName) : base(aActionName) { }

        /// <summary>
        /// Six names reach a handler. Any other name is reported through ProcessException and
        /// yields null.
        /// </summary>
        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.DataMartNew: return ExecuteNew(aSource, aData);
                    case SgActionName.DataMartDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.DataMartProperties: return ExecuteProperties(aSource, aData);
                    case SgActionName.DataMartRetrieveUpdates: return ExecuteRetrieveUpdates(aSource, aData);
                    case SgActionName.DataMartSaveData: return ExecuteSaveData(aSource, aData);
                    case SgActionName.DataMartCreateUpdateXML: return ExecuteCreateUpdateXML(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
        protected abstract object ExecuteRetrieveUpdates(object aSource, object aData);
        protected abstract object ExecuteSaveData(object aSource, object aData);
        protected abstract object ExecuteCreateUpdateXML(object aSource, object aData);
    }

    /// <summary>
    /// Routes only the three basic data source names: new, delete and properties.
    /// </summary>
    public abstract class SgDataSourceAction : SgAction
    {
        public SgDataSourceAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.DataSourceNew: return ExecuteNew(aSource, aData);
                    case SgActionName.DataSourceDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.DataSourceProperties: return ExecuteProperties(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
    }

    /// <summary>
    /// Folder actions use the Process prefix for their handlers instead of Execute, as do the tool,
    /// tool project, tool project file and modification classes below. Dispatch and error handling
    /// are otherwise the same as in the data source class.
    /// </summary>
    public abstract class SgFolderAction : SgAction
    {
        public SgFolderAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.FolderNew: return ProcessNew(aSource, aData);
                    case SgActionName.FolderDelete: return ProcessDelete(aSource, aData);
                    case SgActionName.FolderProperties: return ProcessProperties(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ProcessNew(object aSource, object aData);
        protected abstract object ProcessDelete(object aSource, object aData);
        protected abstract object ProcessProperties(object aSource, object aData);
    }

    /// <summary>
    /// Routes job names: new, delete, properties and three ways to run a job.
    /// </summary>
    public abstract class SgJobAction : SgAction
    {
        public SgJobAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.JobNew: return ExecuteNew(aSource, aData);
                    case SgActionName.JobDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.JobProperties: return ExecuteProperties(aSource, aData);
                    // JobExecute, JobExecuteNow and JobExecute2 each go to their own handler, so
                    // the subclass decides what separates them; nothing in this switch relates the
                    // three.
                    case SgActionName.JobExecute: return ExecuteJob(aSource, aData);
                    case SgActionName.JobExecuteNow: return ExecuteJobNow(aSource, aData);
                    case SgActionName.JobExecute2: return ExecuteJob2(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
        protected abstract object ExecuteJobNow(object aSource, object aData);
        protected abstract object ExecuteJob(object aSource, object aData);
        protected abstract object ExecuteJob2(object aSource, object aData);
    }

    /// <summary>
    /// Routes license names: checking a user session, uploading a license and checking a new user.
    /// </summary>
    public abstract class SgLicenseAction : SgAction
    {
        public SgLicenseAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.LicenseUserSessionCheck: return ExecuteUserSessionCheck(aSource, aData);
                    case SgActionName.LicenseUploadLicense: return ExecuteUploadLicense(aSource, aData);
                    case SgActionName.LicenseNewUserCheck: return ExecuteNewUserCheck(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteUserSessionCheck(object aSource, object aData);

        protected abstract object ExecuteUploadLicense(object aSource, object aData);

        protected abstract object ExecuteNewUserCheck(object aSource, object aData);
    }

    /// <summary>
    /// Routes a single name, ModelGetMainModel. Every other name is reported and gives null.
    /// </summary>
    public abstract class SgModelAction : SgAction
    {
        public SgModelAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ModelGetMainModel: return ExecuteGetMainModel(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        /// <summary>
        /// Public, like the application handlers, so it can be called directly, bypassing the catch
        /// in Execute.
        /// </summary>
        public abstract object ExecuteGetMainModel(object aSource, object aData);
    }


    /// <summary>
    /// Routes report names, including three Client names that arrange report windows and two chart
    /// creation names, so not every name handled here starts with Report.
    /// </summary>
    public abstract class SgReportAction : SgAction
    {
        public SgReportAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ReportNew: return ExecuteNewReportAction(aSource, aData);
                    case SgActionName.ReportNew2: return ExecuteNewReport2Action(aSource, aData);
                    case SgActionName.ReportUpdate: return ExecuteUpdateAction(aSource, aData);
                    case SgActionName.ReportDelete: return ExecuteDeleteAction(aSource, aData);
                    case SgActionName.ReportProperties: return ExecutePropertiesAction(aSource, aData);
                    case SgActionName.ReportOpen: return ExecuteOpenAction(aSource, aData);
                    // ClientReportTabbed, ClientReportCascade and ClientReportTile share one
                    // action class with the report names. A subclass built for one of them must
                    // still implement all twelve report handlers.
                    case SgActionName.ClientReportTabbed: return ExecuteClientReportTabbedAction(aSource, aData);
                    case SgActionName.ClientReportCascade: return ExecuteClientReportCascadeAction(aSource, aData);
                    case SgActionName.ClientReportTile: return ExecuteClientReportTileAction(aSource, aData);
                    case SgActionName.ReportCreateChart: return ExecuteClientCreateChart(aSource, aData);
                    case SgActionName.ReportCreateIndependentChart: return ExecuteClientCreateIndependentChart(aSource, aData);
                    case SgActionName.ReportCubeInfo: return ExecuteReportCubeInfo(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNewReportAction(object aSource, object aData);
        protected abstract object ExecuteNewReport2Action(object aSource, object aData);
        protected abstract object ExecuteUpdateAction(object aSource, object aData);
        protected abstract object ExecuteDeleteAction(object aSource, object aData);
        protected abstract object ExecuteOpenAction(object aSource, object aData);
        protected abstract object ExecuteClientReportTabbedAction(object aSource, object aData);
        protected abstract object ExecuteClientReportCascadeAction(object aSource, object aData);
        protected abstract object ExecuteClientReportTileAction(object aSource, object aData);
        protected abstract object ExecutePropertiesAction(object aSource, object aData);
        protected abstract object ExecuteClientCreateChart(object aSource, object aData);
        protected abstract object ExecuteClientCreateIndependentChart(object aSource, object aData);
        protected abstract object ExecuteReportCubeInfo(object aSource, object aData);
    }

    /// <summary>
    /// Routes report book names. These cover new, open, close, delete and clone, two publish
    /// variants, report style updates, and export, import and offline import.
    /// </summary>
    public abstract class SgReportBookAction : SgAction
    {
        public SgReportBookAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ReportBookNew: return ExecuteNew(aSource, aData);
                    case SgActionName.ReportBookOpen: return ExecuteOpen(aSource, aData);
                    case SgActionName.ReportBookClose: return ExecuteClose(aSource, aData);
                    case SgActionName.ReportBookDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.ReportBookPublish: return ExecutePublish(aSource, aData);
                    case SgActionName.ReportBookPublishCopy: return ExecutePublishCopy(aSource, aData);
                    case SgActionName.ReportBookClone: return ExecuteClone(aSource, aData);
                    case SgActionName.ReportBookProperties: return ExecuteProperties(aSource, aData);
                    case SgActionName.ReportBookUpdateReportStyle: return ExecuteUpdateReportStyle(aSource, aData);
                    case SgActionName.ReportBookExport: return ExecuteReportBookExport(aSource, aData);
                    case SgActionName.ReportBookImport: return ExecuteReportBookImport(aSource, aData);
                    case SgActionName.ReportBookOfflineImport: return ExecuteReportBookOfflineImport(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteOpen(object aSource, object aData);
        protected abstract object ExecuteClose(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecutePublish(object aSource, object aData);
        protected abstract object ExecutePublishCopy(object aSource, object aData);
        protected abstract object ExecuteClone(object aSource, object aData);
        protected abstract object ExecuteUpdateReportStyle(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
        protected abstract object ExecuteReportBookExport(object aSource, object aData);
        protected abstract object ExecuteReportBookImport(object aSource, object aData);
        protected abstract object ExecuteReportBookOfflineImport(object aSource, object aData);
    }

    /// <summary>
    /// Routes the three basic repository names, with the same catch and null result as the other
    /// catching classes.
    /// </summary>
    public abstract class SgRepositoryAction : SgAction
    {
        public SgRepositoryAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.RepositoryNew: return ExecuteNew(aSource, aData);
                    case SgActionName.RepositoryDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.RepositoryProperties: return ExecuteProperties(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
    }

    /// <summary>
    /// Routes two names: creating a search and running one.
    /// </summary>
    public abstract class SgSearchAction : SgAction
    {
        public SgSearchAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.SearchNew: return ExecuteNewSearch(aSource, aData);
                    case SgActionName.SearchExecute: return ExecuteSearch(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNewSearch(object aSource, object aData);
        protected abstract object ExecuteSearch(object aSource, object aData);
    }

    /// <summary>
    /// Routes server names: getting updates, first run, registering an exception, getting and
    /// removing a block, and ping.
    /// </summary>
    public abstract class SgServerAction : SgAction
    {
        public SgServerAction(SgActionName aActionName) : base(aActionName) { }

        /// <summary>
        /// Has no try block, so handler exceptions reach the caller. ServerRegisterException in
        /// particular is not wrapped in the ProcessException call that the other classes use.
        /// </summary>
        public override object Execute(object aSource, object aData) {
            switch (mActionName) {
                case SgActionName.ServerGetUpdates: return ExecuteGetUpdates(aSource, aData);
                case SgActionName.ServerFirstTime: return ExecuteFirstTime(aSource, aData);
                case SgActionName.ServerRegisterException: return ExecuteRegisterException(aSource, aData);
                case SgActionName.ServerGetBlock: return ExecuteGetBlock(aSource, aData);
                case SgActionName.ServerRemoveBlock: return ExecuteRemoveBlock(aSource, aData);
                case SgActionName.ServerPing: return ExecutePing(aSource, aData);
                // The message is only the name text, without the suffix the other classes add. For
                // example, a server action built with a user name gives just "UserLogin".
                default: throw new NotImplementedException(mActionName.ToString());
            }
        }

        protected abstract object ExecuteGetUpdates(object aSource, object aData);
        protected abstract object ExecuteFirstTime(object aSource, object aData);
        protected abstract object ExecuteRegisterException(object aSource, object aData);
        protected abstract object ExecuteGetBlock(object aSource, object aData);
        protected abstract object ExecuteRemoveBlock(object aSource, object aData);
        protected abstract object ExecutePing(object aSource, object aData);
    }

    /// <summary>
    /// Routes task names. These cover creating plain, ETL, RETL and cube tasks, deleting a task,
    /// its properties, running it three ways, and reading and archiving its history.
    /// </summary>
    public abstract class SgTaskAction : SgAction
    {
        public SgTaskAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.TaskNew: return ExecuteNew(aSource, aData);
                    case SgActionName.TaskETLNew: return ExecuteETLNew(aSource, aData);
                    case SgActionName.TaskCubeNew: return ExecuteCubeNew(aSource, aData);
                    case SgActionName.TaskDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.TaskProperties: return ExecuteProperties(aSource, aData);
                    case SgActionName.TaskExecute: return ExecuteTask(aSource, aData);
                    case SgActionName.TaskExecuteNow: return ExecuteTaskNow(aSource, aData);
                    case SgActionName.TaskRETLNew: return ExecuteRETLNew(aSource, aData);
                    case SgActionName.TaskExecute2: return ExecuteTask2(aSource, aData);
                    // TaskGetHistory dispatches to ExecuteTaskGetHisotry, and an override must use
                    // that exact identifier to compile.
                    case SgActionName.TaskGetHistory: return ExecuteTaskGetHisotry(aSource, aData);
                    case SgActionName.TaskArchiveHistory: return ExecuteTaskArchiveHistory(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteETLNew(object aSource, object aData);
        protected abstract object ExecuteRETLNew(object aSource, object aData);
        protected abstract object ExecuteCubeNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
        protected abstract object ExecuteTask(object aSource, object aData);
        protected abstract object ExecuteTaskNow(object aSource, object aData);
        protected abstract object ExecuteTask2(object aSource, object aData);
        protected abstract object ExecuteTaskGetHisotry(object aSource, object aData);
        protected abstract object ExecuteTaskArchiveHistory(object aSource, object aData);
    }

    /// <summary>
    /// Routes the basic tool names (new, delete and properties) to Process-prefixed handlers.
    /// </summary>
    public abstract class SgToolAction : SgAction
    {
        public SgToolAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ToolNew: return ProcessNew(aSource, aData);
                    case SgActionName.ToolDelete: return ProcessDelete(aSource, aData);
                    case SgActionName.ToolProperties: return ProcessProperties(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ProcessNew(object aSource, object aData);
        protected abstract object ProcessDelete(object aSource, object aData);
        protected abstract object ProcessProperties(object aSource, object aData);
    }

    /// <summary>
    /// Adds an open handler to the new, delete and properties set used for tools.
    /// </summary>
    public abstract class SgToolProjectAction : SgAction
    {
        public SgToolProjectAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ToolProjectNew: return ProcessNew(aSource, aData);
                    case SgActionName.ToolProjectDelete: return ProcessDelete(aSource, aData);
                    case SgActionName.ToolProjectProperties: return ProcessProperties(aSource, aData);
                    case SgActionName.ToolProjectOpen: return ProcessOpen(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ProcessNew(object aSource, object aData);
        protected abstract object ProcessDelete(object aSource, object aData);
        protected abstract object ProcessProperties(object aSource, object aData);
        protected abstract object ProcessOpen(object aSource, object aData);
    }

    /// <summary>
    /// Extends the tool project set with check-in and check-out of a file.
    /// </summary>
    public abstract class SgToolProjectFileAction : SgAction
    {
        public SgToolProjectFileAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ToolProjectFileNew: return ProcessNew(aSource, aData);
                    case SgActionName.ToolProjectFileDelete: return ProcessDelete(aSource, aData);
                    case SgActionName.ToolProjectFileProperties: return ProcessProperties(aSource, aData);
                    case SgActionName.ToolProjectFileOpen: return ProcessOpen(aSource, aData);
                    case SgActionName.ToolProjectFileCheckin: return ProcessCheckin(aSource, aData);
                    case SgActionName.ToolProjectFileCheckout: return ProcessCheckout(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ProcessNew(object aSource, object aData);
        protected abstract object ProcessDelete(object aSource, object aData);
        protected abstract object ProcessProperties(object aSource, object aData);
        protected abstract object ProcessOpen(object aSource, object aData);
        protected abstract object ProcessCheckin(object aSource, object aData);
        protected abstract object ProcessCheckout(object aSource, object aData);
    }

    /// <summary>
    /// Routes a single name, ToolProjectFileModificationNew. Anything else is reported and yields
    /// null.
    /// </summary>
    public abstract class SgToolProjectFileModificationAction : SgAction
    {
        public SgToolProjectFileModificationAction(SgActionName aActionName) : base(aActionName) { }

        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.ToolProjectFileModificationNew: return ProcessNew(aSource, aData);
                    default: throw new NotImplementedException(mActionName + " action is not implemented yet");
                }
            }
            catch (Exception ex) {
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ProcessNew(object aSource, object aData);
    }

    /// <summary>
    /// Routes user names: new, delete, properties, login, login validation and password change.
    /// </summary>
    public abstract class SgUserAction : SgAction
    {
        public SgUserAction(SgActionName aActionName) : base(aActionName) { }

        /// <summary>
        /// Unlike the other switches, this one has no default branch. A name that matches no case
        /// leaves the switch without an exception, nothing is passed to ProcessException, and
        /// Execute returns null.
        /// </summary>
        public override object Execute(object aSource, object aData) {
            try {
                switch (mActionName) {
                    case SgActionName.UserNew: return ExecuteNew(aSource, aData);
                    case SgActionName.UserDelete: return ExecuteDelete(aSource, aData);
                    case SgActionName.UserProperties: return ExecuteProperties(aSource, aData);
                    case SgActionName.UserLogin: return ExecuteLogin(aSource, aData);
                    case SgActionName.UserLoginValidate: return ExecuteLoginValidate(aSource, aData);
                    case SgActionName.UserChangePassword: return ExecuteChangePassword(aSource, aData);
                }
            }
            catch (Exception ex) {
                // Only handler exceptions reach this catch, since this switch has no branch that
                // throws.
                DxApplication.Application.ProcessException(null, ex);
            }
            return null;
        }

        protected abstract object ExecuteNew(object aSource, object aData);
        protected abstract object ExecuteDelete(object aSource, object aData);
        protected abstract object ExecuteProperties(object aSource, object aData);
        protected abstract object ExecuteLogin(object aSource, object aData);
        protected abstract object ExecuteLoginValidate(object aSource, object aData);
        protected abstract object ExecuteChangePassword(object aSource, object aData);
    }
}
