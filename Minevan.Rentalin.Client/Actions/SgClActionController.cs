/*
 * Builds the client's table of action handlers and sends each named action to the handler
 * registered for it. The constructor fills the table through the base AddAction, one object per
 * action name, before the controller is used. Most handler classes are created several times with
 * different names, and each instance picks its behaviour from the name it was given;
 * SgClClientViewAction, for example, switches on that name. ExecuteAction looks a handler up with
 * the base GetActionByName and calls its Execute, so dispatch works only for names registered
 * here.
 */
using System;
using Minevan.Core.Actions;
using Minevan.Rentalin.Common.Actions;


namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Summary description for SgClActionController.
	/// </summary>
	public class SgClActionController: DxActionController
	{
		/// <summary>
		/// Registration runs in the constructor, so every handler is already in the table by the
		/// time ExecuteAction can be called on a new controller.
		/// </summary>
		public SgClActionController(): base()
		{
			AddActions();
		}

		/// <summary>
		/// Each call adds one handler object bound to one action name; lines are grouped by
		/// feature, and a handler class usually appears once per name it serves, not once per
		/// class.
		/// </summary>
		protected void AddActions()
		{
			// Start: InitializeMainModel, ShowFirstForm (the log-in) and its OK button
			AddAction(new SgClModelAction(SgActionName.ModelGetMainModel));
			// SgClUserAction serves both the login names here and the user-management names
			// further down, so one class's Execute has to handle both groups.
			AddAction(new SgClUserAction(SgActionName.UserLogin));
			AddAction(new SgClUserAction(SgActionName.UserLoginValidate));

			// Application Menu
			AddAction(new SgClApplicationAction(Rentalin.Common.Actions.SgActionName.ApplicationExit));
			
			// Actions client views
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewReports));
			// Each view name gets its own SgClClientViewAction, and that class's Execute has a
			// case for exactly these six names; a new view name added here without a matching case
			// there throws NotImplementedException when dispatched.
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewDataSources));
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewRepositories));
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewDataMarts));
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewTools));
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewAdministration));

			// Window Actions
			AddAction(new SgClWindowAction(Rentalin.Common.Actions.SgActionName.ClientWindowClose));
			AddAction(new SgClWindowAction(Rentalin.Common.Actions.SgActionName.ClientWindowCloseAll));
			AddAction(new SgClWindowAction(Rentalin.Common.Actions.SgActionName.ClientWindowSelect));
			AddAction(new SgClWindowAction(Rentalin.Common.Actions.SgActionName.WindowsTileVertical));

			// Help Actions
			AddAction(new SgClClientHelpAction(Rentalin.Common.Actions.SgActionName.ClientHelpUserContents));
			AddAction(new SgClClientHelpAction(Rentalin.Common.Actions.SgActionName.ClientHelpAdminContents));
			AddAction(new SgClClientHelpAction(Rentalin.Common.Actions.SgActionName.ClientHelpAbout));
			AddAction(new SgClClientHelpAction(Rentalin.Common.Actions.SgActionName.ClientHelpInfoProvider));

			// TreeReportDefault
			AddAction(new SgClTreeReportDefaultAction());
		
			// Repository Actions
			AddAction(new SgClRepositoryAction(Rentalin.Common.Actions.SgActionName.RepositoryNew));
			AddAction(new SgClRepositoryAction(Rentalin.Common.Actions.SgActionName.RepositoryDelete));
			AddAction(new SgClRepositoryAction(Rentalin.Common.Actions.SgActionName.RepositoryProperties));

			// Datasource Actions
			AddAction(new SgClDataSourceAction(Rentalin.Common.Actions.SgActionName.DataSourceNew));
			AddAction(new SgClDataSourceAction(Rentalin.Common.Actions.SgActionName.DataSourceDelete));
			AddAction(new SgClDataSourceAction(Rentalin.Common.Actions.SgActionName.DataSourceProperties));


			// Data Mart Actions
			AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartNew));
			AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartProperties));
			AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartDelete));
			AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartSaveData));
			AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartCreateUpdateXML));

			// Folder Actions
			AddAction(new SgClFolderAction(SgActionName.FolderNew));
			AddAction(new SgClFolderAction(SgActionName.FolderDelete));
			AddAction(new SgClFolderAction(SgActionName.FolderProperties));

			// ReportBook Actions
			AddAction(new SgClReportBookAction(SgActionName.ReportBookNew));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookOpen));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookClose));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookDelete));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookPublish));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookPublishCopy));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookClone));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookProperties));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookUpdateReportStyle));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookExport));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookImport));
			AddAction(new SgClReportBookAction(SgActionName.ReportBookOfflineImport));

			// Report Actions
			AddAction(new SgClReportAction(SgActionName.ReportNew));
			AddAction(new SgClReportAction(SgActionName.ReportNew2));
			AddAction(new SgClReportAction(SgActionName.ReportUpdate));
			AddAction(new SgClReportAction(SgActionName.ReportDelete));
			AddAction(new SgClReportAction(SgActionName.ReportProperties));
			AddAction(new SgClReportAction(SgActionName.ReportOpen));
			// The tabbed, cascade and tile layout names are handled by the same SgClReportAction
			// class as report creation and editing, so that class has to tell them apart by name.
			AddAction(new SgClReportAction(SgActionName.ClientReportTabbed));
			AddAction(new SgClReportAction(SgActionName.ClientReportCascade));
			AddAction(new SgClReportAction(SgActionName.ClientReportTile));
			AddAction(new SgClReportAction(SgActionName.ReportCreateChart));
			AddAction(new SgClReportAction(SgActionName.ReportCreateIndependentChart));
			AddAction(new SgClReportAction(SgActionName.ReportCubeInfo));

            //Jobs
            AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobNew));
            AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobProperties));
            AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobDelete));
            AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobExecuteNow));
			// Task (Actividades Administrativas) Actions
			AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskNew));
			AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskProperties));
			AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskDelete));
			AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskExecuteNow));
			AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskCubeNew));
			AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskGetHistory));

			// User Actions
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserNew));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserDelete));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserProperties));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserChangePassword));

			// UserRole Actions
			AddAction(new SgClUserRoleAction(Rentalin.Common.Actions.SgActionName.UserRoleNew));
			AddAction(new SgClUserRoleAction(Rentalin.Common.Actions.SgActionName.UserRoleDelete));
			AddAction(new SgClUserRoleAction(Rentalin.Common.Actions.SgActionName.UserRoleProperties));

			// Tools
			AddAction(new SgClToolProjectAction(Rentalin.Common.Actions.SgActionName.ToolProjectNew));
			AddAction(new SgClToolProjectAction(Rentalin.Common.Actions.SgActionName.ToolProjectDelete));
			AddAction(new SgClToolProjectAction(Rentalin.Common.Actions.SgActionName.ToolProjectProperties));

			AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileNew));
			AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileDelete));
			AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileOpen));
			AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileCheckout));
			AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileCheckin));
			AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileProperties));

			// Modification handling gets its own class, separate from the project and project-file
			// handlers above, even though the three groups share the tool-project prefix.
			AddAction(new SgClToolProjectFileModificationAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileModificationNew));

			// Cubes
			AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeNew));
			AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeProperties));
			AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeDelete));
			AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeShowDownloadWindow));

			// Key Actions
			AddAction(new SgClLicenseAction(Rentalin.Common.Actions.SgActionName.LicenseAddKeys));

			// Tool Actions
			AddAction(new SgClToolAction(Rentalin.Common.Actions.SgActionName.ToolNew));
			AddAction(new SgClToolAction(Rentalin.Common.Actions.SgActionName.ToolDelete));
			AddAction(new SgClToolAction(Rentalin.Common.Actions.SgActionName.ToolProperties));

            // Search Actions
            AddAction(new SgClSearchAction(SgActionName.SearchAll));
            AddAction(new SgClSearchAction(SgActionName.SearchModel));
            // The index-file names are registered to SgClApplicationAction, the same class as
            // ApplicationExit; each registration is a separate instance bound to its own name.
            AddAction(new SgClApplicationAction(SgActionName.ApplicationGetIndexFilesState));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationRecreateIndexFiles));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationGetIndexFile));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationDeleteIndexFile));

        }

		/// <summary>
		/// Passes aSource and aData through unchanged and returns whatever the handler returns; the
		/// view toggles, for example, return null.
		/// </summary>
		public override object ExecuteAction(object aSource, object aActionName, object aData)
		{
			return GetActionByName(aActionName).Execute(aSource, aData);
		}

	}
}
