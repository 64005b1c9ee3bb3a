using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ReportBookProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties of a report book: general page and parameters page, with OK and Cancel; OK validates the pages.
	/// </summary>
	public class SgClReportBookPropertiesForm : DxForm
	{
		#region Attributes
		protected DxIDETabControl mTabControl;
		protected SgClGeneralTabPage mGeneralTabPage;
		protected SgClReportBookParametersTabPage mReportBookParametersTabPage;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructor
		public SgClReportBookPropertiesForm(SgReportBookModel aReportBookModel)
		{
			// A null book model throws here, before any control is built.
			Text = "Propiedades de " + aReportBookModel.Name;
			ClientSize = new System.Drawing.Size(460, 360);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mTabControl = new DxIDETabControl(this);
			mTabControl.Dock = DockStyle.Fill;
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aReportBookModel);
			// the level changes by publishing or copying the book, not here
			mGeneralTabPage.AccessLevelEnabled = false;
			mTabControl.TabPages.Add(mGeneralTabPage);
			// The parameters page is added second and is never validated in ProcessOkClick, so its
			// values are accepted as entered.
			mReportBookParametersTabPage = new SgClReportBookParametersTabPage(mTabControl, aReportBookModel);
			mTabControl.TabPages.Add(mReportBookParametersTabPage);
			Controls.Add(mTabControl);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkClick);
			// Cancel closes through DialogResult without running ProcessOkClick, so OkPressed
			// stays false.
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		public SgClReportBookParametersTabPage ReportBookParametersTabPage { get { return mReportBookParametersTabPage; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		/// <summary>
		/// Validates the general page (a disabled page is not edited, so not validated) and closes.
		/// </summary>
		protected void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			// With the general page disabled, the list stays empty and OK always succeeds.
			if (mGeneralTabPage.Enabled)
				mGeneralTabPage.ValidateControl(lErrors);
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			mOkPressed = true;
			// No DialogResult is set, so ShowDialog returns Cancel. Callers must read OkPressed.
			Close();
		}
		#endregion
	}
}
