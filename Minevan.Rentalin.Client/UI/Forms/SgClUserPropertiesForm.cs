/*
 * Edits one user's parameters in a fixed-size dialog. The dialog holds a tab control with a single
 * page over the given user model. OK validates that page; if there are errors it reports them and
 * stays open, otherwise it sets OkPressed and closes. Cancel closes through its DialogResult and
 * leaves OkPressed false, so callers tell the outcomes apart by OkPressed.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.UserProperties;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties of a user (SgClUserParametersTabPage) with OK and Cancel; OK validates the page.
	/// </summary>
	public class SgClUserPropertiesForm : DxForm
	{
		#region Attributes
		protected DxIDETabControl mTabControl;
		protected SgClUserParametersTabPage mUserParametersTabPage;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructor
		public SgClUserPropertiesForm(SgUserModel aUserModel)
		{
			Text = "Propiedades de " + aUserModel.Name;
			ClientSize = new System.Drawing.Size(480, 360);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mTabControl = new DxIDETabControl(this);
			mTabControl.Dock = DockStyle.Fill;
			mUserParametersTabPage = new SgClUserParametersTabPage(mTabControl, aUserModel);
			mTabControl.TabPages.Add(mUserParametersTabPage);
			// The tab control is added before the bottom-docked panel, so the panel docks first
			// and the fill control takes the remaining space.
			Controls.Add(mTabControl);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		public SgClUserParametersTabPage UserParametersTabPage { get { return mUserParametersTabPage; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		private void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			mUserParametersTabPage.ValidateControl(lErrors);
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			mOkPressed = true;
			Close();
		}
		#endregion
	}
}
