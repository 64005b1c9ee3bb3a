/*
 * Docking places for a view, valued 0 to 4 from Top to Floating.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgViewDockPosition
	{
		Top,
		Left,
		Right,
		Bottom,
		Floating
	}
}
