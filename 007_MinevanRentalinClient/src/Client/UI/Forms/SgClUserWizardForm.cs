using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// New-user wizard (SgClUserWizardControl) with Back, Next, Finish and Cancel; Finish validates the current page.
	/// </summary>
	public class SgClUserWizardForm : DxForm
	{
		#region Attributes
		protected SgClUserWizardControl mWizardControl;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructor
		public SgClUserWizardForm()
		{
			Text = "Nuevo usuario";
			ClientSize = new System.Drawing.Size(560, 400);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mWizardControl = new SgClUserWizardControl(this);
			mWizardControl.Dock = DockStyle.Fill;
			mWizardControl.SelectedPageChanged += new EventHandler(ProcessSelectedPageChanged);
			Controls.Add(mWizardControl);

			mButtonPanel = new DxButtonPanel(this, false, false, false, true, true, true, true, false, null, false, null, false, null, false, null);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.BackButton.Click += new EventHandler(ProcessBackClick);
			mButtonPanel.NextButton.Click += new EventHandler(ProcessNextClick);
			mButtonPanel.FinishButton.Click += new EventHandler(ProcessFinishClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
			ProcessSelectedPageChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Properties
		public SgClUserWizardControl WizardControl { get { return mWizardControl; } }

		/// <summary>Whether the wizard was finished.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		private void ProcessSelectedPageChanged(object aSource, EventArgs aEvent)
		{
			mButtonPanel.BackButton.Enabled = mWizardControl.SelectedPageIndex > 0;
			mButtonPanel.NextButton.Enabled = mWizardControl.SelectedPageIndex < mWizardControl.Pages.Count - 1;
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
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			mOkPressed = true;
			Close();
		}
		#endregion
	}
}
