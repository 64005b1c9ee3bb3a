namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The explicit values are stored. Once and Invalid both equal None (4).
	/// </summary>
	public enum SgFrequencyType 
	{
		Day = 0,
		Weekday = 1,
		NDays = 2,
		NWeeks = 3,
		None = 4,

		// Other spellings used by the callers
		Daily = Day,
		WeekDaily = Weekday,
		NDaily = NDays,
		Weekly = NWeeks,
		Once = None,
		Invalid = None
	}
}
