using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Dialog hosting a wizard control over a "&lt; Atrás"/"Siguiente &gt;"/"Terminar"/"Cancelar"
	/// button panel. "Siguiente &gt;" validates the page shown; "Terminar" validates every page,
	/// sets OkPressed and closes the dialog.
	/// </summary>
	public class SgClWizardHostForm : DxForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog with its button panel; subclasses add their wizard with SetWizardControl.
		/// </summary>
		public SgClWizardHostForm()
		{
			InitControl();
		}

		/// <summary>
		/// Builds the button panel.
		/// </summary>
		private void InitControl()
		{
			Width = 640;
			Height = 460;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			// The panel exists before any wizard. Until SetWizardControl runs,
			// mHostedWizardControl is null, and the button handlers must not fire.
			mButtonPanel = new DxButtonPanel(this, false, false, false, true, true, true, true, false, null, false, null, false, null, false, null);
			mButtonPanel.BackButton.Click += new EventHandler(ProcessBackButtonClick);
			mButtonPanel.NextButton.Click += new EventHandler(ProcessNextButtonClick);
			mButtonPanel.FinishButton.Click += new EventHandler(ProcessFinishButtonClick);
			// Cancel has a handler rather than a button DialogResult, so OkPressed is cleared
			// explicitly.
			mButtonPanel.CancelButton.Click += new EventHandler(ProcessCancelButtonClick);
			Controls.Add(mButtonPanel);
		}

		/// <summary>
		/// Places the wizard control above the button panel.
		/// </summary>
		protected void SetWizardControl(SgClWizardControl aWizardControl)
		{
			// Call once from the subclass constructor. Each call adds the control and subscribes
			// to its page changes again.
			mHostedWizardControl = aWizardControl;
			Controls.Add(aWizardControl);
			// Puts the wizard in front of controls added earlier, such as the button panel.
			aWizardControl.BringToFront();
			aWizardControl.SelectedPageChanged += new EventHandler(ProcessSelectedPageChanged);
			// Sets the buttons for the page already selected, without waiting for a page change.
			UpdateButtons();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Whether the dialog was closed with "Terminar" and its pages were valid.
		/// </summary>
		public bool OkPressed
		{
			get { return mOkPressed; }
		}

		/// <summary>
		/// The navigation button panel.
		/// </summary>
		public DxButtonPanel ButtonPanel
		{
			get { return mButtonPanel; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Validates a page; the errors found are shown.
		/// </summary>
		/// <returns>true when the page is valid</returns>
		protected bool ValidatePage(DxWizardPage aPage)
		{
			ArrayList lErrorControls = new ArrayList();
			aPage.ValidateControl(lErrorControls);
			// An empty list means the page is valid; otherwise all of the page's errors are shown
			// in one message.
			if (lErrorControls.Count == 0)
				return true;
			ShowValidationErrorMessageBox(lErrorControls);
			return false;
		}

		/// <summary>
		/// Enables "Atrás" past the first page, "Siguiente" before the last and "Terminar" on the last.
		/// </summary>
		protected void UpdateButtons()
		{
			int lIndex = mHostedWizardControl.SelectedPageIndex;
			int lLast = mHostedWizardControl.Pages.Count - 1;
			mButtonPanel.BackButton.Enabled = lIndex > 0;
			mButtonPanel.NextButton.Enabled = lIndex < lLast;
			mButtonPanel.FinishButton.Enabled = lIndex == lLast;
			// Enter presses Siguiente on earlier pages and Terminar on the last one. On the last
			// page, Enter therefore validates every page instead of advancing.
			AcceptButton = lIndex == lLast ? mButtonPanel.FinishButton : mButtonPanel.NextButton;
		}

		#endregion

		#region Event handling methods

		private void ProcessSelectedPageChanged(object aSender, EventArgs aEventArgs)
		{
			UpdateButtons();
		}

		/// <summary>
		/// "Atrás": shows the previous page.
		/// </summary>
		protected void ProcessBackButtonClick(object aSender, EventArgs aEventArgs)
		{
			// There is no lower bound check; this relies on Atrás being disabled on the first
			// page.
			mHostedWizardControl.SelectedPageIndex = mHostedWizardControl.SelectedPageIndex - 1;
		}

		/// <summary>
		/// "Siguiente": shows the next page when the current one is valid.
		/// </summary>
		protected void ProcessNextButtonClick(object aSender, EventArgs aEventArgs)
		{
			// Only the shown page is checked before moving on; going back never validates.
			if (!ValidatePage(mHostedWizardControl.SelectedPage))
				return;
			mHostedWizardControl.SelectedPageIndex = mHostedWizardControl.SelectedPageIndex + 1;
		}

		/// <summary>
		/// "Terminar": closes with OkPressed set when every page is valid.
		/// </summary>
		protected virtual void ProcessFinishButtonClick(object aSender, EventArgs aEventArgs)
		{
			// Loops over a copy, so a change to Pages while validating does not break the
			// enumeration.
			foreach (DxWizardPage lPage in new ArrayList(mHostedWizardControl.Pages))
			{
				// Stops at the first invalid page: its errors are shown, it is selected, and later
				// pages are not checked.
				if (!ValidatePage(lPage))
				{
					mHostedWizardControl.SelectedPageIndex = mHostedWizardControl.Pages.IndexOf(lPage);
					return;
				}
			}
			// Both are set. On a modal dialog, setting DialogResult alone would already close it;
			// Close() also covers a dialog shown modelessly.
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

		#endregion

		#region Attributes

		/// <summary>
		/// The wizard shown by the dialog
		/// </summary>
		protected SgClWizardControl mHostedWizardControl;

		/// <summary>
		/// Navigation button panel
		/// </summary>
		protected DxButtonPanel mButtonPanel;

		/// <summary>
		/// Whether "Terminar" closed the dialog
		/// </summary>
		protected bool mOkPressed = false;

		#endregion
	}
}
