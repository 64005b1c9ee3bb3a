namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportType
	{
		PivotTable,
		PivotChart,

		// Meanings the callers use that had no member
		Jasper,
		TEMPLATE,

		// Other spellings used by the callers
		TableReport = PivotTable,
		RPT = PivotTable,
		CHART = PivotChart,
		Chart = PivotChart,
		ChartReport = PivotChart
	}
}
