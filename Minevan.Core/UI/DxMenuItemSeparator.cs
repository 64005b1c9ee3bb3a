/*
 * A menu item with text "-", for use as a separator line.
 */
using Crownwood.Magic.Collections;
using System.Windows.Forms;

namespace Minevan.Core.UI
{
	public class DxMenuItemSeparator : DxMenuItem
	{
		public DxMenuItemSeparator(DxForm aContainerForm) : base(aContainerForm)
		{
			Text = "-";
		}

	}
}
