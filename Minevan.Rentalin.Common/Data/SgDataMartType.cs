namespace Minevan.Rentalin.Common.Data
{
	public enum SgDataMartType
	{
		RemoteLoading,
		Other,

		// Other spellings used by the callers
		External = RemoteLoading,
		Remote = RemoteLoading,
		Oltp = RemoteLoading,
		DefaultSource = RemoteLoading,
		Source = RemoteLoading,
		Mixed = Other
	}
}
