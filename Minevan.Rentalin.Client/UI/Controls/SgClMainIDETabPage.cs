/*
 * Binds a DxIDETabPage to an SgClMainIDETabControl, adding no behavior of its own.
 */
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClMainIDETabPage : DxIDETabPage
	{
		public SgClMainIDETabPage(SgClMainIDETabControl aTabControl) : base(aTabControl)
		{
		}
	}
}
