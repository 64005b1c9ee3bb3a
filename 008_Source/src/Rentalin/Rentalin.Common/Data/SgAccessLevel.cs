namespace Minevan.Rentalin.Common.Data
{
	public enum SgAccessLevel
	{
		Private,
		Protected,
		Public,
		External
	}
}
