/*
 * Wizard page where the user picks the kind of report to build, a pivot table or a chart, from a
 * combo box. The chart entry is offered only when the "OWCVersion" setting differs from "9".
 * ReportType maps the selected text to an SgReportType. Each change of selection tells the
 * wizard's data-source-type page to refresh which of its options are enabled.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard
{
	/// <summary>
	/// Summary description for SgClReportConfigWizardPage.
	/// </summary>
	public class SgClReportConfigWizardPage:DxWizardPage
	{
		
		protected DxComboBox mReportTypeComboBox;
		protected DxLabel mReportTypeLabel;
		protected DxLabel mDataSourceLabel;
		protected DxComboBox mDataSourceComboBox;
		protected DxListView mDataSourceListView;
		protected ImageList mImageList;
		
		
		public SgClReportConfigWizardPage(SgClReportWizardControl aWizardControl):base(aWizardControl)
		{
			Initialize();	
		}
		
		protected void Initialize()
		{
			//
			// mReportTypeLabel
			//
			mReportTypeLabel = new DxLabel(ContainerForm);
			mReportTypeLabel.Top = 18;
			mReportTypeLabel.Left = 8;
			mReportTypeLabel.Text = "Tipo de reporte:"; 			
			Controls.Add(mReportTypeLabel);
			//
			// mReportTypeComboBox
			//
			mReportTypeComboBox = new DxComboBox(ContainerForm);
			mReportTypeComboBox.Top = 16;
			mReportTypeComboBox.Left = 125;
			mReportTypeComboBox.Anchor =  (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right);
			mReportTypeComboBox.Width = Width - 137;	
			mReportTypeComboBox.Items.Add("Tabla pivote");
			// When the setting equals "9" the combo holds only the pivot entry, so ReportType then
			// always yields TableReport.
			if(SgClApplication.Application.SettingsManager["OWCVersion"]!= "9")
				mReportTypeComboBox.Items.Add("Gráfico");

			// The first entry is selected before the handler is hooked, so no refresh reaches the
			// data-source-type page while the wizard is still being built.
			mReportTypeComboBox.SelectedIndex = 0;		
			mReportTypeComboBox.SelectedValueChanged += new EventHandler(ProcessReportTypeValueChanged);	
			Controls.Add(mReportTypeComboBox);	
		}		
		
		protected void InitialzieDataSourceListView()
		{
			//
			// Create an image list for the list view items.
			//
			mImageList = new ImageList();
			mImageList.ColorDepth = ColorDepth.Depth32Bit;
			
			mImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("TableView16"));
			mImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ChartView16"));
			
			//
			// DataSourceListView
			//
			mDataSourceListView = new DxListView(mContainerForm);
			mDataSourceListView.SmallImageList = mImageList;		
			mDataSourceListView.Top = 16;
			mDataSourceListView.Left = 125;
			mDataSourceListView.LabelWrap = true;	
			mDataSourceListView.MultiSelect = false;
			mDataSourceListView.Height = 80;
			mDataSourceListView.Name = "Tipo de reporte";
			mDataSourceListView.FullRowSelect = true;
			
			
			ListViewItem aListViewItem = new ListViewItem("Tabla pivote",0);
			// The item's Tag carries the report type it stands for, next to its display text.
			aListViewItem.Tag = SgReportType.TableReport;
			aListViewItem.Selected = true;
			mDataSourceListView.Items.Add(aListViewItem);
			
			ListViewItem aListViewItem2 = new ListViewItem("Gráfico",1);
			aListViewItem2.Tag = SgReportType.ChartReport;
			mDataSourceListView.Items.Add(aListViewItem2);
			
			mDataSourceListView.View = View.List;
			mDataSourceListView.SelectedIndexChanged+=new EventHandler(ProcessReportTypeValueChanged);
			Controls.Add(mDataSourceListView);

		}
		
		public SgReportType ReportType
		{
			get 
			{
				// Compares the selected text with the combo's entries by value; any other or
				// missing selection falls back to TableReport.
				if("Tabla pivote" == (String)mReportTypeComboBox.SelectedItem)
					return SgReportType.TableReport;
				if("Gráfico" == (String)mReportTypeComboBox.SelectedItem)
					return SgReportType.ChartReport;
				return SgReportType.TableReport;
			}
		}
		
		private void ProcessReportTypeValueChanged(object sender,EventArgs e)
		{
			// Casts the wizard control and assumes its DataSourceTypeWizardPage already exists
			// when the selection changes.
			SgClReportWizardControl reportWizardControl = (SgClReportWizardControl) mWizardControl;
			reportWizardControl.DataSourceTypeWizardPage.RefreshOptions();

		}
		
		
		
	}
}
