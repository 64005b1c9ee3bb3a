/*
 * Panel for editing a report's data source in the report properties. A strip docked at the top
 * holds a type combo, and a filling content panel below it holds one config panel for the chosen
 * type. The combo's choices depend on role permissions and on the report type, and the report's
 * saved settings are preselected only when the chosen type matches its saved type. Changing the
 * combo clears the content panel and rebuilds it. The ID getters read from whichever config panel
 * fits the current type and give 0 otherwise, and DisableObjects locks the panel for viewing only.
 */
using System;
using System.Windows.Forms; 
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls.ReportProperties
{
	/// <summary>
	/// Summary description for ReportDataSourcePropertiesPanel.
	/// </summary>
	public class SgClReportDataSourcePropertiesPanel : DxPanel
	{
		#region Componentes
		protected DxComboBox mDataSourceTypeComboBox;
		
		protected DxLabel mDataSourceTypeLabel;
		
		/// <summary>
		/// Each config panel field keeps its last instance after the type changes. The ID getters
		/// pair each field with DataSourceType, so a panel left over from an earlier type is never
		/// read.
		/// </summary>
		protected SgClCubeConfigPanel mCubeConfigPanel;
		
		protected SgClDataSourceConfigPanel mDataSourceConfigPanel;
		
		protected SgClSynchronizeConfigPanel mSynchConfigPanel;
		
		/// <summary>
		/// Panel built most recently by InitializePanels; DisableObjects decides what to disable
		/// from its runtime type.
		/// </summary>
		protected DxPanel mCurrentPanel;
		#endregion
		
		#region Attributes

		protected SgReportModel mReportModel;
		
		protected DxPanel mContainerPanel;
												
		protected DxPanel mContentPanel;									
		#endregion
		
		#region Constructor
		public SgClReportDataSourcePropertiesPanel(DxForm aContainerForm, SgReportModel aReportModel) :base(aContainerForm)
		{			
			this.DockPadding.All=8; 
			// Must be stored before Initialize runs, because Initialize reads the report's Type
			// and DataSourceType.
			mReportModel = aReportModel;						
			Initialize(); 			
		}

		#endregion
		
		#region Methods
		public void Initialize()
		{
			mContainerPanel=new DxPanel(ContainerForm);
			mContainerPanel.Dock=DockStyle.Top;
						
			mDataSourceTypeLabel= new DxLabel(ContainerForm);
			mDataSourceTypeLabel.Top=14;
			mDataSourceTypeLabel.Left=8;
			mDataSourceTypeLabel.Height=25;
			mDataSourceTypeLabel.Text="Tipo de fuente de datos:";						
			mContainerPanel.Controls.Add(mDataSourceTypeLabel);
			
			mDataSourceTypeComboBox = new DxComboBox(ContainerForm);
			mDataSourceTypeComboBox.Top=16;
			mDataSourceTypeComboBox.Left=125;
			mDataSourceTypeComboBox.Anchor=(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			// Left offset of 125 plus 12 pixels of margin; the Right anchor then keeps the combo
			// stretching with the panel.
			mDataSourceTypeComboBox.Width = this.Width - 137;
			// LookupTable is always offered. Sql is offered only when the user holds a permission
			// in the data-source role group, and SQLRentalin only for Jasper reports.
			mDataSourceTypeComboBox.Items.Add(SgReportDataSourceType.LookupTable);
			if(SgClUserRolePermissionManager.UserHasAnyRoleGroupPermission(SgClUserRolePermissionManager.PERMISSION_GROUP_DATA_SOURCE))
				mDataSourceTypeComboBox.Items.Add(SgReportDataSourceType.Sql);
			if(mReportModel.Type == SgReportType.Jasper)
				mDataSourceTypeComboBox.Items.Add(SgReportDataSourceType.SQLRentalin);
			// the report's own kind is offered even when the role would not offer it for a new report
			if(!mDataSourceTypeComboBox.Items.Contains(mReportModel.DataSourceType))
				mDataSourceTypeComboBox.Items.Add(mReportModel.DataSourceType);
			// The item is selected before the handler is attached, so this first selection does
			// not trigger a rebuild; InitializePanels below builds the first panel instead.
			mDataSourceTypeComboBox.SelectedItem=mReportModel.DataSourceType;
			mDataSourceTypeComboBox.SelectedValueChanged += new EventHandler(ProcessDataSourceTypeValueChanged);
			mContainerPanel.Controls.Add(mDataSourceTypeComboBox);
			// Strip height is the combo's bottom edge plus 15 pixels.
			mContainerPanel.Height= mDataSourceTypeComboBox.Top+mDataSourceTypeComboBox.Height + 15;
			this.Controls.Add(mContainerPanel);
						
			mContentPanel = new DxPanel(ContainerForm);
			mContentPanel.Dock=DockStyle.Fill;
			this.Controls.Add(mContentPanel);						
			
			InitializePanels();			
		}
		
		public void InitializePanels() 
		{
			// The combo holds only SgReportDataSourceType values, so the unboxing cast holds. A
			// type with no case builds no panel and leaves mCurrentPanel as it was.
			SgReportDataSourceType lReportType = (SgReportDataSourceType)mDataSourceTypeComboBox.SelectedItem;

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
			SgCubeModel lCubeModel=null;
			// The stored cube is looked up only when the report's saved type is LookupTable,
			// through the report's data source and that source's CubeID. For any other saved type,
			// the panel gets null and nothing is preselected.
			if (mReportModel.DataSourceType == SgReportDataSourceType.LookupTable) 
			{
				SgDataSourceModel lDataSourceModel = (SgDataSourceModel) SgMainModel.MainModel.DataSourceModelManager.GetModelByID(mReportModel.DataSourceID);
				lCubeModel = (SgCubeModel) SgMainModel.MainModel.CubeModelManager.GetModelByID(lDataSourceModel.CubeID);
			} 
			
			mCubeConfigPanel=new SgClCubeConfigPanel(mContainerForm, lCubeModel);
			mCubeConfigPanel.Dock = DockStyle.Fill;
			mCubeConfigPanel.Top = mContainerPanel.Top + mContainerPanel.Height + 15;
			mCurrentPanel=mCubeConfigPanel;
			mContentPanel.Controls.Add(mCurrentPanel);
			mContentPanel.BringToFront();
			
			if (mReportModel.DataSourceType == SgReportDataSourceType.LookupTable) 
			{
				SgDataSourceModel lDataSourceModel = (SgDataSourceModel) SgMainModel.MainModel.DataSourceModelManager.GetModelByID(mReportModel.DataSourceID);
				lCubeModel = (SgCubeModel) SgMainModel.MainModel.CubeModelManager.GetModelByID(lDataSourceModel.CubeID);
				// The tree node tagged with the report's cube is selected once the panel sits in
				// the content panel.
				mCubeConfigPanel.DataMartCubeTreeView.SetSelectedNode(mCubeConfigPanel.DataMartCubeTreeView.GetNodeByTag(lCubeModel));
			} 
		}

		protected void InitializeDataSourceConfigPanel()
		{
			SgDataSourceModel lDataSourceModel=null;
			// Same rule as for the cube panel: the report's saved data source is passed in, and
			// preselected in the combo, only when the saved type is Sql.
			if(mReportModel.DataSourceType == SgReportDataSourceType.Sql) 
			{
				lDataSourceModel= (SgDataSourceModel) SgMainModel.MainModel.DataSourceModelManager.GetModelByID(mReportModel.DataSourceID);				
			}
					
			mDataSourceConfigPanel=new SgClDataSourceConfigPanel(mContainerForm, lDataSourceModel);
			mDataSourceConfigPanel.Dock = DockStyle.Fill;
			mDataSourceConfigPanel.Top = mContainerPanel.Top + mContainerPanel.Height + 15;
			mCurrentPanel=mDataSourceConfigPanel; 
			mContentPanel.Controls.Add(mCurrentPanel);
			mContentPanel.BringToFront();
			
			if (mReportModel.DataSourceType == SgReportDataSourceType.Sql) 
			{
				lDataSourceModel = (SgDataSourceModel) SgMainModel.MainModel.DataSourceModelManager.GetModelByID(mReportModel.DataSourceID);				
				mDataSourceConfigPanel.DataSourceComboBox.SelectedValue = lDataSourceModel;
			}	
		}

		protected void InitializeSyncrhonizeConfigPanel() 
		{

			SgReportModel lSourceReportModel=null;
			if (mReportModel.DataSourceType == SgReportDataSourceType.SQLRentalin) 
			{
				lSourceReportModel=(SgReportModel) SgMainModel.MainModel.ReportModelManager.GetModelByID(mReportModel.DataSourceReportID);
			}
			
			// The report book is looked up from the edited report's ReportBookID, whatever the
			// saved type.
			SgReportBookModel lReportBookModel=(SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(mReportModel.ReportBookID);
			mSynchConfigPanel=new SgClSynchronizeConfigPanel(mContainerForm, lReportBookModel,lSourceReportModel);
			mSynchConfigPanel.Dock = DockStyle.Fill;
			// The edited report is removed from the report choices so it cannot be picked as its
			// own source.
			mSynchConfigPanel.ReportComboBox.Items.Remove(mReportModel);
			mSynchConfigPanel.Top = mContainerPanel.Top + mContainerPanel.Height + 15;
			mCurrentPanel=mSynchConfigPanel;
			mContentPanel.Controls.Add(mCurrentPanel);
			mContentPanel.BringToFront();
			
			if (mReportModel.DataSourceType == SgReportDataSourceType.SQLRentalin) 
			{
				lSourceReportModel=(SgReportModel) SgMainModel.MainModel.ReportModelManager.GetModelByID(mReportModel.DataSourceReportID);
			}
		}
		#endregion
		
		#region Properties Access 

		public SgReportDataSourceType DataSourceType
		{
			get
			{ 
				return (SgReportDataSourceType)mDataSourceTypeComboBox.SelectedItem;
			}
		}
		
		public int DataSourceID
		{
			get
			{
				int lDataSourceID=0;
				// Sql reads the data source panel, and LookupTable reads the cube panel's data
				// source. SQLRentalin, or a panel that was never built, gives 0.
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
				// Non-zero only for SQLRentalin with the synchronize panel built.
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
		}
		#endregion

		#region Eventos
		
		private void ProcessDataSourceTypeValueChanged(object sender, EventArgs e)
		{
			// The previous config panel is removed before the new type's panel is added, so the
			// content panel holds one panel at a time.
			mContentPanel.Controls.Clear();
			InitializePanels();
		}
		#endregion

		#region Help Methos

		public void DisableObjects() 
		{
			// The type combo is always locked. For a cube panel only its tree view is disabled,
			// while the other two panel kinds are disabled whole. With no panel built, only the
			// combo changes.
			mDataSourceTypeComboBox.Enabled = false;
			if (mCurrentPanel is SgClCubeConfigPanel) 
			{
				((SgClCubeConfigPanel)mCurrentPanel).TreeView.Enabled = false;
			} 
			else if (mCurrentPanel is SgClDataSourceConfigPanel) 
			{
				mCurrentPanel.Enabled = false;
			} 
			else if (mCurrentPanel is SgClSynchronizeConfigPanel) 
			{
				mCurrentPanel.Enabled = false;
			}
		}

		#endregion
	}
}
