/*
 * Shows a description of one cube model in a dialog. The constructor stores the model, sizes and
 * positions the form, and docks a toolbar at the bottom. It then builds one HTML page in memory
 * from the model's name, description, dimensions with their levels, facts, source reports and
 * suggestions, followed by a fixed table that explains five kinds of facts. The page is handed to
 * an HtmlEditor control that fills the form. The toolbar's preview and print buttons both call the
 * editor's Print method, so they need the editor to have been created during construction.
 */
using System;
using System.Text;
using System.Net;
using System.Data.OleDb;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	public class SgClCubeDescriptionForm : DxForm
	{
		/// <summary>
		/// Supplies the text fields and collections that fill the page. It is read only in
		/// LoadHtml, which runs once from the constructor, so later changes to the model do not
		/// reach the page already shown.
		/// </summary>
		protected SgCubeModel mCubeModel;
		/// <summary>
		/// Toolbar docked at the bottom. Its height is used to size the editor, and its
		/// PreviewButton and PrintButton clicks are wired in InitControl.
		/// </summary>
		protected SgClCubeInformationToolBar mToolBar;
		/// <summary>
		/// Created in LoadHtml rather than declared with a value, so it stays null until
		/// InitControl has called LoadHtml. Both print handlers use it.
		/// </summary>
		protected onlyconnect.HtmlEditor mHtmlEditor;

		/// <summary>
		/// The model is stored before InitControl runs because LoadHtml reads it. A null model
		/// fails there when its Name is read for the header.
		/// </summary>
		public SgClCubeDescriptionForm(SgCubeModel aCubeModel)
		{
			mCubeModel = aCubeModel;
			InitControl();
		}

		/// <summary>
		/// Order matters here. The toolbar must exist before LoadHtml, which reads mToolBar.Height.
		/// The button handlers are attached only after LoadHtml, so any click finds mHtmlEditor
		/// already set.
		/// </summary>
		private void InitControl()
		{
			Text = "Descripción de base de datos";
			// Places the dialog at the main form's top-left corner, so
			// SgClApplication.Application.MainForm must already exist when this form is built.
			Top = SgClApplication.Application.MainForm.Top;
			Left = SgClApplication.Application.MainForm.Left;
			// Scales from the form's current default size rather than using fixed pixels. For a
			// 300 by 300 form this gives 600 by 750, and the int cast truncates, so a starting
			// height of 301 becomes 752, not 752.5.
			Width = (int)(2.0 * Width);
			Height = (int)(2.5 * Height);

			mToolBar = new SgClCubeInformationToolBar(this);
			mToolBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			Controls.Add(mToolBar);
			// A fixed dialog border and no maximize or minimize boxes stop the user from resizing
			// the window away from the size set above.
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			MaximizeBox = false;
			MinimizeBox = false;

			LoadHtml();

			// Both buttons call the editor's Print method and differ only in the boolean passed:
			// true for the preview button and false for the print button.
			mToolBar.PreviewButton.Click += new System.EventHandler(ShowPreviewPage);
			mToolBar.PrintButton.Click += new System.EventHandler(PrintInstructions);
		}

		/// <summary>
		/// Builds the whole page as one string, appending fragments in display order. First comes a
		/// header with the logo and the cube name. Then come optional sections for description,
		/// dimensions, facts, source reports and suggestions, each emitted only when it has
		/// content. Last comes the fixed fact-types table, which is always present. Names,
		/// descriptions and other free text from the model pass through WebUtility.HtmlEncode or
		/// HtmlMultilineText, so characters such as &lt; and &amp; show as text rather than markup.
		/// </summary>
		private void LoadHtml()
		{
			StringBuilder vStringBuilder;

			mHtmlEditor = new onlyconnect.HtmlEditor();
			mHtmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			// Leaves room for twice the toolbar height plus 5 pixels. With a form height of 750
			// and a toolbar of 28, this gives 750 - 56 - 5 = 689.
			mHtmlEditor.Height = Height - (2 * mToolBar.Height) - 5;

			vStringBuilder = new StringBuilder();

			vStringBuilder.Append("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			vStringBuilder.Append("<HTML>");
			vStringBuilder.Append("	<HEAD>");
			vStringBuilder.Append("		<TITLE>Descripción de la base de datos</TITLE>");
			vStringBuilder.Append("		<META NAME=\"Generator\" CONTENT=\"EditPlus\">");
			// Embedded stylesheet: a 70% Verdana base font, headings without margins, BLOCKQUOTE
			// indented 2em on the left, and tables with grey borders, grey header cells and white
			// data cells. This styling is how the section tables below are drawn.
			vStringBuilder.Append("		<STYLE> BODY { PADDING-RIGHT: 0px; PADDING-LEFT: 0px; FONT-SIZE: 70%; BACKGROUND: #ffffff; PADDING-BOTTOM: 0px; MARGIN: 2px 10px 0px; WIDTH: 100%; COLOR: #000000; PADDING-TOP: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H1 { MARGIN-TOP: 0em; FONT-WEIGHT: bold; MARGIN-BOTTOM: 0em; MARGIN-LEFT: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H2 { MARGIN-TOP: 0em; FONT-WEIGHT: bold; MARGIN-BOTTOM: 0em; MARGIN-LEFT: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H3 { MARGIN-TOP: 0em; FONT-WEIGHT: bold; MARGIN-BOTTOM: 0em; MARGIN-LEFT: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H4 { MARGIN-TOP: 0em; FONT-WEIGHT: bold; MARGIN-BOTTOM: 0em; MARGIN-LEFT: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H5 { MARGIN-TOP: 0em; FONT-WEIGHT: bold; MARGIN-BOTTOM: 0em; MARGIN-LEFT: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H6 { MARGIN-TOP: 0em; FONT-WEIGHT: bold; MARGIN-BOTTOM: 0em; MARGIN-LEFT: 0px; FONT-FAMILY: Verdana, Arial, Helvetica, sans-serif }");
			vStringBuilder.Append("	H1 { FONT-SIZE: 150% }");
			vStringBuilder.Append("	H2 { FONT-SIZE: 130% }");
			vStringBuilder.Append("	H3 { FONT-SIZE: 120% }");
			vStringBuilder.Append("	H4 { FONT-SIZE: 100% }");
			vStringBuilder.Append("	P { MARGIN: 0.5em 0em }");
			vStringBuilder.Append("	BLOCKQUOTE { MARGIN: 0.5em 1.5em 0.5em 2em }");
			vStringBuilder.Append("	DIV#dtHoverText { COLOR: #000066 }");
			vStringBuilder.Append("	A:link { COLOR: #0000ff }");
			vStringBuilder.Append("	A:visited { COLOR: #666699 }");
			vStringBuilder.Append("	A:hover { COLOR: #3366ff }");
			vStringBuilder.Append("	P.label { MARGIN-TOP: 1em }");		
			vStringBuilder.Append("	P.labelproc { MARGIN-TOP: 1em; COLOR: #000066 }");
			vStringBuilder.Append("	IMG { BORDER-RIGHT: medium none; BORDER-TOP: medium none; BORDER-LEFT: medium none; BORDER-BOTTOM: medium none }");
			vStringBuilder.Append("	OL { MARGIN: 0.5em 0em 0em 2em }");
			vStringBuilder.Append("	UL { MARGIN: 0.5em 0em 0em 2em }");
			vStringBuilder.Append("	LI { MARGIN-BOTTOM: 0.5em }");
			vStringBuilder.Append("	UL P { MARGIN-LEFT: 0em }");
			vStringBuilder.Append("	OL P { MARGIN-LEFT: 0em }");
			vStringBuilder.Append("	DL P { MARGIN-LEFT: 0em }");
			vStringBuilder.Append("	UL P.label { MARGIN-TOP: 0.5em }");
			vStringBuilder.Append("	OL P.label { MARGIN-TOP: 0.5em }");		
			vStringBuilder.Append("	DL { MARGIN-TOP: 0em; PADDING-LEFT: 1px }");
			vStringBuilder.Append("	DD { MARGIN-BOTTOM: 0em; MARGIN-LEFT: 1.5em }");
			vStringBuilder.Append("	DT { MARGIN-TOP: 0.5em }");
			vStringBuilder.Append("	PRE { MARGIN-TOP: 0.5em; MARGIN-BOTTOM: 0.5em }");
			vStringBuilder.Append("	PRE { FONT: 100% Courier New, Courier, mono; COLOR: #000066 }");
			vStringBuilder.Append("	CODE { FONT: 100% Courier New, Courier, mono; COLOR: #000066 }");
			vStringBuilder.Append("	.code { FONT: 100% Courier New, Courier, mono; COLOR: #000066 }");
			vStringBuilder.Append("	PRE B { LETTER-SPACING: 0.1em }");
			vStringBuilder.Append("	CODE B { LETTER-SPACING: 0.1em }");
			vStringBuilder.Append("	PRE.syntax { BORDER-RIGHT: #999999 1px solid; PADDING-RIGHT: 8px; BORDER-TOP: #999999 1px solid; MARGIN-TOP: 1em; PADDING-LEFT: 8px; BACKGROUND: #cccccc; MARGIN-BOTTOM: 1em; PADDING-BOTTOM: 4px; BORDER-LEFT: #999999 1px solid; CURSOR: text; COLOR: #000000; PADDING-TOP: 4px; BORDER-BOTTOM: #999999 1px solid }");
			vStringBuilder.Append("	DIV { MARGIN-TOP: -0.4em; WIDTH: 100% }");
			vStringBuilder.Append("	OL DIV { MARGIN-TOP: 0em }");
			vStringBuilder.Append("	UL DIV { MARGIN-TOP: 0em }");
			vStringBuilder.Append("	TABLE { BORDER-RIGHT: #999999 1px solid; BORDER-TOP: #999999 1px solid; MARGIN-TOP: 0.6em; FONT-SIZE: 100%; MARGIN-BOTTOM: 0.3em; BORDER-LEFT: #999999 0px solid; WIDTH: 100%; BORDER-BOTTOM: #999999 0px solid; BACKGROUND-COLOR: #999999 }");
			vStringBuilder.Append("	TH { BORDER-RIGHT: #999999 0px solid; PADDING-RIGHT: 6px; BORDER-TOP: #999999 0px solid; PADDING-LEFT: 6px; PADDING-BOTTOM: 4px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 4px; BORDER-BOTTOM: #999999 1px solid; TEXT-ALIGN: left }");
			vStringBuilder.Append("	TD { BORDER-RIGHT: #999999 0px solid; PADDING-RIGHT: 6px; BORDER-TOP: #999999 0px solid; PADDING-LEFT: 6px; PADDING-BOTTOM: 4px; BORDER-LEFT: #999999 1px solid; PADDING-TOP: 4px; BORDER-BOTTOM: #999999 1px solid; TEXT-ALIGN: left }");
			vStringBuilder.Append("	TH { BACKGROUND: #cccccc; VERTICAL-ALIGN: bottom }");
			vStringBuilder.Append("	TD { BACKGROUND: #ffffff; VERTICAL-ALIGN: top }");
			vStringBuilder.Append("	.tl { MARGIN-BOTTOM: 0.75em }");
			vStringBuilder.Append("	.atl { PADDING-LEFT: 1.5em; PADDING-BOTTOM: 0.75em }");
			vStringBuilder.Append("	.cfe { FONT-WEIGHT: bold }");
			vStringBuilder.Append("	.dt { MARGIN-BOTTOM: -1em }");
			vStringBuilder.Append("	.indent { MARGIN-LEFT: 1.5em }");
			vStringBuilder.Append("	.toc { CURSOR: hand; COLOR: #000000; TEXT-DECORATION: none }");
			vStringBuilder.Append("	A.toc:link { COLOR: #000000; TEXT-DECORATION: none }");
			vStringBuilder.Append("	A.toc:visited { COLOR: #000000; TEXT-DECORATION: none }");
			vStringBuilder.Append("	A.toc:hover { COLOR: #3366ff; TEXT-DECORATION: none }");
			vStringBuilder.Append("	P.toc { FONT-WEIGHT: bold }");
			vStringBuilder.Append("	.rev { BORDER-RIGHT: #ff0000 double; BORDER-TOP: #ff0000 double; MARGIN-LEFT: 1.5em; BORDER-LEFT: #ff0000 double; COLOR: #ff0000; MARGIN-RIGHT: 1.5em; BORDER-BOTTOM: #ff0000 double }");
			vStringBuilder.Append("	.copyright { FONT-WEIGHT: bold; FONT-SIZE: 10px; COLOR: #7c9cca; FONT-FAMILY: arial,helvetica }");
			vStringBuilder.Append("	</STYLE>");
			vStringBuilder.Append("	</HEAD>");
			vStringBuilder.Append("	<BODY>");
			vStringBuilder.Append("		<H1><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\minevan24x24.png\">");
			// The cube name is encoded, so a name like A&B displays literally instead of starting
			// an entity.
			vStringBuilder.Append(WebUtility.HtmlEncode(mCubeModel.Name) + "</H1>");

			// Description must not be null, because Trim is called on it. A description made only
			// of spaces or line breaks counts as empty and drops the whole Descripción table.
			if (mCubeModel.Description.Trim() != "")
			{
				vStringBuilder.Append("		<P>");
				// Each section is a one-column table: a header row holding the section title, and
				// one data row holding all the entries as paragraphs.
				vStringBuilder.Append("			<TABLE id=\"Table1\" cellSpacing=\"0\" cols=\"5\" rules=\"all\" border=\"1\" frame=\"box\">");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TH align=\"center\" width=\"80%\" colSpan=\"5\">");
				vStringBuilder.Append("						<CENTER>Descripción</CENTER>");
				vStringBuilder.Append("					</TH>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
				vStringBuilder.Append("						<P>" + HtmlMultilineText(mCubeModel.Description) + "</P>");
				vStringBuilder.Append("					</TD>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("			</TABLE>");
				vStringBuilder.Append("		</P>");
			}

			// Unlike the description, Dimensions may be null. A null or empty collection leaves
			// out the Dimensiones table entirely.
			if (mCubeModel.Dimensions != null && mCubeModel.Dimensions.Count > 0)
			{
				vStringBuilder.Append("		<P>");
				vStringBuilder.Append("			<TABLE id=\"Table2\" cellSpacing=\"0\" cols=\"5\" rules=\"all\" border=\"1\" frame=\"box\">");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TH align=\"center\" width=\"80%\" colSpan=\"5\">");
				vStringBuilder.Append("						<CENTER>Dimensiones</CENTER>");
				vStringBuilder.Append("					</TH>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");

				// Each dimension prints its icon and name, then its description even when empty,
				// then one indented line per level.
				foreach (SgDimensionModel vSgDimensionModel in mCubeModel.Dimensions)
				{
					// The icon comes from Dimension.png under ImagesPath and is separated from the
					// encoded name by a non-breaking space.
					vStringBuilder.Append("						<P><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Dimension.png\">&nbsp;" + WebUtility.HtmlEncode(vSgDimensionModel.Name) + "</P>");
					vStringBuilder.Append("						<P>" + HtmlMultilineText(vSgDimensionModel.Description) + "</P>");

					// Levels may be null, in which case the dimension shows no level lines. Each
					// level is a string that is encoded before output.
					if (vSgDimensionModel.Levels != null)
					{
						foreach (string vLevelString in vSgDimensionModel.Levels)
						{
							// The BLOCKQUOTE picks up the 2em left indent from the stylesheet, so
							// levels appear nested under their dimension.
							vStringBuilder.Append("								<BLOCKQUOTE dir=\"ltr\" style=\"MARGIN-RIGHT: 0px\"><P><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Level.png\">&nbsp;" + WebUtility.HtmlEncode(vLevelString) + "</P></BLOCKQUOTE>");
						}
					}
				}
				vStringBuilder.Append("					</TD>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("			</TABLE>");
				vStringBuilder.Append("		</P>");
			}

			// Facts follow the same rule as dimensions: a null or empty collection leaves out the
			// Hechos table.
			if (mCubeModel.Facts != null && mCubeModel.Facts.Count > 0)
			{
				vStringBuilder.Append("		<P>");
				vStringBuilder.Append("			<TABLE id=\"Table3\" cellSpacing=\"0\" cols=\"5\" rules=\"all\" border=\"1\" frame=\"box\">");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TH align=\"center\" width=\"80%\" colSpan=\"5\">");
				vStringBuilder.Append("						<CENTER>Hechos</CENTER>");
				vStringBuilder.Append("					</TH>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");

				foreach (SgFactModel vSgFactModel in mCubeModel.Facts)
				{
					vStringBuilder.Append("						<P><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Fact.png\">&nbsp;" + WebUtility.HtmlEncode(vSgFactModel.Name) + "</P>");
					
					// A blank fact description skips its paragraph, but Description must still be
					// non-null, because Trim is called on it.
					if(vSgFactModel.Description.Trim() != "")
					{
						vStringBuilder.Append("						<P>" + HtmlMultilineText(vSgFactModel.Description) + "</P>");
					}
					// Type and AggregationType are joined by string concatenation, which uses
					// their ToString text. Every fact therefore shows both lines, whatever its
					// description.
					vStringBuilder.Append("						<P>Tipo: " + vSgFactModel.Type + "</P>");
					vStringBuilder.Append("						<P>Agregación: " + vSgFactModel.AggregationType + "</P>");
				}
				vStringBuilder.Append("					</TD>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("			</TABLE>");
				vStringBuilder.Append("		</P>");
			}

			// Source reports appear only when the collection is non-null and has items. Each
			// report's name is rendered as a single-item bulleted list.
			if (mCubeModel.SourceReports != null && mCubeModel.SourceReports.Count > 0)
			{
				vStringBuilder.Append("		<P>");
				vStringBuilder.Append("			<TABLE id=\"Table3\" cellSpacing=\"0\" cols=\"5\" rules=\"all\" border=\"1\" frame=\"box\">");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TH align=\"center\" width=\"80%\" colSpan=\"5\">");
				vStringBuilder.Append("						<CENTER>Reportes fuente</CENTER>");
				vStringBuilder.Append("					</TH>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");

				foreach (SgSourceReportModel vSgSourceReportModel in mCubeModel.SourceReports)
				{
					vStringBuilder.Append("						<UL><LI>" + WebUtility.HtmlEncode(vSgSourceReportModel.Name) + "</LI></UL>");
					
					// Description, SourceInstitution and SourceChart are each shown only when
					// non-blank, and each must be non-null because Trim is called on it.
					// Institution and chart are encoded as single lines, while the description
					// keeps its line breaks.
					if(vSgSourceReportModel.Description.Trim() != "")
					{
						vStringBuilder.Append("						<P>" + HtmlMultilineText(vSgSourceReportModel.Description) + "</P>");
					}

					if(vSgSourceReportModel.SourceInstitution.Trim() != "")
					{
						vStringBuilder.Append("						<P>" + WebUtility.HtmlEncode(vSgSourceReportModel.SourceInstitution) + "</P>");
					}

					if(vSgSourceReportModel.SourceChart.Trim() != "")
					{
						vStringBuilder.Append("						<P>" + WebUtility.HtmlEncode(vSgSourceReportModel.SourceChart) + "</P>");
					}
				}
				vStringBuilder.Append("					</TD>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("			</TABLE>");
				vStringBuilder.Append("		</P>");
			}

			// Suggestions has no null check, so it must be non-null. Blank text leaves out the
			// Sugerencias y Advertencias table.
			if (mCubeModel.Suggestions.Trim() != "")
			{
				vStringBuilder.Append("		<P>");
				vStringBuilder.Append("			<TABLE id=\"Table4\" cellSpacing=\"0\" cols=\"5\" rules=\"all\" border=\"1\" frame=\"box\">");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TH align=\"center\" width=\"80%\" colSpan=\"5\">");
				vStringBuilder.Append("						<CENTER>Sugerencias y Advertencias</CENTER>");
				vStringBuilder.Append("					</TH>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("				<TR vAlign=\"top\">");
				vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
				vStringBuilder.Append("						<P>" + HtmlMultilineText(mCubeModel.Suggestions) + "</P>");
				vStringBuilder.Append("					</TD>");
				vStringBuilder.Append("				</TR>");
				vStringBuilder.Append("			</TABLE>");
				vStringBuilder.Append("		</P>");
			}

			// The fact-types reference table is emitted for every cube, whatever the model
			// contains. It has five rows (Totales, Acumulados, Saldos, Indices and Tasas), each
			// pairing a fixed explanation cell with a picture cell loaded from ImagesPath.
			vStringBuilder.Append("		<P>");
			vStringBuilder.Append("			<TABLE id=\"Table5\" cellSpacing=\"0\" cols=\"5\" rules=\"all\" border=\"1\" frame=\"box\">");
			vStringBuilder.Append("				<TR vAlign=\"top\">");
			vStringBuilder.Append("					<TH align=\"center\" width=\"337\" colSpan=\"5\">");
			vStringBuilder.Append("						<CENTER>Tipos de Hechos</CENTER>");
			vStringBuilder.Append("					</TH>");
			vStringBuilder.Append("				</TR>");
			vStringBuilder.Append("				<TR vAlign=\"top\">");
			vStringBuilder.Append("					<TD width=\"334\" colSpan=\"4\">");
			vStringBuilder.Append("						<P><STRONG>Totales</STRONG></P>");
			vStringBuilder.Append("						<P>Son aquellos datos totales que cuantifican cantidades, pudiendo ser monetarias o de unidades, como ser: Unidades vendidas, Monto ganados.</P>");
			vStringBuilder.Append("						<P>La característica de estos es que en el transcurso del tiempo se pueden sumar para obtener otros totales.</P>");
			vStringBuilder.Append("						<P>Su visualización no está restringida por las dimensiones.</P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
			vStringBuilder.Append("						<P align=\"center\"><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Totales.png\"></P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("				</TR>");

			vStringBuilder.Append("				<TR vAlign=\"top\">");
			vStringBuilder.Append("					<TD width=\"334\" colSpan=\"4\">");
			vStringBuilder.Append("						<P><STRONG>Acumulados</STRONG></P>");
			vStringBuilder.Append("						<P>Es un dato compuesto, estos se generan de la acumulación de totales en el tiempo, generalmente en un lapso anual, pudiendo variar esta acumulación de forma trimestral o mensual.</P>");
			vStringBuilder.Append("						<P>Su visualización está restringida por la dimensión Tiempo, ya que no se podrá sumar acumulados en el Tiempo, pero si se podrá comparar Acumulados para distintos años en el mismo Mes&nbsp;o Trimestre, también se podrán calcular promedios de los mismos periodos de Tiempo.</P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
			vStringBuilder.Append("						<P align=\"center\"><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Acumulados.png\"></P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("				</TR>");

			vStringBuilder.Append("				<TR vAlign=\"top\">");
			vStringBuilder.Append("					<TD width=\"334\" colSpan=\"4\">");
			vStringBuilder.Append("						<P><STRONG>Saldos</STRONG></P>");
			vStringBuilder.Append("						<P>Es un dato que como su nombre lo indica es un valor determinado en un determinado instante del tiempo, el ejemplo más claro del mismo, son los saldos de cuentas contables. Estos datos están fuertemente ligados a la dimensión Tiempo, sin la cual pierde significado, a menos que se esté visualizando un Promedio.</P>");
			vStringBuilder.Append("						<P>Su visualización está restringida por la dimensión Tiempo, esta es necesaria para poder visualizar los saldos, ya que sin ella se estarían viendo la sumarización de saldos en distintos instantes de tiempo.</P>");
			vStringBuilder.Append("						<P>Solamente si se ven promedios se puede flexibilizar esta restricción.</P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
			vStringBuilder.Append("						<P align=\"center\"><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Totales.png\"></P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("				</TR>");

			vStringBuilder.Append("				<TR vAlign=\"top\">");
			vStringBuilder.Append("					<TD width=\"334\" colSpan=\"4\">");
			vStringBuilder.Append("						<P><STRONG>Indices</STRONG></P>");
			vStringBuilder.Append("						<P>Son datos que nos indican algun Indice, este Indice puede ser una variacíón de otro dato, o un cociente específico.</P>");
			vStringBuilder.Append("						<P>Su visualización está restringida por la dimensión Tiempo, NO se podrán sumar Indices, pero si se podrán ver Promedios de los Indices.</P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
			vStringBuilder.Append("						<P align=\"center\"><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Indices.png\"></P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("				</TR>");

			vStringBuilder.Append("				<TR vAlign=\"top\">");
			vStringBuilder.Append("					<TD width=\"334\" colSpan=\"4\">");
			vStringBuilder.Append("						<P><STRONG>Tasas</STRONG></P>");
			vStringBuilder.Append("						<P>Es un tipo especial de Indice, al igual que los Indices su sumarización no puede ser la Suma, ya que no se pueden sumar Tasas, sinó será el Promedio.</P>");
			vStringBuilder.Append("						<P>Su visualización está restringida por la dimensión Tiempo, pero si se podrán ver Promedios de las Tasas.</P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("					<TD width=\"100%\" colSpan=\"4\">");
			vStringBuilder.Append("						<P align=\"center\"><IMG src=\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + "\\Tasas.png\"></P>");
			vStringBuilder.Append("					</TD>");
			vStringBuilder.Append("				</TR>");
			vStringBuilder.Append("			</TABLE>");
			vStringBuilder.Append("		</P>");
			
			vStringBuilder.Append("	</BODY>");
			vStringBuilder.Append("</HTML>");

			// Prepends the UTF-16 byte order mark. Encoding.Unicode.GetPreamble returns the two
			// bytes FF FE, and decoding them with the same encoding yields the single character
			// U+FEFF, so the text passed to the editor begins with that mark.
			string vHtml = vStringBuilder.ToString();
			byte[] vPreamble = Encoding.Unicode.GetPreamble();

			string vPreambleString = Encoding.Unicode.GetString(vPreamble, 0, vPreamble.Length);

			vHtml = vPreambleString + vHtml;

			// The editor is added to the form after the toolbar, and the document is loaded only
			// once the editor is among the form's controls.
			Controls.Add(mHtmlEditor);
			mHtmlEditor.LoadDocument(vHtml);
		}

		private void ShowPreviewPage(object sender, System.EventArgs e)
		{
			mHtmlEditor.Print(true, System.String.Empty);
		}

		private void PrintInstructions(object sender, System.EventArgs e)
		{
			mHtmlEditor.Print(false, System.String.Empty);
		}

		/// <summary>
		/// Encodes first and only then turns line breaks into &lt;br&gt;, so the inserted tags stay
		/// markup while the user's text stays literal. CRLF is replaced before a lone LF; in the
		/// other order, each \r\n would leave a stray \r before its &lt;br&gt;. For example,
		/// a&lt;b\r\nc\nd becomes a&amp;lt;b&lt;br&gt;c&lt;br&gt;d.
		/// </summary>
		private static string HtmlMultilineText(string aText)
		{
			return WebUtility.HtmlEncode(aText).Replace("\r\n", "<br>").Replace("\n", "<br>");
		}
	}
}
