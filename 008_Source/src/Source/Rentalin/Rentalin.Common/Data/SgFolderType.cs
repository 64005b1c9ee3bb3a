namespace Minevan.Rentalin.Common.Data
{
	public enum SgFolderType
	{
		Repository,
		DataMart,
		DataSource,
		Report,
		Job
	}
}
