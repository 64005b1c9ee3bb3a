/*
 * Answers permission questions for the current user, using the main model's user, role and
 * role-permission managers. UserHasPermission grants everything outside the enterprise edition.
 * Otherwise it resolves the user's role and checks for a role-permission record that matches the
 * role ID and the permission ID. UserHasAnyRoleGroupPermission checks whether any permission
 * record in a group belongs to the current user's role. The enum numbers the individual
 * permissions and the static ints number the groups.
 */
using System.Collections;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Managers
{
	/// <summary>
	/// Summary description for SgClUserRolePermissionManager.
	/// </summary>
	public class SgClUserRolePermissionManager
	{
		// NOTE: atentar-me nos ID dos permissoes nas Admin Frm ao trocar ID no DB
		public enum Permission
		{
			/// <summary>
			/// Each member's value is the permission's numeric ID, starting at 1 and running
			/// without gaps to 64.
			/// </summary>
			ReportBookCreate = 1,
			ReportBookPublish = 2,
			ReportBookProperties = 3,
			ReportBookOpen = 4,
			ReportBookCreateReport = 5,
			ReportBookDeleteReport = 6,
			ReportBookReportProperties = 7,
			ReportBookCreateFolder = 8,
			ReportBookCloseReport = 9,
			ReportBookCloneToPrivateReport = 10,
			ReportBookFolderProperties = 11,
			ReportBookDelete = 12,
			ReportBookDeleteFolder = 13,
			ReportBookOpenReport = 14,
			ReportBookSave = 15,
			ReportBookSaveReport = 16,
			DataSourceNew = 17,
			DataSourceProperties = 18,
			DataSourceFolderNew = 19,
			DataSourceDeleteFolder = 20,
			DataSourceFolderProperties = 21,
			DataSourceDelete = 22,
			ToolNewProject = 23,
			ToolProjectFileOpen = 24,
			ToolProjectFileCheckout = 25,
			ToolProjectFileCheckin = 26,
			ToolProjectFileProperties = 27,
			RepositoryNew = 28,
			RepositoryDelete = 29,
			RepositoryPropesties = 30,
			RepositoryFolderNew = 31,
			RepositoryDeleteFolder = 32,
			RepositoryFolderProperties = 33,
			DataMartNew = 34,
			DataMartDelete = 35,
			DataMartProperties = 36,
			DataMartFolderNew = 37,
			DataMartFolderDelete = 38,
			DataMartFolderProperties = 39,
			DataMartJobNew = 40,
			DataMartJobProperties = 41,
			DataMartJobTaskNew = 42,
			DataMartJobTaskDelete = 43,
			DataMartJobTaskProperties = 44,
			DataMartCubeNew = 45,
			DataMartCubeDelete = 46,
			DataMartCubeProperties = 47,
			AdministrationUserNew = 48,
			AdministrationUserDelete = 49,
			AdministrationUserProperties = 50,
			AdministrationRoleNew = 51,
			AdministrationRoleDelete = 52,
			AdministrationRoleProperties = 53,
			ToolToolNew = 54,
			ToolToolProperties = 55,
			JobExecuteNow = 56,
			TaskExecuteNow = 57,
			AdministrationLicenseUpload = 58,
			DataMartJobDelete = 59,
			TaskShowHistory = 60,
			ReportBookShowCubeDownload = 61,
			ReportBookExport = 62,
			ReportBookImport = 63,
			ReportBookOfflineImport = 64,

			// Other spellings used by the callers
			ProjectManagerNewProject = ToolNewProject,
			/// <summary>
			/// The aliases reuse the numbers of earlier members, for example ToolProjectFileAdopt
			/// is 25, the same as ToolProjectFileCheckout. Converting 25 back to a name may
			/// therefore give either name.
			/// </summary>
			ToolProjectFileAdopt = ToolProjectFileCheckout,
			ToolProjectFileRelease = ToolProjectFileCheckin,
			JobModelExecute = JobExecuteNow,
			TaskModelExecute = TaskExecuteNow
		}

		/// <summary>
		/// These group numbers are the values passed to UserHasAnyRoleGroupPermission.
		/// </summary>
		static public int PERMISSION_GROUP_REPORTS				= 1;
		static public int PERMISSION_GROUP_DATA_SOURCE			= 2;
		static public int PERMISSION_GROUP_TOOLS				= 3;
		static public int PERMISSION_GROUP_ADMINISTRATION		= 4;
		static public int PERMISSION_GROUP_REPOSITORIES			= 5;
		static public int PERMISSION_GROUP_DATAMARTS			= 6;

		public SgClUserRolePermissionManager()
		{
		}

		/// <summary>
		/// Takes a permission model rather than the enum and matches on its ID.
		/// </summary>
		static public bool UserHasPermission( SgPermissionModel aPermission )
			{
			// In any edition other than enterprise, every permission check succeeds.
			if (SgClApplication.Application.Edition != SgEdition.EnterpriseEdition)
				return true;

			// This instance only serves as the log source for the error below.
			SgClUserRolePermissionManager loManager = new SgClUserRolePermissionManager();
			int loCurrentUserId = SgClApplication.Application.SessionModel.UserID;
			SgUserModel loCurrentUserModel = (SgUserModel) SgMainModel.MainModel.UserModelManager.GetModelByID(loCurrentUserId);
			SgUserRoleModel loCurrentUserRoleModel = (SgUserRoleModel) SgMainModel.MainModel.UserRoleModelManager.GetModelByID(loCurrentUserModel.UserRoleID);

			if (loCurrentUserRoleModel == null)
				{
				SgClApplication.Application.Log.Write(
					loManager,
					"Security error. The current user does not have any valid ROLE.",
					DxLogLevel.Error
				);
				// A user whose role cannot be found is denied every permission.
				return false;
				}
		
			// The existence of any record for this role and permission pair is the whole test,
			// since the record's contents are not inspected.
			SgUserRolePermissionModel loUserRolePermissionModel
				= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionModelForRoleIDAndPermissionID(
						loCurrentUserRoleModel.ID,
						aPermission.ID
					);
			
			if (loUserRolePermissionModel == null)
				return false;

			return true;
			}
		
		/// <summary>
		/// Unlike UserHasPermission, this has no edition check, and it takes the user from
		/// CurrentUser rather than from the session's user ID.
		/// </summary>
		static public bool UserHasAnyRoleGroupPermission(int aUserRolePermissionGroupID)
			{
			IList loUserRolePermissionList = SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(aUserRolePermissionGroupID);
			
			SgUserModel aCurrentUserModel = SgClApplication.Application.CurrentUser;
			
			// Returns true at the first record whose role matches the user's role. An empty group
			// list gives false.
			foreach (SgUserRolePermissionModel loUserRolePermission in loUserRolePermissionList)
				{
				if (aCurrentUserModel.UserRoleID == loUserRolePermission.UserRoleId)
					return true;				
				}
			
			return false;
			}	
	}
}
