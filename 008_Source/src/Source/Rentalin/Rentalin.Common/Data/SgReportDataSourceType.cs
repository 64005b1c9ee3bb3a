namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportDataSourceType
	{
		Fuente,
		Reporte,
		Cubo
	}
}
