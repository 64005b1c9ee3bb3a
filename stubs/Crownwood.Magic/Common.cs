// Stand-in for the Crownwood Magic library (not served by any registry): only the members Minevan calls.
namespace Crownwood.Magic.Common
{
	/// <summary>Drawing style of the Magic controls.</summary>
	public enum VisualStyle
	{
		IDE = 0,
		Plain = 1
	}
}
