/*
 * Properties tab listing the report's data formats. It shows a two-column list filled from the
 * report model's FactsFormat table, mapping variable name to format text, and a combo offering
 * every SgReportFormatNumber value. The constructor stores the model before InitControl, which
 * reads it while loading the list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels;

namespace Minevan.Rentalin.Client.UI.Controls.ReportProperties
{
	/// <summary>
	/// Summary description for ReportGeneralTabPage.
	/// </summary>
	public class SgClReportFactsFormatTabPage : DxIDETabPage
	{
		#region Componentes
		
		protected SgReportModel mReportModel;
		
		protected DxListView mParameterListView;
		
		protected DxLabel mParameterFormatLabel;
		
		protected DxComboBox mParameterFormatComboBox;
		
		#endregion
 
		#region Constructor

		public SgClReportFactsFormatTabPage(DxIDETabControl aTabControl, SgReportModel aModel) : base(aTabControl)
		{
			mReportModel = aModel;
			InitControl(); 
		}

		#endregion

		#region Methods
 
		private void InitControl()
		{
			Title = "Formatos de los datos";
			mParameterListView = new DxListView(ContainerForm);
			mParameterListView.Left = 8;
			mParameterListView.Top = 16;
			mParameterListView.Width = 300;
			mParameterListView.Height = 150;
			mParameterListView.View = View.Details;
			mParameterListView.AllowColumnReorder = false;
			mParameterListView.HeaderStyle = ColumnHeaderStyle.Clickable;
			this.Controls.Add(mParameterListView);
			// Columns of 123 + 173 = 296 pixels fit inside the 300-pixel list.
			mParameterListView.Columns.Add("Dato",123, HorizontalAlignment.Left);
			mParameterListView.Columns.Add("Formato",173, HorizontalAlignment.Left);
			
			LoadFactsFormatList();

			mParameterFormatLabel = new DxLabel(ContainerForm);
			mParameterFormatLabel.Top = 0;
			mParameterFormatLabel.Left = 0;
			mParameterFormatLabel.Width = 110;
			mParameterFormatLabel.Text = "Formato:";						
			this.Controls.Add(mParameterFormatLabel);
			mParameterFormatComboBox = new DxComboBox(ContainerForm);
			mParameterFormatComboBox.Top = 0;
			mParameterFormatComboBox.Left = 128;
			mParameterFormatComboBox.Width = 300;			
			this.Controls.Add(mParameterFormatComboBox);

			LoadFormatParameters();
		}

		private void LoadFactsFormatList() 
		{
			// Every value in FactsFormat must be a string, or the cast in the loop throws.
			// Hashtable enumeration order is unspecified, so rows do not follow insertion order.
			Hashtable lFactsFormat = mReportModel.FactsFormat;
				foreach (string lVariableName in lFactsFormat.Keys) 
				{
					mParameterListView.AddItem(new ListViewItem(new String[]{lVariableName, (string) lFactsFormat[lVariableName]}));
				}
		}

		private void LoadFormatParameters() 
		{
			// Enum.GetValues returns the values ordered by their underlying numbers. The combo
			// stores the enum values themselves, so a selected item casts straight back to
			// SgReportFormatNumber; nothing is selected at first.
			Array lAllValuesArray = System.Enum.GetValues(typeof(SgReportFormatNumber));

			foreach (SgReportFormatNumber lReportFormatEnum in lAllValuesArray) 
			{
				mParameterFormatComboBox.Items.Add(lReportFormatEnum);
			}
		}

		#endregion
	}
}
