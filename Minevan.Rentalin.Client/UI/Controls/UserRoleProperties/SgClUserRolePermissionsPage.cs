using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.RoleWizard;

namespace Minevan.Rentalin.Client.UI.Controls.UserRoleProperties
{
	public class SgClUserRolePermissionsPage: SgClRolePermissionsWizardPage
	{
		protected SgUserRoleModel		mUserRoleModel;

		public SgClUserRolePermissionsPage(DxForm aContainerForm, SgUserRoleModel aModel) : base(new SgClRoleWizardControl(aContainerForm))
		{
			mUserRoleModel	= aModel;
			this.InitControl();
		}

		/// <summary>
		/// Fixed pixel sizes for the tab control and each list. Every group checkbox sits 4 px
		/// below its list, e.g. 328 + 4 = 332.
		/// </summary>
		private void InitControl()
		{
			//Tamaño de los tabcontrol.
			mTabControl.Width				= 377;
			mTabControl.Height				= 380;

			//Tamaño de las checked list.
			mReportsCheckedListBox.Width	= 352;
			mReportsCheckedListBox.Height	= 328;

			//Posición y tamaño de los checkbox.
			mReportsCheckBox.Top			= (mReportsCheckedListBox.Height) + 4;
			mReportsCheckBox.Width			= 352;

			//Tamaño de las checked list.
			mDataMartsCheckedListBox.Width	= 352;
			mDataMartsCheckedListBox.Height	= 328;

			//Posición y tamaño de los checkbox.
			mDataMartsCheckBox.Top			= mDataMartsCheckedListBox.Height + 4;
			mDataMartsCheckBox.Width		= 328;

			//Tamaño de las checked list.
			mDataSourceCheckedListBox.Width	= 352;
			mDataSourceCheckedListBox.Height= 328;

			//Posición y tamaño de los checkbox.
			mDataSourceCheckBox.Top			= mDataMartsCheckedListBox.Height + 4;
			mDataSourceCheckBox.Width		= 352;

			//Tamaño de las checked list.
			mAdministrationCheckedListBox.Width	= 352;
			mAdministrationCheckedListBox.Height= 328;

			//Posición y tamaño de los checkbox.
			mAdministrationCheckBox.Top		= mAdministrationCheckedListBox.Height + 4;
			mAdministrationCheckBox.Width	= 352;

			//Tamaño de las checked list.
			mRepositoriesCheckedListBox.Width	= 352;
			mRepositoriesCheckedListBox.Height	= 328;

			//Posición y tamaño de los checkbox.
			mRepositoriesCheckBox.Top		= mRepositoriesCheckedListBox.Height + 4;
			mRepositoriesCheckBox.Width		= 352;

			//Tamaño de las checked list.
			mToolsCheckedListBox.Width	= 352;
			mToolsCheckedListBox.Height	= 328;

			//Posición y tamaño de los checkbox.
			mToolsCheckBox.Top				= mToolsCheckedListBox.Height + 4;
			mToolsCheckBox.Width			= 352;

			// Order matters: the lists must be filled before the role's stored permissions can be
			// matched and checked.
			this.InitializePermissions();
			this.InitializeSelectedPermissions();
		}

		public void InitializePermissions()
		{
			this.AddPermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_REPORTS, this.ReportsCheckedListBox);
			this.AddPermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE, this.DataSourceCheckedListBox);
			this.AddPermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_TOOLS, this.ToolsCheckedListBox);
			this.AddPermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_ADMINISTRATION, this.AdministrationCheckedListBox);
			this.AddPermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_REPOSITORIES, this.RepositoriesCheckedListBox);
			this.AddPermissions(SgClUserRolePermissionManager.PERMISSION_GROUP_DATAMARTS, this.DataMartsCheckedListBox);
		}

		public void AddPermissions(int aPermissionGroup, DxCheckedListBox aCheckedListBox)
		{
			System.Collections.IList lpList = SgMainModel.MainModel.PermissionModelManager.GetPermissionsListForGroupID(aPermissionGroup);

			// The cast throws InvalidCastException unless the manager returns an ArrayList. Sort
			// uses the items' own comparison and throws InvalidOperationException if they do not
			// implement IComparable. The boxes show the items in that order.
			System.Collections.ArrayList pl = (System.Collections.ArrayList)lpList;
			pl.Sort();

			// Items are appended, so calling this again for the same box adds them a second time.
			for (int i=0; i<pl.Count; i++)
			{
				aCheckedListBox.Items.Add(pl[i]);
			}

		}

		public void InitializeSelectedPermissions()
		{
			System.Collections.IList lGroupPermissionList;

			//Obtenemos lista de asignaciones de Reportes para el Rol correspondiente
			lGroupPermissionList								= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(SgClUserRolePermissionManager.PERMISSION_GROUP_REPORTS);
			//Seleccionamos los reportes asignados
			this.InitializeSelectedPermissions(lGroupPermissionList, this.ReportsCheckedListBox);

			//Obtenemos lista de asignaciones de Fuente de Datos para el Rol correspondiente
			lGroupPermissionList								= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE);
			//Seleccionamos las fuentes de datos asignadas
			this.InitializeSelectedPermissions(lGroupPermissionList, this.DataSourceCheckedListBox);

			//Obtenemos lista de asignaciones de Tools para el Rol correspondiente
			lGroupPermissionList								= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(SgClUserRolePermissionManager.PERMISSION_GROUP_TOOLS);
			//Seleccionamos las herramientas asignadas
			this.InitializeSelectedPermissions(lGroupPermissionList, this.ToolsCheckedListBox);

			//Obtenemos lista de asignaciones de Administración para el Rol correspondiente
			lGroupPermissionList								= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(SgClUserRolePermissionManager.PERMISSION_GROUP_ADMINISTRATION);
			//Seleccionamos los elementos de administración asignados
			this.InitializeSelectedPermissions(lGroupPermissionList, this.AdministrationCheckedListBox);

			//Obtenemos lista de asignaciones de Repositorios para el Rol correspondiente
			lGroupPermissionList								= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(SgClUserRolePermissionManager.PERMISSION_GROUP_REPOSITORIES);
			//Seleccionamos los repositorios asignados
			this.InitializeSelectedPermissions(lGroupPermissionList, this.RepositoriesCheckedListBox);

			//Obtenemos lista de asignaciones de Data Marts para el Rol correspondiente
			lGroupPermissionList								= SgMainModel.MainModel.UserRolePermissionModelManager.GetUserRolePermissionsListForGroupID(SgClUserRolePermissionManager.PERMISSION_GROUP_DATAMARTS);
			//Seleccionamos los data marts asignados
			this.InitializeSelectedPermissions(lGroupPermissionList, this.DataMartsCheckedListBox);
		}

		/// <summary>
		/// Checks every list item whose ID matches an assignment for this role; entries for other
		/// roles are skipped. Items are only ever checked, never unchecked, so an empty list leaves
		/// the box as it was. A permission with several matching entries is simply checked again.
		/// </summary>
		protected void InitializeSelectedPermissions(System.Collections.IList aGroupPermissionList, DxCheckedListBox aPermissionCheckBoxList)
		{
			// foreach casts each element, so anything other than SgUserRolePermissionModel throws
			// InvalidCastException.
			foreach (SgUserRolePermissionModel lGroupPermissionModel in aGroupPermissionList)
			{
				for (int i=0; i<aPermissionCheckBoxList.Items.Count; i++)
				{
					// Assumes the box holds only SgPermissionModel items; any other item type
					// throws here.
					SgPermissionModel lmodel=(SgPermissionModel)aPermissionCheckBoxList.Items[i];

					if ((lmodel.ID == lGroupPermissionModel.PermissionId) && (mUserRoleModel.ID == lGroupPermissionModel.UserRoleId))
					{
						aPermissionCheckBoxList.SetItemChecked(i, true);
					}
				}

			}
		}

	}
}
