namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportType
	{
		PivotTable,
		PivotChart
	}
}
