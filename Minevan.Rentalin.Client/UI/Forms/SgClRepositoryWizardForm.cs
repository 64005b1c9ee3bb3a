using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Repository wizard: hosts a SgClRepositoryWizardControl with "&lt; Atrás", "Siguiente &gt;", "Terminar" and
	/// "Cancelar". Each page is validated before leaving it; "Terminar" (last page) validates every page and
	/// closes with OkPressed set. The caller reads the repository from WizardControl.
	/// </summary>
	public class SgClRepositoryWizardForm : SgClWizardHostForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Wizard for a new repository in aFolderModel.
		/// </summary>
		public SgClRepositoryWizardForm(SgFolderModel aFolderModel)
		{
			Text = "Asistente de repositorios";
			// Only the height is set; the width is left as the host form sets it.
			Height = 480;
			mWizardControl = new SgClRepositoryWizardControl(this, aFolderModel);
			// The host form gets the same instance that WizardControl returns, so the caller reads
			// the repository from the control that ran the pages.
			SetWizardControl(mWizardControl);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The wizard control with the pages the caller reads.
		/// </summary>
		public SgClRepositoryWizardControl WizardControl
		{
			get { return mWizardControl; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The wizard control
		/// </summary>
		protected SgClRepositoryWizardControl mWizardControl;

		#endregion
	}
}
