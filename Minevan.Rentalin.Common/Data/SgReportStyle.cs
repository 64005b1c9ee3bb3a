namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportStyle
	{
		Cascade,
		Tile,
		Tabbed,

		// Other spellings used by the callers
		CASCADE = Cascade,
		/// <summary>
		/// These aliases share values with the members; Enum.Parse accepts every spelling.
		/// </summary>
		Horizontal = Cascade,
		TILE = Tile,
		Vertical = Tile,
		TABBED = Tabbed
	}
}
