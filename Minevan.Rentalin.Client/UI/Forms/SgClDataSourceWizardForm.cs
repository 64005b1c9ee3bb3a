using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Data source wizard: hosts a SgClDataSourceWizardControl with "&lt; Atrás", "Siguiente &gt;", "Terminar" and
	/// "Cancelar". Each page is validated before leaving it; "Terminar" (last page) validates every page and
	/// closes with OkPressed set. The caller reads the data source from WizardControl.
	/// </summary>
	public class SgClDataSourceWizardForm : SgClWizardHostForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Wizard for a new data source.
		/// </summary>
		/// <param name="aForceDirectoryPage">Whether the folder is chosen in the wizard</param>
		/// <param name="aFolderID">Folder of the new data source when it is not chosen in the wizard</param>
		public SgClDataSourceWizardForm(bool aForceDirectoryPage, int aFolderID)
		{
			Text = "Asistente de fuentes de datos";
			Height = 480;
			// aFolderID is passed whether or not the wizard shows the folder page. The wizard
			// control decides which pages to include.
			mWizardControl = new SgClDataSourceWizardControl(this, aFolderID, aForceDirectoryPage);
			SetWizardControl(mWizardControl);
		}

		/// <summary>
		/// Wizard for the connection only (type, parameters and query), used to change the connection of
		/// an existing data source.
		/// </summary>
		/// <param name="aJustConnection">"yes"</param>
		public SgClDataSourceWizardForm(string aJustConnection)
		{
			Text = "Cambiar conexión de la fuente de datos";
			Height = 480;
			// aJustConnection is passed on unchanged. This form does not check its value.
			mWizardControl = new SgClDataSourceWizardControl(this, aJustConnection);
			SetWizardControl(mWizardControl);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The wizard control with the pages the caller reads.
		/// </summary>
		public SgClDataSourceWizardControl WizardControl
		{
			get { return mWizardControl; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The wizard control
		/// </summary>
		protected SgClDataSourceWizardControl mWizardControl;

		#endregion
	}
}
