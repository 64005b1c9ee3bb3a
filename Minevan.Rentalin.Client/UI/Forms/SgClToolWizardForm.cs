using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Wizard dialog for a new tool: overview, name and description, then the tool file
	/// and its data sources.
	/// </summary>
	public class SgClToolWizardForm : SgClWizardHostForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog with its tool wizard.
		/// </summary>
		public SgClToolWizardForm()
		{
			Text = "Nueva herramienta";
			// The base constructor has already built the button panel. SetWizardControl places
			// this wizard in front of it and sets the buttons for its first page.
			mWizardControl = new SgClToolWizardControl(this);
			SetWizardControl(mWizardControl);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The tool wizard; NameWizardPage and ParameterWizardPage hold what the user chose.
		/// </summary>
		public SgClToolWizardControl WizardControl
		{
			get { return mWizardControl; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The tool wizard
		/// </summary>
		protected SgClToolWizardControl mWizardControl;

		#endregion
	}
}
