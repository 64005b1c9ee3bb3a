using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.UserRoleProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties dialog of a user role: name and description, then the role's permissions.
	/// </summary>
	public class SgClUserRolePropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for the given role.
		/// </summary>
		public SgClUserRolePropertiesForm(SgUserRoleModel aModel)
		{
			// aModel must not be null; its Name is read for the title.
			Text = "Propiedades del rol " + aModel.Name;
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aModel);
			// The access level is hidden; this page edits only the name and description.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			// Added second; its checked permissions are read back through
			// UserRolePermissionsTabPage.
			mUserRolePermissionsTabPage = new SgClUserRolePermissionsTabPage(mTabControl, aModel);
			AddTabPage(mUserRolePermissionsTabPage);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The general tab page (name and description).
		/// </summary>
		public SgClGeneralTabPage GeneralTabPage
		{
			get { return mGeneralTabPage; }
		}

		/// <summary>
		/// The permissions tab page; its PermissionsPage holds the checked permissions.
		/// </summary>
		public SgClUserRolePermissionsTabPage UserRolePermissionsTabPage
		{
			get { return mUserRolePermissionsTabPage; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The general tab page
		/// </summary>
		protected SgClGeneralTabPage mGeneralTabPage;

		/// <summary>
		/// The permissions tab page
		/// </summary>
		protected SgClUserRolePermissionsTabPage mUserRolePermissionsTabPage;

		#endregion
	}
}
