// Stand-in for the onlyconnect HtmlEditor control (a WinForms control hosting MSHTML, not served by any registry):
// only the members Minevan calls. It keeps one document of the Microsoft.mshtml stand-in for its whole life (so
// handlers hooked on its onclick stay hooked across loads), draws the BODY as wrapped text (bold, italics,
// headings, colours, links), and turns a mouse click on the drawn text into a click on the element under it,
// raised through the document's onclick. Print draws the same layout on pages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using mshtml;

namespace onlyconnect
{
	/// <summary>
	/// Shows an HTML document and raises its element clicks.
	/// </summary>
	public class HtmlEditor : ScrollableControl
	{
		#region Constants
		private const float BaseFontSize = 10f;
		private const int PageMargin = 8;
		private static readonly Color LinkColor = Color.FromArgb(0, 0, 0xCC);
		private static readonly string[] sBlockTags = { "BODY", "DIV", "P", "H1", "H2", "H3", "H4", "H5", "H6", "TABLE", "TR",
			"UL", "OL", "LI", "BLOCKQUOTE", "PRE", "HR", "FORM", "CENTER", "DL", "DT", "DD" };
		private static readonly float[] sHeadingScales = { 2f, 1.5f, 1.17f, 1f, 0.83f, 0.67f };
		#endregion

		#region Fields
		private readonly HTMLDocumentClass mDocument;
		private readonly Dictionary<string, Font> mFonts = new Dictionary<string, Font>();
		private readonly StringFormat mFormat;
		private List<HtmlRun> mRuns;
		private int mLayoutWidth;
		#endregion

		/// <summary>Creates the control with an empty document.</summary>
		public HtmlEditor()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = Color.White;
			AutoScroll = true;
			mFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
			mFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			mDocument = new HTMLDocumentClass();
			mDocument.Changed += new EventHandler(DocumentChanged);
		}

		#region Properties
		/// <summary>The document shown (the same object for the control's whole life).</summary>
		public IHTMLDocument2 Document
		{
			get { return mDocument; }
		}
		#endregion

		#region Methods
		/// <summary>Replaces the document's content by aHtml (a leading byte-order mark is ignored).</summary>
		public void LoadDocument(string aHtml)
		{
			mDocument.write(aHtml);
			mDocument.close();
		}

		/// <summary>Prints the document, or shows its print preview when aPreview.</summary>
		/// <param name="aPreview">true: preview dialog; false: print.</param>
		/// <param name="aPrinterName">Printer to use; empty for the default one.</param>
		public void Print(bool aPreview, string aPrinterName)
		{
			try
			{
				using (PrintDocument xPrint = new PrintDocument())
				{
					if (!string.IsNullOrEmpty(aPrinterName))
						xPrint.PrinterSettings.PrinterName = aPrinterName;
					List<HtmlRun> xRuns = null;
					float xTop = 0;
					xPrint.BeginPrint += delegate { xRuns = null; xTop = 0; };
					xPrint.PrintPage += delegate(object aSender, PrintPageEventArgs aArgs)
					{
						Rectangle xBounds = aArgs.MarginBounds;
						float xHeight;
						if (xRuns == null)
							xRuns = BuildLayout(aArgs.Graphics, 0, 0, xBounds.Width, out xHeight);
						float xBottom = xTop + xBounds.Height;
						float xNext = float.MaxValue;
						List<HtmlRun> xPage = new List<HtmlRun>();
						foreach (HtmlRun xRun in xRuns)
							if (xRun.Bounds.Top > xTop && xRun.Bounds.Bottom > xBottom)
								xNext = Math.Min(xNext, xRun.Bounds.Top);
						foreach (HtmlRun xRun in xRuns)
							if (xRun.Bounds.Top >= xTop && xRun.Bounds.Top < xNext)
								xPage.Add(xRun);
						DrawRuns(aArgs.Graphics, xPage, xBounds.Left, xBounds.Top - xTop);
						aArgs.HasMorePages = xNext != float.MaxValue;
						xTop = xNext;
					};
					if (aPreview)
					{
						using (PrintPreviewDialog xDialog = new PrintPreviewDialog())
						{
							xDialog.Document = xPrint;
							xDialog.ShowDialog(FindForm());
						}
					}
					else
						xPrint.Print();
				}
			}
			catch (InvalidPrinterException xException)
			{
				MessageBox.Show(FindForm(), xException.Message, "Imprimir", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		#endregion

		#region Overrided methods
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			EnsureLayout(e.Graphics);
			DrawRuns(e.Graphics, mRuns, AutoScrollPosition.X, AutoScrollPosition.Y);
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			HtmlRun xRun = HitTest(e.Location);
			Cursor = xRun != null && xRun.Link ? Cursors.Hand : Cursors.Default;
		}

		/// <summary>A left click raises the document's onclick for the element under the mouse.</summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button != MouseButtons.Left)
				return;
			HtmlRun xRun = HitTest(e.Location);
			Point xScreen = PointToScreen(e.Location);
			mDocument.FireClick(xRun != null ? xRun.Element : mDocument.body, xScreen.X, xScreen.Y);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mDocument.Changed -= new EventHandler(DocumentChanged);
				foreach (Font xFont in mFonts.Values)
					xFont.Dispose();
				mFonts.Clear();
				mFormat.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Impl
		private void DocumentChanged(object aSender, EventArgs aArgs)
		{
			mRuns = null;
			Invalidate();
		}

		private void EnsureLayout(Graphics aGraphics)
		{
			int xWidth = ClientSize.Width;
			if (mRuns != null && mLayoutWidth == xWidth)
				return;
			float xHeight;
			mRuns = BuildLayout(aGraphics, PageMargin, PageMargin, Math.Max(xWidth - 2 * PageMargin, 50), out xHeight);
			mLayoutWidth = xWidth;
			Size xMinSize = new Size(0, (int)Math.Ceiling(xHeight) + PageMargin);
			if (AutoScrollMinSize != xMinSize)
				AutoScrollMinSize = xMinSize;
		}

		private HtmlRun HitTest(Point aPoint)
		{
			if (mRuns == null)
				using (Graphics xGraphics = CreateGraphics())
					EnsureLayout(xGraphics);
			PointF xPoint = new PointF(aPoint.X - AutoScrollPosition.X, aPoint.Y - AutoScrollPosition.Y);
			foreach (HtmlRun xRun in mRuns)
				if (xRun.Bounds.Contains(xPoint))
					return xRun;
			return null;
		}

		private void DrawRuns(Graphics aGraphics, List<HtmlRun> aRuns, float aOffsetX, float aOffsetY)
		{
			foreach (HtmlRun xRun in aRuns)
			{
				float xX = xRun.Bounds.X + aOffsetX;
				float xY = xRun.Bounds.Y + aOffsetY;
				using (SolidBrush xBrush = new SolidBrush(xRun.Color))
					aGraphics.DrawString(xRun.Text, xRun.Font, xBrush, xX, xY, mFormat);
				if (xRun.Underline)
				{
					// drawn here: libgdiplus leaves out the underline of small fonts
					FontFamily xFamily = xRun.Font.FontFamily;
					float xBaseline = xY + xRun.Bounds.Height * xFamily.GetCellAscent(xRun.Font.Style) / xFamily.GetLineSpacing(xRun.Font.Style) + 1;
					using (Pen xPen = new Pen(xRun.Color))
						aGraphics.DrawLine(xPen, xX, xBaseline, xX + xRun.Bounds.Width, xBaseline);
				}
			}
		}

		/// <summary>Lays the BODY out as lines of words within aWidth.</summary>
		private List<HtmlRun> BuildLayout(Graphics aGraphics, float aLeft, float aTop, float aWidth, out float aHeight)
		{
			LayoutState xState = new LayoutState();
			xState.Graphics = aGraphics;
			xState.Left = xState.X = aLeft;
			xState.Right = aLeft + aWidth;
			xState.Y = aTop;
			HTMLGenericElementClass xBody = mDocument.body as HTMLGenericElementClass;
			TextStyle xStyle = new TextStyle();
			xStyle.Size = BaseFontSize;
			xStyle.Color = Color.Black;
			if (xBody != null)
				LayoutElement(xState, xBody, xStyle);
			NewLine(xState, false, null);
			aHeight = xState.Y;
			return xState.Runs;
		}

		private void LayoutElement(LayoutState aState, HTMLGenericElementClass aElement, TextStyle aStyle)
		{
			string xTag = aElement.tagName;
			switch (xTag)
			{
				// STYLE elements are skipped whole, so their style sheets never apply in this
				// stub, unlike MSHTML, which applies them; only inline style attributes and FONT
				// attributes change the look here.
				case "HEAD": case "STYLE": case "SCRIPT": case "TITLE":
					return;
				case "BR":
					NewLine(aState, true, GetFont(aStyle));
					return;
			}
			TextStyle xStyle = ApplyStyle(aElement, aStyle);
			bool xBlock = Array.IndexOf(sBlockTags, xTag) >= 0;
			if (xBlock)
			{
				NewLine(aState, false, null);
				if (xTag == "P" || xTag.Length == 2 && xTag[0] == 'H' && char.IsDigit(xTag[1]))
					aState.Y += GetFont(xStyle).GetHeight(aState.Graphics) / 3;
			}
			else if ((xTag == "TD" || xTag == "TH") && aState.X > aState.Left)
				aState.X += 12;
			// An element without text children, such as IMG, draws nothing and takes no space in
			// this stub, while MSHTML renders images with their size.
			foreach (object xChild in aElement.Children)
			{
				if (xChild is string)
					LayoutText(aState, (string)xChild, xStyle, aElement);
				else
					LayoutElement(aState, (HTMLGenericElementClass)xChild, xStyle);
			}
			if (xBlock)
				NewLine(aState, false, null);
		}

		private void LayoutText(LayoutState aState, string aText, TextStyle aStyle, HTMLGenericElementClass aElement)
		{
			Font xFont = GetFont(aStyle);
			string[] xWords = HtmlParser.CollapseSpaces(aText).Split(' ');
			for (int i = 0; i < xWords.Length; i++)
			{
				if (i > 0)
					aState.PendingSpace = true;
				if (xWords[i].Length == 0)
					continue;
				string xWord = xWords[i].Replace('\u00A0', ' ');
				if (aState.PendingSpace && aState.X > aState.Left)
					aState.X += aState.Graphics.MeasureString(" ", xFont, PointF.Empty, mFormat).Width;
				aState.PendingSpace = false;
				SizeF xSize = aState.Graphics.MeasureString(xWord, xFont, PointF.Empty, mFormat);
				if (aState.X + xSize.Width > aState.Right && aState.X > aState.Left)
					NewLine(aState, false, null);
				float xHeight = xFont.GetHeight(aState.Graphics);
				HtmlRun xRun = new HtmlRun();
				xRun.Text = xWord;
				xRun.Font = xFont;
				xRun.Color = aStyle.Color;
				xRun.Link = aStyle.Link;
				xRun.Underline = aStyle.Underline;
				xRun.Element = aElement;
				xRun.Bounds = new RectangleF(aState.X, aState.Y, xSize.Width, xHeight);
				aState.Runs.Add(xRun);
				aState.X += xSize.Width;
				aState.LineHeight = Math.Max(aState.LineHeight, xHeight);
			}
		}

		/// <summary>Ends the current line (an empty one too when aForce, with aFont's height).</summary>
		private static void NewLine(LayoutState aState, bool aForce, Font aFont)
		{
			if (aState.X > aState.Left || aState.LineHeight > 0)
				aState.Y += aState.LineHeight;
			else if (aForce)
				aState.Y += aFont.GetHeight(aState.Graphics);
			aState.X = aState.Left;
			aState.LineHeight = 0;
			aState.PendingSpace = false;
		}

		/// <summary>The text style inside aElement: tag defaults, FONT attributes and the inline style.</summary>
		private static TextStyle ApplyStyle(HTMLGenericElementClass aElement, TextStyle aStyle)
		{
			TextStyle xStyle = aStyle;
			string xTag = aElement.tagName;
			switch (xTag)
			{
				case "B": case "STRONG": case "TH":
					xStyle.Bold = true;
					break;
				case "I": case "EM":
					xStyle.Italic = true;
					break;
				case "U":
					xStyle.Underline = true;
					break;
				case "A":
					xStyle.Color = LinkColor;
					xStyle.Link = xStyle.Underline = aElement.getAttribute("href", 0) is string;
					break;
				case "FONT":
					string xSize = Attribute(aElement, "size");
					int xSizeValue;
					if (xSize != null && int.TryParse(xSize, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out xSizeValue))
						xStyle.Size = (xSize.StartsWith("+") || xSize.StartsWith("-") ? aStyle.Size : BaseFontSize)
							* (float)Math.Pow(1.15, xSize.StartsWith("+") || xSize.StartsWith("-") ? xSizeValue : xSizeValue - 3);
					ParseColor(Attribute(aElement, "color"), ref xStyle.Color);
					break;
				default:
					if (xTag.Length == 2 && xTag[0] == 'H' && xTag[1] >= '1' && xTag[1] <= '6')
					{
						xStyle.Bold = true;
						xStyle.Size = BaseFontSize * sHeadingScales[xTag[1] - '1'];
					}
					break;
			}
			string xInline = Attribute(aElement, "style");
			if (xInline != null)
			{
				foreach (string xDeclaration in xInline.Split(';'))
				{
					int xColon = xDeclaration.IndexOf(':');
					if (xColon < 0)
						continue;
					string xName = xDeclaration.Substring(0, xColon).Trim().ToLowerInvariant();
					string xValue = xDeclaration.Substring(xColon + 1).Trim().ToLowerInvariant();
					switch (xName)
					{
						case "color": ParseColor(xValue, ref xStyle.Color); break;
						case "text-decoration": xStyle.Underline = xValue.Contains("underline"); break;
						case "font-weight": xStyle.Bold = xValue == "bold" || xValue == "bolder" || xValue.CompareTo("600") >= 0 && char.IsDigit(xValue[0]); break;
						case "font-style": xStyle.Italic = xValue == "italic"; break;
						case "cursor": xStyle.Link = xValue == "hand" || xValue == "pointer"; break;
						case "font-size":
							// Only these keywords are read here; lengths such as 12pt or 150%
							// leave the size unchanged in this stub, whereas MSHTML applies them.
							switch (xValue)
							{
								case "xx-small": xStyle.Size = BaseFontSize * 0.6f; break;
								case "x-small": xStyle.Size = BaseFontSize * 0.75f; break;
								case "small": xStyle.Size = BaseFontSize * 0.89f; break;
								case "medium": xStyle.Size = BaseFontSize; break;
								case "large": xStyle.Size = BaseFontSize * 1.2f; break;
								case "x-large": xStyle.Size = BaseFontSize * 1.5f; break;
							}
							break;
					}
				}
			}
			// This clamp to between 5 and 48 points is the stub's own; MSHTML draws text at the
			// size the document asks for.
			xStyle.Size = Math.Max(5f, Math.Min(xStyle.Size, 48f));
			return xStyle;
		}

		private static string Attribute(HTMLGenericElementClass aElement, string aName)
		{
			return aElement.getAttribute(aName, 0) as string;
		}

		/// <summary>Reads #rgb, #rrggbb or a colour name into aColor (left as is when unreadable).</summary>
		private static void ParseColor(string aValue, ref Color aColor)
		{
			if (string.IsNullOrEmpty(aValue))
				return;
			aValue = aValue.Trim();
			int xRgb;
			if (aValue.StartsWith("#") && int.TryParse(aValue.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out xRgb))
			{
				if (aValue.Length == 4)
					aColor = Color.FromArgb(((xRgb >> 8) & 0xF) * 17, ((xRgb >> 4) & 0xF) * 17, (xRgb & 0xF) * 17);
				else if (aValue.Length == 7)
					aColor = Color.FromArgb((xRgb >> 16) & 0xFF, (xRgb >> 8) & 0xFF, xRgb & 0xFF);
				return;
			}
			Color xNamed = Color.FromName(aValue);
			if (xNamed.IsKnownColor)
				aColor = xNamed;
		}

		private Font GetFont(TextStyle aStyle)
		{
			FontStyle xStyle = (aStyle.Bold ? FontStyle.Bold : 0) | (aStyle.Italic ? FontStyle.Italic : 0);
			float xSize = (float)Math.Round(aStyle.Size, 1);
			string xKey = xSize.ToString(CultureInfo.InvariantCulture) + "/" + (int)xStyle;
			Font xFont;
			if (!mFonts.TryGetValue(xKey, out xFont))
			{
				xFont = new Font(Font.FontFamily, xSize, xStyle, GraphicsUnit.Point);
				mFonts[xKey] = xFont;
			}
			return xFont;
		}
		#endregion

		#region Layout types
		/// <summary>A word drawn at a place, and the element it belongs to.</summary>
		private class HtmlRun
		{
			public string Text;
			public Font Font;
			public Color Color;
			public bool Link;
			public bool Underline;
			public RectangleF Bounds;
			public IHTMLElement Element;
		}

		/// <summary>Inherited text style.</summary>
		private struct TextStyle
		{
			public float Size;
			public bool Bold;
			public bool Italic;
			public bool Underline;
			public bool Link;
			public Color Color;
		}

		/// <summary>Position of the layout in progress.</summary>
		private class LayoutState
		{
			public Graphics Graphics;
			public float Left;
			public float Right;
			public float X;
			public float Y;
			public float LineHeight;
			public bool PendingSpace;
			public readonly List<HtmlRun> Runs = new List<HtmlRun>();
		}
		#endregion
	}
}
