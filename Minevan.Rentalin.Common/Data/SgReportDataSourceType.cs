/*
 * Where a report takes its data from, valued 0 to 2. Each alias reuses one of these values; for
 * example, Database equals Cubo (2) and Sql equals Fuente (0).
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportDataSourceType
	{
		Fuente,
		Reporte,
		Cubo,

		// Other spellings used by the callers
		DataSources = Fuente,
		Sql = Fuente,
		ODBC = Fuente,
		FolderReport = Fuente,
		REPORT = Reporte,
		Report = Reporte,
		SUBREPORT = Reporte,
		SPIM = Reporte,
		TableReport = Reporte,
		SQLRentalin = Reporte,
		OleDb = Reporte,
		Cube = Cubo,
		CubeDataBases = Cubo,
		XmlaCube = Cubo,
		AnalysisServer = Cubo,
		LookupTable = Cubo,
		QUERY = Cubo,
		Database = Cubo
	}
}
