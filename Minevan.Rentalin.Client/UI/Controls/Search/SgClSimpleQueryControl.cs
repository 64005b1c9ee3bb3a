/*
 * Query control whose only addition to the base control, built for the given form, is reporting
 * the simple search type.
 */
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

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
