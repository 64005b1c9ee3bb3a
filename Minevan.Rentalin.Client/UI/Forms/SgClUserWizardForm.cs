using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Wizard dialog for a new user: overview, then the user's parameters
	/// (names, password, e-mail, state and role).
	/// </summary>
	public class SgClUserWizardForm : SgClWizardHostForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog with its user wizard.
		/// </summary>
		public SgClUserWizardForm()
		{
			Text = "Nuevo usuario";
			// The base constructor has already built the button panel. SetWizardControl places
			// this wizard in front and sets the buttons for its first page.
			mWizardControl = new SgClUserWizardControl(this);
			SetWizardControl(mWizardControl);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The user wizard; its ParametersPage holds what the user typed.
		/// </summary>
		public SgClUserWizardControl WizardControl
		{
			get { return mWizardControl; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The user wizard
		/// </summary>
		protected SgClUserWizardControl mWizardControl;

		#endregion
	}
}
