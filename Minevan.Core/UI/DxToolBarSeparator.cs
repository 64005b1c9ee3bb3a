/*
 * Narrow panel used as a toolbar divider that draws a vertical line in its background.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxToolBarSeparator.
	/// </summary>
	public class DxToolBarSeparator : DxPanel {
		public DxToolBarSeparator(DxForm aContainerForm) : base(aContainerForm) {
			InitializeControl();
		}

		private void InitializeControl() {
			this.Width=9;
			this.Height=24;
		}

		protected override void OnPaintBackground(PaintEventArgs aEvent) {
			base.OnPaintBackground(aEvent);
			
			Graphics g=aEvent.Graphics;
			int x1=aEvent.ClipRectangle.Left;
			int y1=aEvent.ClipRectangle.Top;
						
			// The line sits 4 pixels right of the clip rectangle's left edge and spans the
			// control's height.
			g.DrawLine(SystemPens.ControlDarkDark, x1+4, y1, x1+4, y1+this.Height-1);

		}
	}
}
