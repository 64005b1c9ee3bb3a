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
		public SgClActionController(): base()
		{
			AddActions();
		}

		protected void AddActions()
		{
			// A commented-out line registers an action class that is left out of the build (see the csproj)
			// until its job area brings it in.

			// Start: InitializeMainModel, ShowFirstForm (the log-in) and its OK button
			AddAction(new SgClModelAction(SgActionName.ModelGetMainModel));
			AddAction(new SgClUserAction(SgActionName.UserLogin));
			AddAction(new SgClUserAction(SgActionName.UserLoginValidate));

			// Application Menu
			AddAction(new SgClApplicationAction(Rentalin.Common.Actions.SgActionName.ApplicationExit));
			
			// Actions client views
			AddAction(new SgClClientViewAction(Rentalin.Common.Actions.SgActionName.ClientViewReports));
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
			// AddAction(new SgClRepositoryAction(Rentalin.Common.Actions.SgActionName.RepositoryNew));
			// AddAction(new SgClRepositoryAction(Rentalin.Common.Actions.SgActionName.RepositoryNewCopy));
			// AddAction(new SgClRepositoryAction(Rentalin.Common.Actions.SgActionName.RepositoryModify));

			// Datasource Actions
			// AddAction(new SgClDataSourceAction(Rentalin.Common.Actions.SgActionName.DataSourceModify));
			// AddAction(new SgClDataSourceAction(Rentalin.Common.Actions.SgActionName.DataSourceToggleBlock));
			// AddAction(new SgClDataSourceAction(Rentalin.Common.Actions.SgActionName.DataSourceNew));


			// Data Mart Actions
			// AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartNew));
			// AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartNewCopy));
			// AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartModify));
			// AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartModifyValues));
			// AddAction(new SgClDataMartAction(Rentalin.Common.Actions.SgActionName.DataMartModifyVisibility));

			// Folder Actions
			// AddAction(new SgClFolderAction(Rentalin.Common.Actions.SgActionName.FolderAdd));
			// AddAction(new SgClFolderAction(Rentalin.Common.Actions.SgActionName.FolderDelete));
			// AddAction(new SgClFolderAction(Rentalin.Common.Actions.SgActionName.FolderModify));

			// ReportBook Actions
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookExport));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookImport));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookSchedule));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookNewEditBook));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookNewEditLink));
            // AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookNewEditProcedure));
            // AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookNewEditLoopProcedure));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookModify));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookModifySs));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookViewReports));
			// AddAction(new SgClReportBookAction(Rentalin.Common.Actions.SgActionName.ReportBookDelete));

			// Report Action
            // AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportRun));
			// AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportModify));
			// AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportViewDesign));
			// AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportModifySs));
			// AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportForceCubeReprocess));
			// AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportForceCubeExist));
            // AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportDelete));
            // AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportModifyWarehouses));
            // AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportViewTuning));
            // AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportViewGraphics));
            // AddAction(new SgClReportAction(Rentalin.Common.Actions.SgActionName.ReportViewHistory));

            //Jobs
            // AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobLaunchNow));
            // AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobEnqueue));
            // AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobAbort));
            // AddAction(new SgClJobAction(Rentalin.Common.Actions.SgActionName.JobGetStatus));
			// Task (Actividades Administrativas) Actions
			// AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskBackup));
			// AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskRestore));
			// AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskRestart));
			// AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskSchedule));
			// AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskStandAloneMode));
			// AddAction(new SgClTaskAction(Rentalin.Common.Actions.SgActionName.TaskPauseActivities));

			// User Actions
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserAdd));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserDelete));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserModify));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserAssignToRole));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserUnassignFromRole));
			AddAction(new SgClUserAction(Rentalin.Common.Actions.SgActionName.UserChangeACD));

			// UserRole Actions
			// AddAction(new SgClUserRoleAction(Rentalin.Common.Actions.SgActionName.UserRoleCreate));
			// AddAction(new SgClUserRoleAction(Rentalin.Common.Actions.SgActionName.UserRoleDelete));
			// AddAction(new SgClUserRoleAction(Rentalin.Common.Actions.SgActionName.UserRoleModify));

			// Tools
			// AddAction(new SgClToolProjectAction(Rentalin.Common.Actions.SgActionName.ToolProjectNew));
			// AddAction(new SgClToolProjectAction(Rentalin.Common.Actions.SgActionName.ToolProjectDelete));

            // AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileCreateFolder));
            // AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileRenameFolder));
            // AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileRenameFile));
            // AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileDelete));
			// AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileOpen));
			// AddAction(new SgClToolProjectFileAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileCreateEmptyFile));

			// AddAction(new SgClToolProjectFileModificationAction(Rentalin.Common.Actions.SgActionName.ToolProjectFileSave));

			// Cubes
			// AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeReprocess));
			// AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeReprocessNoBackup));
			// AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeRestoreFromBackup));
			// AddAction(new SgClCubeAction(Rentalin.Common.Actions.SgActionName.CubeVersionViewCubeBrowser));

			// Key Actions
			AddAction(new SgClLicenseAction(Rentalin.Common.Actions.SgActionName.LicenseAddKeys));

			// Tool Actions
            // AddAction(new SgClToolAction(Rentalin.Common.Actions.SgActionName.ToolExecuteFile));
			// AddAction(new SgClToolAction(Rentalin.Common.Actions.SgActionName.ToolOpenDesignFile));

            // Search Actions
            AddAction(new SgClSearchAction(SgActionName.SearchAll));
            AddAction(new SgClSearchAction(SgActionName.SearchModel));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationGetIndexFilesState));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationRecreateIndexFiles));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationGetIndexFile));
            AddAction(new SgClApplicationAction(SgActionName.ApplicationDeleteIndexFile));

        }

		public override object ExecuteAction(object aSource, object aActionName, object aData)
		{
			return GetActionByName(aActionName).Execute(aSource, aData);
		}

	}
}
