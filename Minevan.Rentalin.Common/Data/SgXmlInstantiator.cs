/*
 * Registers string names against model types for a base XML instantiator. The constructor fills
 * the registry once the base constructor has finished, by calling AddTypes. Each call to Add pairs
 * one name with one concrete type, and subclasses can change the set by overriding AddTypes.
 */
using System;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Descripción breve de SgXmlInstantiator.
	/// </summary>
	public class SgXmlInstantiator : DxXmlInstantiator {

		/// <summary>
		/// Constructor
		/// </summary>
		public SgXmlInstantiator() : base() {
			// AddTypes is virtual, so a subclass override runs here, before that subclass's own
			// constructor body has run.
			this.AddTypes();
		}


		/// <summary>
		/// Registers all common types, mainly all major model types.
		/// </summary>
		protected virtual void AddTypes() {
			//Model
			this.Add("SgModelUpdate", typeof(SgModelUpdate));
			// Most names drop the type's Sg prefix and Model suffix, so "Folder" stands for
			// SgFolderModel; the entry above keeps its full type name.
			this.Add("Folder", typeof(SgFolderModel));
			this.Add("ReportBook", typeof(SgReportBookModel));
			this.Add("Report", typeof(SgReportModel));
			//ToolFile
			this.Add("ToolFileContent", typeof(SgToolFileContent));

			// The list type is registered under its own class name.
			this.Add("DxXmlSerializableArrayList", typeof(DxXmlSerializableArrayList));

			this.Add("DataSource", typeof(SgDataSourceModel));
			this.Add("DataMart", typeof(SgDataMartModel));
			this.Add("Tool", typeof(SgToolModel));
			this.Add("ToolProject", typeof(SgToolProjectModel));
			
			this.Add("ToolProjectFile", typeof(SgToolProjectFileModel));
			this.Add("ToolProjectFileModification", typeof(SgToolProjectFileModificationModel));
			this.Add("User", typeof(SgUserModel));
			this.Add("Task", typeof(SgTaskModel));
			this.Add("ETLTask", typeof(SgETLTaskModel));
			this.Add("RETLTask", typeof(SgRETLTaskModel));
			this.Add("CubeTask", typeof(SgCubeTaskModel));
			this.Add("Job", typeof(SgJobModel));
			this.Add("Cube", typeof(SgCubeModel));
			this.Add("Repository", typeof(SgRepositoryModel));
			this.Add("History", typeof(SgHistoryModel));
			this.Add("License", typeof(SgLicenseModel));
			this.Add("UserRole", typeof(SgUserRoleModel));
			this.Add("UserRolePermission", typeof(SgUserRolePermissionModel));
			this.Add("UserRolePermissionGroup", typeof(SgUserRolePermissionGroupModel));
			this.Add("DataMartUpdate", typeof(SgDataMartUpdateModel));
			this.Add("BlockInfo", typeof(SgBlockInfoModel));
			this.Add("DataBuffer", typeof(SgDataBufferModel));
			this.Add("PhysicalCubeInfo", typeof(SgPhysicalCubeInfoModel));
			this.Add("Result", typeof(SgResultModel));
			this.Add("TaskHistory", typeof(SgTaskHistoryModel));
			this.Add("DataMartParameter", typeof(SgDataMartParameterModel));
			this.Add("CubeParameter", typeof(SgCubeParameterModel));
			this.Add("ReportParameter", typeof(SgReportParameterModel));
			
			// These names pair with the wrapper types SgStringModel and SgBoolModel, not
			// System.String or System.Boolean.
			this.Add("String", typeof(SgStringModel));
			this.Add("Bool", typeof(SgBoolModel));
		}
	}
}
