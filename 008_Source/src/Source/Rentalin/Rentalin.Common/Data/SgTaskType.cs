namespace Minevan.Rentalin.Common.Data
{
	public enum SgTaskType
	{
		Etl,
		RemoteLoading,
		DataProvider
	}
}
