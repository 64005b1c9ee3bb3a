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
	/// Name and description of a new folder (NewFolder) or of an existing one (FolderProperties), with OK and Cancel;
	/// OK validates the page. The access level is the parent's and is not changed here.
	/// </summary>
	public class SgClFolderForm : DxForm
	{
		#region Attributes
		protected SgActionName mActionName;
		protected DxIDETabControl mTabControl;
		protected SgClGeneralTabPage mGeneralTabPage;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructor
		public SgClFolderForm(SgActionName aActionName, SgFolderModel aFolderModel)
		{
			mActionName = aActionName;

			// Any action other than FolderProperties gets the new-folder title. The model's Name
			// is read only for FolderProperties.
			Text = aActionName == SgActionName.FolderProperties ? "Propiedades de " + aFolderModel.Name : "Nueva carpeta";
			ClientSize = new System.Drawing.Size(460, 300);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mTabControl = new DxIDETabControl(this);
			mTabControl.Dock = DockStyle.Fill;
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aFolderModel);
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
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		/// <summary>The OK/Cancel panel (its OK button is disabled for system folders).</summary>
		public DxButtonPanel ButtonPannel { get { return mButtonPanel; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		protected void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			// A true result from ShowValidationErrorMessageBox means errors were shown. The form
			// then stays open for correction and OkPressed stays false.
			mGeneralTabPage.ValidateControl(lErrors);
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			mOkPressed = true;
			// No DialogResult is set, so ShowDialog returns Cancel here too. Callers must read
			// OkPressed.
			Close();
		}
		#endregion
	}
}
