namespace Minevan.Rentalin.Common.Data
{
	public enum SgDataMartType
	{
		RemoteLoading,
		Other
	}
}
