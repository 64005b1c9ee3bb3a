/*
 * Wizard page that shows one configuration panel for the data source kind chosen on the wizard's
 * type page: a cube panel for LookupTable, a data source panel for Sql, or a synchronize panel for
 * SQLRentalin. Initialize clears the page and builds that panel, and the ID getters read from it.
 * They return 0 when the kind does not match or the panel was never built.
 */
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels;


namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard
{
	/// <summary>
	/// Descripción breve de SgClReportDataSourceWizardPage.
	/// </summary>
	public class SgClReportDataSourceWizardPage : DxWizardPage
	{	
		protected SgClCubeConfigPanel mCubeConfigPanel;
		protected SgClDataSourceConfigPanel mDataSourceConfigPanel;
		protected SgClSynchronizeConfigPanel mSynchConfigPanel;
		protected DxPanel mCurrentPanel;

		/// <summary>
		/// Initialize runs here, so the wizard control's DataSourceTypeWizardPage must already be
		/// reachable when this page is constructed.
		/// </summary>
		public SgClReportDataSourceWizardPage(SgClReportWizardControl aWizardControl) : base(aWizardControl)		
		{
			this.DockPadding.All=8;
			Initialize();
		}

		public void Initialize()
		{
			// Earlier panels leave the page but stay in their fields. The getters check
			// DataSourceType, so those panels are not read while another kind is chosen.
			Controls.Clear();
			SgReportDataSourceType lReportType = DataSourceType;
			switch(lReportType)
			{
				case SgReportDataSourceType.LookupTable:
					InitializeCubeConfigPanel();
					break;
				case SgReportDataSourceType.Sql:
					InitializeDataSourceConfigPanel();
					break;
				case SgReportDataSourceType.SQLRentalin:
					InitializeSyncrhonizeConfigPanel();
					break;
			}
		}

		protected void InitializeCubeConfigPanel() 
		{
			mCubeConfigPanel=new SgClCubeConfigPanel(mContainerForm);
			mCubeConfigPanel.Dock = DockStyle.Fill;
			this.Controls.Add(mCubeConfigPanel);
			mCurrentPanel=mCubeConfigPanel;
		}

		protected void InitializeDataSourceConfigPanel()
		{
			mDataSourceConfigPanel=new SgClDataSourceConfigPanel(mContainerForm);
			mDataSourceConfigPanel.Dock = DockStyle.Fill;
			this.Controls.Add(mDataSourceConfigPanel);
			mCurrentPanel=mDataSourceConfigPanel;
		}

		protected void InitializeSyncrhonizeConfigPanel()
		{
			// The wizard control must be an SgClReportWizardControl; its report book is handed to
			// the synchronize panel.
			SgReportBookModel lReportBookModel=((SgClReportWizardControl)mWizardControl).ReportBookModel;
			mSynchConfigPanel=new SgClSynchronizeConfigPanel(mContainerForm,lReportBookModel);
			mSynchConfigPanel.Dock = DockStyle.Fill;
			this.Controls.Add(mSynchConfigPanel);
			mCurrentPanel=mSynchConfigPanel;
		}

		public SgReportDataSourceType DataSourceType
		{
			get
			{ 
				// Read from the type page on every call, so it follows that page's current choice
				// even if Initialize has not been rerun since.
				SgClReportWizardControl lReportWizardControl=(SgClReportWizardControl)mWizardControl;
				return lReportWizardControl.DataSourceTypeWizardPage.DataSourceType;
			}
		}

		public int DataSourceID
		{
			get
			{
				int lDataSourceID=0;
				if(DataSourceType==SgReportDataSourceType.Sql && mDataSourceConfigPanel!=null)
					lDataSourceID=mDataSourceConfigPanel.DataSourceID;
				else if(DataSourceType==SgReportDataSourceType.LookupTable && mCubeConfigPanel!=null)
					lDataSourceID=mCubeConfigPanel.DataSourceID;
				return lDataSourceID;
			}
		}

		public int DataSourceReportID
		{
			get
			{
				int lDataSourceReportID=0;
				if(DataSourceType==SgReportDataSourceType.SQLRentalin && mSynchConfigPanel!=null)
					lDataSourceReportID=mSynchConfigPanel.DataSourceReportID;
				return lDataSourceReportID;
			}
		}

		public int CubeID
		{
			get
			{
				int lCubeID=0;
				if(DataSourceType==SgReportDataSourceType.LookupTable && mCubeConfigPanel!=null)
					lCubeID=mCubeConfigPanel.CubeID;
				return lCubeID;
			}
			set
			{
				// Writes straight to the cube panel, which is set only after Initialize has run
				// for LookupTable.
				mCubeConfigPanel.CubeID=value;
			}
		}
	}
}
