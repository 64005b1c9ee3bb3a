using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Wizard dialog for a new user role: overview, the role's name and description,
	/// then its permissions in six groups.
	/// </summary>
	public class SgClUserRoleWizardForm : SgClWizardHostForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog with its role wizard.
		/// </summary>
		public SgClUserRoleWizardForm()
		{
			Text = "Nuevo rol de usuario";
			// The base constructor has already built the button panel. SetWizardControl places
			// this wizard in front of it and sets the buttons for its first page.
			mWizardControl = new SgClRoleWizardControl(this);
			SetWizardControl(mWizardControl);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The role wizard; ParametersPage and RolePermissionPage hold what the user chose.
		/// </summary>
		public SgClRoleWizardControl WizardControl
		{
			get { return mWizardControl; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The role wizard
		/// </summary>
		protected SgClRoleWizardControl mWizardControl;

		#endregion
	}
}
