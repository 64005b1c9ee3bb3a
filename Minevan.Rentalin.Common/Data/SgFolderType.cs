/*
 * What a folder holds: five base members valued 0 to 4, with aliases reusing them; for example,
 * Private and Directory both equal Report (3).
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgFolderType
	{
		Repository,
		DataMart,
		DataSource,
		Report,
		Job,

		// Other spellings used by the callers
		CReport = Repository,
		FT_SGEN_DATA_MART = DataMart,
		Folder = DataMart,
		DataSourceFolder = DataSource,
		DataSourceFolderType = DataSource,
		Directory = Report,
		Private = Report,
		PrivateReport = Report,
		ReportBookType = Report
	}
}
