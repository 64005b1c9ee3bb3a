using System;
using System.Windows.Forms;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Ventana emergente con todas las vistas previas de un resultado de búsqueda ("Ver más...").
	/// Se cierra al perder el foco o con Escape.
	/// </summary>
	public class SgClSearchPreviewsForm : DxForm
	{
		#region Attributes

		/// <summary>Muestra el HTML de las vistas previas.</summary>
		protected onlyconnect.HtmlEditor mHtmlEditor;

		/// <summary>HTML de las vistas previas.</summary>
		protected string mPreviewsHtml;

		#endregion

		#region Constructors

		/// <summary>
		/// Crea la ventana de vistas previas junto al punto de pantalla donde se pulsó.
		/// </summary>
		/// <param name="aPreviewsHtml">HTML de las vistas previas del resultado.</param>
		/// <param name="aScreenX">Coordenada X de pantalla del clic.</param>
		/// <param name="aScreenY">Coordenada Y de pantalla del clic.</param>
		public SgClSearchPreviewsForm(string aPreviewsHtml, int aScreenX, int aScreenY)
		{
			mPreviewsHtml = aPreviewsHtml;
			InitControl(aScreenX, aScreenY);
		}

		#endregion

		#region Initialization

		private void InitControl(int aScreenX, int aScreenY)
		{
			SuspendLayout();

			Text = "Vista previa";
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			MaximizeBox = false;
			MinimizeBox = false;
			KeyPreview = true;
			StartPosition = FormStartPosition.Manual;
			Width = 420;
			Height = 220;
			Left = Math.Max(0, aScreenX - Width);
			Top = Math.Max(0, aScreenY - Height);

			mHtmlEditor = new onlyconnect.HtmlEditor();
			mHtmlEditor.Dock = DockStyle.Fill;
			Controls.Add(mHtmlEditor);

			mHtmlEditor.LoadDocument(
				"<HTML><HEAD><STYLE>BODY { FONT-FAMILY: arial,sans-serif; FONT-SIZE: small } .lim { color:#99522e } .ln2 {color:#676767}</STYLE></HEAD>"
				+ "<BODY bgColor=\"#ffffe1\"><FONT size=\"-1\">" + mPreviewsHtml + "</FONT></BODY></HTML>");

			ResumeLayout();
		}

		#endregion

		#region Overrided Methods

		/// <summary>Cierra la ventana cuando pierde el foco.</summary>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			Close();
		}

		/// <summary>Cierra la ventana con Escape.</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Escape)
			{
				Close();
			}
		}

		#endregion
	}
}
