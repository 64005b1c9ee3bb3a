/*
 * Hosts a role permissions page in an IDE tab titled for permissions, built from the role model
 * given to the constructor. The page lists the permissions of each group and checks those assigned
 * to this role.
 */
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Client.UI.Controls.UserRoleProperties
{
	/// <summary>
	/// Contenedor de los permisos del rol de usuario.
	/// </summary>
	public class SgClUserRolePermissionsTabPage: DxIDETabPage
	{
		protected SgUserRoleModel				mUserRoleModel;
		protected SgClUserRolePermissionsPage	mPermissionsPage;

		public SgClUserRolePermissionsTabPage(DxIDETabControl aTabControl, SgUserRoleModel aModel) : base(aTabControl)
		{
			mUserRoleModel	= aModel;
			this.InitControl();
		}

		private void InitControl()
		{
			this.Title	= "Permisos";
			this.InitParametersPanel(mUserRoleModel);
		}

		private void InitParametersPanel(SgUserRoleModel aModel)
		{
			// Drops any earlier page first, so rebuilding replaces it rather than adding a second
			// page to the tab.
			this.Controls.Remove(mPermissionsPage);
			mPermissionsPage	= new SgClUserRolePermissionsPage(this.ContainerForm, aModel);
			mUserRoleModel		= aModel;
			this.Controls.Add(mPermissionsPage);
		}
		
		public SgClUserRolePermissionsPage PermissionsPage
		{
			get
			{
				return mPermissionsPage;
			}
		}
	}
}
