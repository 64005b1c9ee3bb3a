using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Name and description of a new report book (SgClGeneralTabPage) with OK and Cancel; OK validates the page.
	/// </summary>
	public class SgClReportBookForm : DxForm
	{
		#region Attributes
		protected SgActionName mActionName;
		protected SgReportBookModel mReportBookModel;
		protected DxIDETabControl mTabControl;
		protected SgClGeneralTabPage mGeneralTabPage;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates the form for the action that opens it (ConfigureNewReportBook) over the book it fills.
		/// </summary>
		public SgClReportBookForm(SgActionName aActionName, SgReportBookModel aReportBookModel)
		{
			// Both values are kept in protected fields. This class does not read them again after
			// the constructor.
			mActionName = aActionName;
			mReportBookModel = aReportBookModel;

			// The title is always the new-book title, whatever aActionName is.
			Text = "Nuevo libro de reportes";
			ClientSize = new System.Drawing.Size(460, 330);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mTabControl = new DxIDETabControl(this);
			mTabControl.Dock = DockStyle.Fill;
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aReportBookModel);
			// The access level is hidden on this page.
			mGeneralTabPage.ShowAccessLevel = false;
			mTabControl.TabPages.Add(mGeneralTabPage);
			Controls.Add(mTabControl);

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		/// <summary>The page holding the name and description typed.</summary>
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		/// <summary>
		/// Validates the page (the name is mandatory) and closes.
		/// </summary>
		protected void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			mGeneralTabPage.ValidateControl(lErrors);
			// A true result means the errors were shown. The form then stays open and OkPressed
			// stays false.
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			mOkPressed = true;
			// No DialogResult is set, so ShowDialog returns Cancel. Callers must read OkPressed.
			Close();
		}
		#endregion
	}
}
