namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportStyle
	{
		Cascade,
		Tile,
		Tabbed
	}
}
