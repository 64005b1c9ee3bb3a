namespace Minevan.Rentalin.Common.Data
{
	public enum SgSearchItemType
	{
		Any,
		Report,
		ReportBook,
		DataSource,
		Tool,
		ToolFile,
		User,
		UserRole,
		Repository,
		DataMart,
		Task,
		Job,
		Cube
	}
}
