using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Repository wizard: hosts a SgClRepositoryWizardControl with "&lt; Atrás", "Siguiente &gt;", "Terminar" and
	/// "Cancelar". Each page is validated before leaving it; "Terminar" (last page) validates every page and
	/// closes with OkPressed set. The caller reads the repository from WizardControl.
	/// </summary>
	public class SgClRepositoryWizardForm : DxForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Wizard for a new repository in aFolderModel.
		/// </summary>
		public SgClRepositoryWizardForm(SgFolderModel aFolderModel)
		{
			InitForm();
			mWizardControl = new SgClRepositoryWizardControl(this, aFolderModel);
			InitControl();
		}

		/// <summary>
		/// Sets up the form.
		/// </summary>
		private void InitForm()
		{
			Text = "Asistente de repositorios";
			Width = 640;
			Height = 480;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Adds the wizard control and the button panel.
		/// </summary>
		private void InitControl()
		{
			Controls.Add(mWizardControl);

			mButtonPanel = new DxButtonPanel(this, false, false, false, true, true, true, true, false, null, false, null, false, null, false, null);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.BackButton.Click += new EventHandler(ProcessBackButtonClick);
			mButtonPanel.NextButton.Click += new EventHandler(ProcessNextButtonClick);
			mButtonPanel.FinishButton.Click += new EventHandler(ProcessFinishButtonClick);
			mButtonPanel.CancelButton.Click += new EventHandler(ProcessCancelButtonClick);
			Controls.Add(mButtonPanel);

			mWizardControl.SelectedPageChanged += new EventHandler(ProcessSelectedPageChanged);
			UpdateButtons();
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

		/// <summary>
		/// The button panel (Atrás, Siguiente, Terminar, Cancelar).
		/// </summary>
		public DxButtonPanel ButtonPanel
		{
			get { return mButtonPanel; }
		}

		/// <summary>
		/// Whether the wizard was closed with "Terminar".
		/// </summary>
		public bool OkPressed
		{
			get { return mOkPressed; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Validates a page and shows its errors.
		/// </summary>
		/// <returns>true when the page is valid</returns>
		protected bool ValidatePage(DxWizardPage aPage)
		{
			ArrayList lErrorControls = new ArrayList();
			aPage.ValidateControl(lErrorControls);
			if (lErrorControls.Count == 0)
				return true;
			if (mWizardControl.SelectedPage != aPage)
				mWizardControl.SelectedPageIndex = mWizardControl.Pages.IndexOf(aPage);
			ShowValidationErrorMessageBox(lErrorControls);
			return false;
		}

		/// <summary>
		/// Enables the buttons for the page shown: "Terminar" only on the last page.
		/// </summary>
		protected void UpdateButtons()
		{
			int lIndex = mWizardControl.SelectedPageIndex;
			int lLast = mWizardControl.Pages.Count - 1;
			mButtonPanel.BackButton.Enabled = lIndex > 0;
			mButtonPanel.NextButton.Enabled = lIndex < lLast;
			mButtonPanel.FinishButton.Enabled = lIndex == lLast;
			AcceptButton = lIndex < lLast ? mButtonPanel.NextButton : mButtonPanel.FinishButton;
		}

		#endregion

		#region Event handling methods

		/// <summary>
		/// "&lt; Atrás": shows the previous page.
		/// </summary>
		protected void ProcessBackButtonClick(object aSender, EventArgs aEventArgs)
		{
			mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex - 1;
		}

		/// <summary>
		/// "Siguiente &gt;": validates the page shown, then shows the next one.
		/// </summary>
		protected void ProcessNextButtonClick(object aSender, EventArgs aEventArgs)
		{
			if (!ValidatePage(mWizardControl.SelectedPage))
				return;
			mWizardControl.SelectedPageIndex = mWizardControl.SelectedPageIndex + 1;
			UpdateButtons();
		}

		/// <summary>
		/// "Terminar": validates every page, then closes with OkPressed set.
		/// </summary>
		protected void ProcessFinishButtonClick(object aSender, EventArgs aEventArgs)
		{
			foreach (DxWizardPage lPage in new ArrayList(mWizardControl.Pages))
			{
				if (!ValidatePage(lPage))
					return;
			}
			mOkPressed = true;
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// "Cancelar": closes without OkPressed.
		/// </summary>
		protected void ProcessCancelButtonClick(object aSender, EventArgs aEventArgs)
		{
			mOkPressed = false;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Keeps the buttons in step with the page shown.
		/// </summary>
		protected void ProcessSelectedPageChanged(object aSender, EventArgs aEventArgs)
		{
			UpdateButtons();
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The wizard control
		/// </summary>
		protected SgClRepositoryWizardControl mWizardControl;

		/// <summary>
		/// Atrás/Siguiente/Terminar/Cancelar button panel
		/// </summary>
		protected DxButtonPanel mButtonPanel;

		/// <summary>
		/// Whether "Terminar" closed the wizard
		/// </summary>
		protected bool mOkPressed = false;

		#endregion
	}
}
