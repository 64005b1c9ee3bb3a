using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Win32;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Event;
using Minevan.Rentalin.Client.UI.Search.Action;

namespace Minevan.Rentalin.Client.UI.Controls.Search {
	public class SgClSimpleQueryControl : SgClQueryControl {
		public SgClSimpleQueryControl(DxForm aContainerForm) : base(aContainerForm) { }
		public override SgSearchType SearchType {
			get {
				return SgSearchType.Simple;
			}
		}
	}
}
