using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using onlyconnect;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Small window with the previews (matching fields) of a search result, shown near the mouse; it closes when it
	/// loses the focus.
	/// </summary>
	public class SgClSearchPreviewsForm : DxForm
	{
		protected HtmlEditor mHtmlEditor;

		public SgClSearchPreviewsForm(string aPreviewsHtml, int aScreenX, int aScreenY)
		{
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			// A manual start position lets Left and Top place the window at the given screen
			// point.
			StartPosition = FormStartPosition.Manual;
			Text = "Vista previa";
			Width = 400;
			Height = 250;
			Left = aScreenX;
			Top = aScreenY;
			mHtmlEditor = new HtmlEditor();
			mHtmlEditor.Dock = DockStyle.Fill;
			Controls.Add(mHtmlEditor);
			// aPreviewsHtml goes into the body as it is, so it is rendered as markup, not as plain
			// text.
			mHtmlEditor.LoadDocument("<HTML><BODY>" + aPreviewsHtml + "</BODY></HTML>");
		}

		protected override void OnDeactivate(EventArgs aEvent)
		{
			base.OnDeactivate(aEvent);
			// Closing on deactivation makes a click anywhere else dismiss the window.
			Close();
		}
	}
}
