using System.Windows.Forms;

using Minevan.Core.ReportComponents;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// The other half of the pivot chart panel: builds the OWC chart and loads the report into it.
	/// </summary>
	public partial class SgClPivotChartReportPanel
	{
		/// <summary>Creates the chart, docks it under the tool bar and loads the report's OWC XML; a chart made from a
		/// report of the same book takes that report's pivot table as its data source.</summary>
		protected void Initialize()
		{
			mPivotChart = DxAPivotChart.GetPivotChart(int.Parse(SgClApplication.Application.SettingsManager["OWCVersion"]));
			mPivotChart.BeginInit();
			mPanel = new DxPanel(mContainerForm);
			mPanel.Dock = DockStyle.Fill;
			mPivotChart.Dock = DockStyle.Fill;
			mPanel.Controls.Add(mPivotChart);
			Controls.Add(mPanel);
			mPanel.BringToFront();
			mPivotChart.EndInit();
			mPivotChart.Initialize();
			if (mReportModel.DataSourceType == SgReportDataSourceType.Reporte)
			{
				foreach (SgClReportPanel lPanel in mReportBookTabPage.ReportPanelHashtable.Values)
					if (lPanel is SgClPivotTableReportPanel && lPanel.ReportModel.ID == mReportModel.DataSourceReportID)
						mPivotChart.DataSource = ((SgClPivotTableReportPanel)lPanel).PivotTable.GetOcx();
			}
			else if (mReportModel.OwcXmlData != null && mReportModel.OwcXmlData.Trim() != "")
				mPivotChart.XMLData = FixOwcXmlData(mReportModel.OwcXmlData, mDataSourceModel);
			mPivotChart.Title = mReportModel.Name;
		}
	}
}
