using System.Windows.Forms;

namespace Minevan.Core.UI {
	/// <summary>
	/// Summary description for DxTextArea.
	/// </summary>
	public class DxTextArea : DxTextBox {
		/// <summary>
		/// Multi-line text box that wraps words and scrolls only vertically.
		/// </summary>
		public DxTextArea(DxForm aContainerForm) : base(aContainerForm) {
			Multiline=true;
			WordWrap=true;
			ScrollBars=ScrollBars.Vertical;
		}
	}
}
