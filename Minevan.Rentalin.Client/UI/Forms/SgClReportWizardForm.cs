/*
 * Hosts a wizard control for a report book above a button panel. Back and Next step the control's
 * selected page index, and their enabled state is recomputed from that index whenever the page
 * changes. Finish validates every page into one error list and, only when that list is empty, also
 * requires a data source: a report ID when the type is Reporte, otherwise a data source ID, where
 * zero means none was chosen. Errors are shown and keep the form open; otherwise OkPressed is set
 * and the form closes. Cancel closes through its dialog result.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// New-report wizard (SgClReportWizardControl) with Back, Next, Finish and Cancel; Finish validates the pages and
	/// requires a data source (or a report to synchronize with).
	/// </summary>
	public class SgClReportWizardForm : DxForm
	{
		#region Attributes
		protected SgClReportWizardControl mWizardControl;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructors
		/// <summary>
		/// Wizard for a report of the given book (no directory page).
		/// </summary>
		public SgClReportWizardForm(SgReportBookModel aReportBookModel) : this(aReportBookModel, false)
		{
		}

		/// <summary>
		/// Wizard for a report; with aRequestReportBook the directory page asks for the book (or folder) it goes in.
		/// </summary>
		public SgClReportWizardForm(SgReportBookModel aReportBookModel, bool aRequestReportBook)
		{
			Text = "Nuevo reporte";
			ClientSize = new System.Drawing.Size(640, 440);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mWizardControl = new SgClReportWizardControl(this, aReportBookModel, aRequestReportBook);
			mWizardControl.Dock = DockStyle.Fill;
			// Subscribed before the explicit call at the end of the constructor, which needs the
			// button panel to exist first.
			mWizardControl.SelectedPageChanged += new EventHandler(ProcessSelectedPageChanged);
			Controls.Add(mWizardControl);

			mButtonPanel = new DxButtonPanel(this, false, false, false, true, true, true, true, false, null, false, null, false, null, false, null);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.BackButton.Click += new EventHandler(ProcessBackClick);
			mButtonPanel.NextButton.Click += new EventHandler(ProcessNextClick);
			mButtonPanel.FinishButton.Click += new EventHandler(ProcessFinishClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);
			// Run once by hand so Back and Next match the initial page; otherwise the handler runs
			// only when the control raises the event.
			ProcessSelectedPageChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Properties
		public SgClReportWizardControl WizardControl { get { return mWizardControl; } }

		public DxButtonPanel ButtonPanel { get { return mButtonPanel; } }

		/// <summary>Whether the wizard was finished.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Events
		protected void ProcessSelectedPageChanged(object aSource, EventArgs aEvent)
		{
			// Example: with 4 pages, index 0 disables Back and enables Next, and index 3 enables
			// Back and disables Next; with a single page both are disabled.
			mButtonPanel.BackButton.Enabled = mWizardControl.SelectedPageIndex > 0;
			mButtonPanel.NextButton.Enabled = mWizardControl.SelectedPageIndex < mWizardControl.Pages.Count - 1;
		}

		protected void ProcessBackClick(object aSource, EventArgs aEvent)
		{
			// There is no bounds check here; the Enabled state set by ProcessSelectedPageChanged
			// is what keeps the index between 0 and Pages.Count - 1.
			mWizardControl.SelectedPageIndex--;
		}

		protected void ProcessNextClick(object aSource, EventArgs aEvent)
		{
			mWizardControl.SelectedPageIndex++;
		}

		protected void ProcessFinishClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			// Every page is validated, not only the current one, so errors on pages the user never
			// opened are collected too.
			foreach (DxWizardPage lPage in mWizardControl.Pages)
				lPage.ValidateControl(lErrors);
			// The data-source check runs only when the pages passed, so its message never appears
			// together with page errors.
			if (lErrors.Count == 0)
			{
				bool lSynchronized = mWizardControl.DataSourceWizardPage.DataSourceType == SgReportDataSourceType.Reporte;
				// Example: type Reporte with DataSourceReportID 0 adds the report-to-synchronize
				// error; any other type with DataSourceID 0 adds the database or data source
				// error.
				if (lSynchronized ? mWizardControl.DataSourceWizardPage.DataSourceReportID == 0 : mWizardControl.DataSourceWizardPage.DataSourceID == 0)
					lErrors.Add(new DxControlValidateErrorDescriptor(mWizardControl.DataSourceWizardPage,
						lSynchronized ? "Tiene que seleccionar el reporte a sincronizar" : "Tiene que seleccionar una base de datos o una fuente de datos"));
			}
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			// Set before Close so the caller reads true after the form closes.
			mOkPressed = true;
			Close();
		}
		#endregion
	}
}
