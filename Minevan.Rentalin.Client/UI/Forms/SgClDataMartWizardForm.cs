/*
 * Hosts the data mart wizard control for a folder above a button panel, enabling Back, Next and
 * Finish from the selected page index. Back and Next step the index by one. Finish collects the
 * validation errors of every page into a single list, and the form closes with OkPressed true only
 * when the error box does not stop it. Cancel closes through the button's DialogResult and leaves
 * OkPressed false.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// New data mart wizard (SgClDataMartWizardControl) with Back, Next, Finish and Cancel; Finish (on the last page, the later pages build their panels when shown) validates the pages.
	/// </summary>
	public class SgClDataMartWizardForm : DxForm
	{
		#region Attributes
		protected SgClDataMartWizardControl mWizardControl;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructor
		public SgClDataMartWizardForm(SgFolderModel aFolderModel)
		{
			Text = "Nuevo módulo de información";
			ClientSize = new System.Drawing.Size(640, 440);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mWizardControl = new SgClDataMartWizardControl(this, aFolderModel);
			mWizardControl.Dock = DockStyle.Fill;
			// Each SelectedPageChanged event re-runs ProcessSelectedPageChanged so the button
			// states follow the wizard.
			mWizardControl.SelectedPageChanged += new EventHandler(ProcessSelectedPageChanged);
			Controls.Add(mWizardControl);

			mButtonPanel = new DxButtonPanel(this, false, false, false, true, true, true, true, false, null, false, null, false, null, false, null);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.BackButton.Click += new EventHandler(ProcessBackClick);
			mButtonPanel.NextButton.Click += new EventHandler(ProcessNextClick);
			mButtonPanel.FinishButton.Click += new EventHandler(ProcessFinishClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
			// Run once directly so the buttons reflect the starting page before any change event.
			ProcessSelectedPageChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Properties
		public SgClDataMartWizardControl DataMartWizardControl { get { return mWizardControl; } }

		public DxButtonPanel ButtonPanel { get { return mButtonPanel; } }

		/// <summary>Whether the wizard was finished.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		private void ProcessSelectedPageChanged(object aSource, EventArgs aEvent)
		{
			mButtonPanel.BackButton.Enabled = mWizardControl.SelectedPageIndex > 0;
			// Next is enabled below the last index, and Finish exactly when Next is not; with a
			// single page, Back and Next are off and Finish is on.
			mButtonPanel.NextButton.Enabled = mWizardControl.SelectedPageIndex < mWizardControl.Pages.Count - 1;
			mButtonPanel.FinishButton.Enabled = !mButtonPanel.NextButton.Enabled;
		}

		private void ProcessBackClick(object aSource, EventArgs aEvent)
		{
			mWizardControl.SelectedPageIndex--;
		}

		private void ProcessNextClick(object aSource, EventArgs aEvent)
		{
			mWizardControl.SelectedPageIndex++;
		}

		private void ProcessFinishClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			foreach (DxWizardPage lPage in mWizardControl.Pages)
				lPage.ValidateControl(lErrors);
			// When this returns true the form stays open and OkPressed stays false, so the user
			// can correct the pages.
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			mOkPressed = true;
			Close();
		}
		#endregion
	}
}
