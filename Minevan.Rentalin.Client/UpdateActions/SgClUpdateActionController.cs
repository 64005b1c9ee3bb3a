/*
 * Routes update messages from the server to client-side handlers. The constructor fills the base
 * controller's action table with one handler object per SgActionName, grouped by the kind of model
 * each one refreshes. ExecuteUpdate later looks a handler up by the update's ActionName and runs
 * it on the update's Model. The lookup works from the registered names, so an action name that
 * arrives without a matching AddAction call here fails at run time rather than at compile time.
 */
using System;

using Minevan.Core.Actions;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	/// <summary>
	/// Keeps its handlers in the lookup table held by DxActionController; they are added in the
	/// constructor and then looked up by ExecuteUpdate.
	/// </summary>
	public class SgClUpdateActionController: DxActionController
	{
		/// <summary>
		/// Registration runs here so that an instance can serve ExecuteUpdate as soon as it is
		/// constructed.
		/// </summary>
		public SgClUpdateActionController()
		{
			AddActions();
		}

		/// <summary>
		/// Each handler object is built with the action name it answers to, so one class such as
		/// SgClUpdateReportBookAction is registered once for every name it handles. Supporting a
		/// new server update means adding one line here that pairs the name with its handler class.
		/// </summary>
		protected void AddActions()
		{
			// Folder
			AddAction(new SgClUpdateFolderAction(SgActionName.FolderAdded));
			AddAction(new SgClUpdateFolderAction(SgActionName.FolderUpdated));
			AddAction(new SgClUpdateFolderAction(SgActionName.FolderRemoved));

			// Reportbook
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookAdded));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookUpdated));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookRemoved));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookCopied));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookMoved));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookLocked));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookUnlocked));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookToolChanged));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookToolProjectChanged));
			AddAction(new SgClUpdateReportBookAction(SgActionName.ReportBookUpdateReportStyle));

			// Tool
			AddAction(new SgClUpdateToolAction(SgActionName.ToolAdded));
			AddAction(new SgClUpdateToolAction(SgActionName.ToolUpdated));

			// ToolProject
			AddAction(new SgClUpdateToolProjectAction(SgActionName.ToolProjectUpdated));
			AddAction(new SgClUpdateToolProjectAction(SgActionName.ToolProjectNew));

			// ToolProjectFile
			AddAction(new SgClUpdateToolProjectFileAction(SgActionName.ToolProjectFileAdded));
			AddAction(new SgClUpdateToolProjectFileAction(SgActionName.ToolProjectFileRemoved));
			AddAction(new SgClUpdateToolProjectFileAction(SgActionName.ToolProjectFileUpdated));
			AddAction(new SgClUpdateToolProjectFileAction(SgActionName.ToolProjectFileCheckin));
			AddAction(new SgClUpdateToolProjectFileAction(SgActionName.ToolProjectFileCheckout));
			// ToolProjectFileModificationUpdated is the one name in this group that gets its own
			// handler class instead of SgClUpdateToolProjectFileAction.
			AddAction(new SgClUpdateToolProjectFileModificationAction(SgActionName.ToolProjectFileModificationUpdated));

			// Report
			AddAction(new SgClUpdateReportAction(SgActionName.ReportAdded));
			AddAction(new SgClUpdateReportAction(SgActionName.ReportRemoved));
			AddAction(new SgClUpdateReportAction(SgActionName.ReportUpdated));

			// DataSource
			AddAction(new SgClUpdateDataSourceAction(SgActionName.DataSourceAdded));
			AddAction(new SgClUpdateDataSourceAction(SgActionName.DataSourceUpdated));
			AddAction(new SgClUpdateDataSourceAction(SgActionName.DataSourceRemoved));

			// User
			AddAction(new SgClUpdateUserAction(SgActionName.UserAdded));
			AddAction(new SgClUpdateUserAction(SgActionName.UserRemoved));
			AddAction(new SgClUpdateUserAction(SgActionName.UserUpdated));

			// Repository
			AddAction(new SgClUpdateRepositoryAction(SgActionName.RepositoryAdded));
			AddAction(new SgClUpdateRepositoryAction(SgActionName.RepositoryUpdated));
			AddAction(new SgClUpdateRepositoryAction(SgActionName.RepositoryRemoved));

			// Job
			AddAction(new SgClUpdateJobAction(SgActionName.JobAdded));
			AddAction(new SgClUpdateJobAction(SgActionName.JobRemoved));
			AddAction(new SgClUpdateJobAction(SgActionName.JobUpdated));

			// Task
			AddAction(new SgClUpdateTaskAction(SgActionName.TaskAdded));
			AddAction(new SgClUpdateTaskAction(SgActionName.TaskRemoved));
			AddAction(new SgClUpdateTaskAction(SgActionName.TaskUpdated));
			AddAction(new SgClUpdateTaskAction(SgActionName.TaskFinished));

			// Cube
			AddAction(new SgClUpdateCubeAction(SgActionName.CubeAdded));
			AddAction(new SgClUpdateCubeAction(SgActionName.CubeDropped));
			AddAction(new SgClUpdateCubeAction(SgActionName.CubeRemoved));
			AddAction(new SgClUpdateCubeAction(SgActionName.CubeUpdated));
			AddAction(new SgClUpdateCubeAction(SgActionName.CubeSaved));
			AddAction(new SgClUpdateCubeAction(SgActionName.CubeTotalized));
		
			#region DataMart
			AddAction(new SgClUpdateDataMartAction(SgActionName.DataMartUpdated));
			AddAction(new SgClUpdateDataMartAction(SgActionName.DataMartAdded));
			AddAction(new SgClUpdateDataMartAction(SgActionName.DataMartRemoved));
			#endregion

			// UserRole
			AddAction(new SgClUpdateUserRoleAction(SgActionName.UserRoleAdded));
			AddAction(new SgClUpdateUserRoleAction(SgActionName.UserRoleRemoved));
			AddAction(new SgClUpdateUserRoleAction(SgActionName.UserRoleUpdated));

			// UserRolePermission
			AddAction(new SgClUpdateUserRolePermissionAction(SgActionName.UserRolePermissionAdded));
			AddAction(new SgClUpdateUserRolePermissionAction(SgActionName.UserRolePermissionRemoved));

			// Application
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationExit));
			// These application-level names go to SgClUpdateApplicationAction, which reacts to
			// connection loss and to index or update file transfers instead of refreshing a model.
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationGetUpdateFile));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationFirstTime));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationPauseActivity));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationResumeActivity));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationGetIndexFile));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationDeleteIndexFile));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationGetModelsIndexFile));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationDeleteModelsIndexFile));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationDeleteCubesIndexFile));
			AddAction(new SgClUpdateApplicationAction(SgActionName.ApplicationGetCubesIndexFile));
		}

		/// <summary>
		/// Returns null for any input, so a caller that needs the handler's result must go through
		/// ExecuteUpdate.
		/// </summary>
		public override Object ExecuteAction(Object aSource, Object aActionName, Object aData)
		{
			// This method isn't being used because the update process needs to have a synchronous
			// return value
			return null;
		}

		/// <summary>
		/// Runs the handler registered for aUpdate.ActionName with aUpdate.Model as its data and
		/// hands back whatever that handler returns, which is null for the application actions. For
		/// example, an update named ReportBookLocked reaches the SgClUpdateReportBookAction that
		/// was built with that name.
		/// </summary>
		public Object ExecuteUpdate(SgModelUpdate aUpdate)
		{
			IDxAction lUpdateAction = GetActionByName(aUpdate.ActionName);

			// Logging comes before the null check, so an unknown action name is still recorded
			// before the exception is thrown.
			DxApplication.Application.Log.Write(this, "Update action to execute: " + aUpdate.ActionName, DxLogLevel.Hig);
			if (lUpdateAction == null)
			{
				// An unregistered name is raised as an exception to the caller instead of being
				// silently ignored.
				throw new NotImplementedException("Action " + aUpdate.ActionName + " not found");
			}
			return lUpdateAction.Execute(this, aUpdate.Model);
		}
	}
}
