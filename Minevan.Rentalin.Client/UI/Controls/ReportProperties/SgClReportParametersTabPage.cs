/*
 * Tab page for a report's data source. It fills itself with a data-source properties panel bound
 * to the report model and exposes that panel's data source type, ID and source report ID, while
 * the report type comes straight from the model. A change button opens the report wizard for the
 * report's book. When OK is pressed, it copies the wizard's name, type and data-source choices
 * into a new report model with ID 0.
 */
using System;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;
using System.Data.OleDb;
using Minevan.Rentalin.Client.UI.Forms;



namespace Minevan.Rentalin.Client.UI.Controls.ReportProperties
{
	public class SgClReportParametersTabPage : DxIDETabPage
	{
		protected SgReportModel mReportModel;
		protected SgClReportDataSourcePropertiesPanel mDataSourcePropertiesPanel;
		protected DxButton mChangeButton;


		public SgClReportParametersTabPage(DxIDETabControl aTabControl, SgReportModel aModel) :
			base(aTabControl)
		{
			mReportModel = aModel;

			// The model must be assigned before this call, because the properties panel built
			// inside it is constructed from mReportModel.
			InitControl();
		}


		private void InitControl()
		{
			Title = "Origen de datos";
				
			mChangeButton = new DxButton(ContainerForm);
			mChangeButton.Width += 5;
			mChangeButton.Height += 10;
			// Positioned from the container form's size, not this page's: the top sits five button
			// heights above the form's bottom edge, and the right edge sits 20 pixels in from the
			// form's width.
			mChangeButton.Top = ContainerForm.Height - 5 * mChangeButton.Height;
			mChangeButton.Left = ContainerForm.Width - mChangeButton.Width - 20;
			mChangeButton.Text = "Cambiar origen de datos";
			mChangeButton.Click += new EventHandler(ReportEdit);
				
			InitDataSourcePropertiesPanel();
		}

		private void InitDataSourcePropertiesPanel()
		{

			mDataSourcePropertiesPanel = new SgClReportDataSourcePropertiesPanel(mTabControl.ContainerForm, mReportModel);
			mDataSourcePropertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;

			Controls.Add(mDataSourcePropertiesPanel);
		}

		protected void ReportEdit(object aSource, EventArgs aEvent)
		{
			// The wizard is seeded with the report book found by the current report's
			// ReportBookID; a cancelled dialog returns before anything is built.
			SgClReportWizardForm lReportWizardForm = new SgClReportWizardForm((SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(mReportModel.ReportBookID));
			lReportWizardForm.ShowDialog();
			if (!lReportWizardForm.OkPressed)
			{
				return;
			}
			// It keeps the current book ID and takes name, type and data-source fields from the
			// wizard pages.
			SgReportModel lModel = new SgReportModel(0);

			lModel.ReportBookID = mReportModel.ReportBookID;
			lModel.Name = lReportWizardForm.WizardControl.NameWizardPage.NameTextBox.Text;
			lModel.Type = lReportWizardForm.WizardControl.ConfigWizardPage.ReportType;
			lModel.DataSourceType = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceType;
			lModel.DataSourceID = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceID;
			lModel.DataSourceReportID = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceReportID;
		}
		#region Properties

		public SgClReportDataSourcePropertiesPanel DataSourcePropertiesPanel
		{
			get {return mDataSourcePropertiesPanel;}
		}

		public SgReportType ReportType
		{
			get { return mReportModel.Type; }
		}

		/// <summary>
		/// Data-source values are read live from the panel, so they reflect edits made there rather
		/// than the values stored in the report model.
		/// </summary>
		public SgReportDataSourceType DataSourceType
		{
			get { return mDataSourcePropertiesPanel.DataSourceType; }
		}

		public int DataSourceID
		{
			get { return mDataSourcePropertiesPanel.DataSourceID; }
		}
		
		public int DataSourceReportID
		{
			get { return mDataSourcePropertiesPanel.DataSourceReportID; }
		}

		#endregion

	}
}
