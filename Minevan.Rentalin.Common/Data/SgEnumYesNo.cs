namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Yes/no flags stored as ints (1 = yes, 0 = no).
	/// </summary>
	public enum SgEnumYesNo
	{
		/// <summary>
		/// These values are stored as ints, so they must not change.
		/// </summary>
		No = 0,
		Si = 1
	}
}
