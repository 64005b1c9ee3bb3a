using System.Windows.Forms;

using Minevan.Core.ReportComponents;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// The other half of the pivot table panel: builds the OWC pivot table and loads the report into it.
	/// </summary>
	public partial class SgClPivotTableReportPanel
	{
		/// <summary>Creates the pivot table, docks it under the tool bar and loads the report's OWC XML.</summary>
		protected void Initialize()
		{
			mPivotTable = DxAPivotTable.GetPivotTable(int.Parse(SgClApplication.Application.SettingsManager["OWCVersion"]));
			mPivotTable.BeginInit();
			mPanel = new DxPanel(mContainerForm);
			mPanel.Dock = DockStyle.Fill;
			mPivotTable.Dock = DockStyle.Fill;
			mPanel.Controls.Add(mPivotTable);
			Controls.Add(mPanel);
			mPanel.BringToFront();
			mPivotTable.EndInit();
			mPivotTable.Initialize();
			if (mReportModel.OwcXmlData != null && mReportModel.OwcXmlData.Trim() != "")
				mPivotTable.XMLData = FixOwcXmlData(mReportModel.OwcXmlData, mDataSourceModel);
			mPivotTable.Title = mReportModel.Name;
		}
	}
}
