/*
 * Shows a fixed-size dialog with three tab pages built over the same report model and a button
 * panel docked at the bottom. OK validates the general page only when its name box is enabled,
 * shows any errors and returns without closing while ShowValidationErrorMessageBox reports them;
 * otherwise it sets the OK flag and closes. Cancel closes through its dialog result and leaves the
 * flag false, so callers read OkPressed after the dialog closes.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ReportProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties of a report: general page, data-source page and additional properties, with OK and Cancel;
	/// OK validates the general page.
	/// </summary>
	public class SgClReportPropertiesForm : DxForm
	{
		#region Attributes
		protected DxIDETabControl mTabControl;
		protected SgClReportGeneralTabPage mReportGeneralTabPage;
		protected SgClReportParametersTabPage mReportParametersTabPage;
		protected SgClReportParamsTabPage mReportParamsTabPage;
		protected DxButtonPanel mButtonPanel;
		/// <summary>
		/// Set only by ProcessOkClick after validation passes; Cancel leaves it false.
		/// </summary>
		protected bool mOkPressed;
		#endregion

		#region Constructor
		public SgClReportPropertiesForm(SgReportModel aReportModel)
		{
			Text = "Propiedades de " + aReportModel.Name;
			ClientSize = new System.Drawing.Size(500, 420);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			// Added to Controls before the bottom-docked button panel, so the Fill dock takes only
			// the space the panel leaves.
			mTabControl = new DxIDETabControl(this);
			mTabControl.Dock = DockStyle.Fill;
			mReportGeneralTabPage = new SgClReportGeneralTabPage(mTabControl, aReportModel);
			// the level follows the report book's
			mReportGeneralTabPage.AccessLevelEnabled = false;
			mTabControl.TabPages.Add(mReportGeneralTabPage);
			mReportParametersTabPage = new SgClReportParametersTabPage(mTabControl, aReportModel);
			mTabControl.TabPages.Add(mReportParametersTabPage);
			mReportParamsTabPage = new SgClReportParamsTabPage(mTabControl, aReportModel);
			mTabControl.TabPages.Add(mReportParamsTabPage);
			Controls.Add(mTabControl);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			// OK is handled in code instead of through a DialogResult, so a failed validation can
			// keep the dialog open.
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		public SgClReportGeneralTabPage ReportGeneralTabPage { get { return mReportGeneralTabPage; } }

		public SgClReportParametersTabPage ReportParametersTabPage { get { return mReportParametersTabPage; } }

		public SgClReportParamsTabPage ReportParamsTabPage { get { return mReportParamsTabPage; } }

		public DxButtonPanel ButtonPanel { get { return mButtonPanel; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		protected void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			// When the name box is disabled no validation of the general page runs at all, and OK
			// then always gets an empty error list.
			if (mReportGeneralTabPage.NameTextBox.Enabled)
				mReportGeneralTabPage.ValidateControl(lErrors);
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			// Set before Close so the caller sees true once the dialog has closed.
			mOkPressed = true;
			Close();
		}
		#endregion
	}
}
