/*
 * Runs a three-page wizard for creating a user role: overview, name and permissions, at indices 0,
 * 1 and 2. The permissions page gets six checked lists, each filled with the sorted permissions of
 * one permission group. On each page change, the typed name becomes a caption on the permissions
 * page. Past the name page, the name is also checked against every existing role, and a clash
 * returns the user to the name page.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls.RoleWizard;

using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClRoleWizardControl : SgClWizardControl
	{
		#region Protected Attributes.

		protected SgClNameDescriptionWizardPage mParametersPage;
		protected SgClOverviewWizardPage mOverviewPage;
		protected SgClRolePermissionsWizardPage mRolePermissionPage;
		/// <summary>
		/// Caption prefix: with the name "Auditor", the permissions page shows "Nombre del rol :
		/// Auditor".
		/// </summary>
		private string mText = "Nombre del rol : ";
		#endregion Protected Attributes.

		#region Constructor.

		public SgClRoleWizardControl( DxForm aContainerForm ) : base( aContainerForm )
		{
			this.InitControl();

		}

		#endregion Constructor.

		#region Private Methods.

		/// <summary>
		/// The call order fixes the page indices used in OnSelectedPageChanged.
		/// </summary>
		private void InitControl()
		{
			this.InitOverviewPage();
			this.InitParametersPage();
			this.InitRolePermissionPage();
		}

		private void InitOverviewPage()
		{
			string lOverviewText = "Este es el asistente que le guiará durante el proceso de creación de roles" +
				" para " + SgClApplication.Application.Name.Replace("Console","") + "\r\n\r\n" +
				"Presione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, " + 
				"\"Terminar\" cuando desee finalizar la creación del rol de usuario o \"Cancelar\" para abandonar este " +
				"asistente en cualquier instante.";

			this.mOverviewPage = new SgClOverviewWizardPage( this, lOverviewText );
			this.mOverviewPage.Title = "Asistente de roles";
			this.mOverviewPage.Description = "Asistente para la creación de roles";
			this.AddPage( mOverviewPage );
		}

		private void InitParametersPage()
		{
			this.mParametersPage = new SgClNameDescriptionWizardPage( this );
			this.mParametersPage.Title = "Asistente de roles - Nombre del rol";
			this.mParametersPage.Description = "Introduzca el nombre del rol";
			this.AddPage( mParametersPage );
		}

		private void InitRolePermissionPage()
		{
			mRolePermissionPage = new SgClRolePermissionsWizardPage( this );
			mRolePermissionPage.Title = "Asistente de roles - Permisos del rol";
			mRolePermissionPage.Description = "Seleccione los permisos del rol";

			// Each group ID is paired with the list box for that group on the permissions page.
			AddPermissions( SgClUserRolePermissionManager.PERMISSION_GROUP_REPORTS ,mRolePermissionPage.ReportsCheckedListBox );
			AddPermissions( SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE ,mRolePermissionPage.DataSourceCheckedListBox );
			AddPermissions( SgClUserRolePermissionManager.PERMISSION_GROUP_TOOLS ,mRolePermissionPage.ToolsCheckedListBox );
			AddPermissions( SgClUserRolePermissionManager.PERMISSION_GROUP_ADMINISTRATION ,mRolePermissionPage.AdministrationCheckedListBox );
			AddPermissions( SgClUserRolePermissionManager.PERMISSION_GROUP_REPOSITORIES ,mRolePermissionPage.RepositoriesCheckedListBox );
			AddPermissions( SgClUserRolePermissionManager.PERMISSION_GROUP_DATAMARTS ,mRolePermissionPage.DataMartsCheckedListBox );
			this.AddPage( mRolePermissionPage );
		}
		
		/// <summary>
		/// Casts the manager's list to ArrayList, which throws InvalidCastException for any other
		/// IList type. It then sorts the list using each element's default comparison, which throws
		/// InvalidOperationException if the elements cannot be compared. Finally, it adds each
		/// permission object to the list box in sorted order.
		/// </summary>
		protected void AddPermissions( int aPermissionGroup, DxCheckedListBox aCheckedListBox )
		{
			IList lPermissionList = SgMainModel.MainModel.PermissionModelManager.
				GetPermissionsListForGroupID( aPermissionGroup );
			
			System.Collections.ArrayList lPermissionArray = ( System.Collections.ArrayList ) lPermissionList;
			lPermissionArray.Sort();

			for( int i = 0;i < lPermissionArray.Count; i++ )
			{
				aCheckedListBox.Items.Add( lPermissionArray[ i ] );
			}
		}
		#endregion Private Methods.

		#region Public Properties.

		public SgClNameDescriptionWizardPage ParametersPage 
		{
			get	{ return this.mParametersPage; }
		}

		public SgClRolePermissionsWizardPage RolePermissionPage 
		{
			get { return this.mRolePermissionPage; }
		}

		#endregion Public Properties.


		/// <summary>
		/// Unlike the repository wizard, this checks names against all roles, not those of one
		/// folder. The name is trimmed and compared case-sensitively; the first match shows a
		/// message and selects index 1, the name page. The null check skips all of this until both
		/// pages have been created.
		/// </summary>
		protected override void OnSelectedPageChanged( EventArgs aEvent )
		{
			if( mParametersPage != null && mRolePermissionPage != null)
			{
				mRolePermissionPage.NameCreation = mText + this.mParametersPage.NameTextBox.Text.Trim();
				if( this.SelectedPageIndex > 1)
				{
					foreach( SgUserRoleModel lUserRoleModel in SgMainModel.MainModel.UserRoleModelManager.GetModels())
					{
						if ( lUserRoleModel.Name.Equals(this.mParametersPage.NameTextBox.Text.Trim()))
						{
							MessageBox.Show("No se puede crear el rol de usuario con el nombre de " + lUserRoleModel.Name + ". " +
								"Ya existe un rol de usuario\ncon el mismo nombre","Erro al crear rol de usuario",MessageBoxButtons.OK);
							this.SelectedPageIndex = 1;
							break;
						}
					}
				}
			}
			base.OnSelectedPageChanged (aEvent);
		}
	}
}
