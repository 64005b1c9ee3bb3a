// Stand-in for the Microsoft.mshtml COM interop (Internet Explorer's HTML parser, not served by any registry):
// a small tolerant HTML parser and writer for the document model in Mshtml.cs (unquoted and valueless
// attributes, unclosed P/TD/TR/LI, void tags, entities, comments, raw STYLE/SCRIPT text).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace mshtml
{
	/// <summary>
	/// Parses HTML into HTMLGenericElementClass trees and writes them back.
	/// </summary>
	internal static class HtmlParser
	{
		#region Tag sets
		private static readonly string[] sVoidTags = { "AREA", "BASE", "BR", "COL", "HR", "IMG", "INPUT", "LINK", "META", "PARAM", "WBR" };
		private static readonly string[] sRawTags = { "SCRIPT", "STYLE" };
		private static readonly string[] sClosesParagraph = { "P", "DIV", "TABLE", "H1", "H2", "H3", "H4", "H5", "H6", "UL", "OL", "PRE", "BLOCKQUOTE", "HR", "FORM" };
		private static readonly string[] sCells = { "TD", "TH" };
		private static readonly string[] sRowStops = { "TR", "TABLE" };
		private static readonly string[] sRowTargets = { "TR" };
		private static readonly string[] sTableStops = { "TABLE", "TBODY", "THEAD", "TFOOT" };
		private static readonly string[] sSections = { "TBODY", "THEAD", "TFOOT" };
		private static readonly string[] sLists = { "UL", "OL" };
		private static readonly string[] sItems = { "LI" };
		#endregion

		#region Parse
		/// <summary>Parses a whole document and returns its HTML element (with HEAD and BODY).</summary>
		public static HTMLGenericElementClass ParseDocument(string aHtml, HTMLDocumentClass aDocument)
		{
			HTMLGenericElementClass xRoot = new HTMLGenericElementClass("#document", aDocument);
			ParseFragment(aHtml.TrimStart('\uFEFF'), xRoot, aDocument);

			HTMLGenericElementClass xHtml = FindChild(xRoot, "HTML");
			if (xHtml == null)
			{
				xHtml = new HTMLGenericElementClass("HTML", aDocument);
				foreach (object xNode in xRoot.Children)
					xHtml.AppendChild(xNode);
			}
			xHtml.mParent = null;

			// If the markup has no HEAD, this stub leaves the HTML element without one, whereas
			// MSHTML always supplies a HEAD element.
			HTMLGenericElementClass xHead = FindChild(xHtml, "HEAD");
			HTMLGenericElementClass xBody = null;
			foreach (HTMLGenericElementClass xElement in xHtml.Descendants(false))
				if (xElement.tagName == "BODY")
				{
					xBody = xElement;
					break;
				}
			if (xBody == null)
			{
				xBody = new HTMLGenericElementClass("BODY", aDocument);
				List<object> xNodes = new List<object>(xHtml.Children);
				xHtml.Children.Clear();
				foreach (object xNode in xNodes)
				{
					if (xNode == xHead)
						xHtml.AppendChild(xNode);
					else
						xBody.AppendChild(xNode);
				}
				xHtml.AppendChild(xBody);
			}
			return xHtml;
		}

		/// <summary>Parses aHtml and appends the nodes to aParent.</summary>
		public static void ParseFragment(string aHtml, HTMLGenericElementClass aParent, HTMLDocumentClass aDocument)
		{
			List<HTMLGenericElementClass> xOpen = new List<HTMLGenericElementClass>();
			xOpen.Add(aParent);
			int xLength = aHtml.Length;
			int i = 0;
			while (i < xLength)
			{
				int xLt = aHtml.IndexOf('<', i);
				if (xLt < 0)
				{
					AddText(xOpen, aHtml.Substring(i));
					break;
				}
				if (xLt > i)
					AddText(xOpen, aHtml.Substring(i, xLt - i));

				char xNext = xLt + 1 < xLength ? aHtml[xLt + 1] : '\0';
				// Comments are dropped here and leave no node in the tree, while MSHTML keeps each
				// comment in the document as an element of its own.
				if (string.CompareOrdinal(aHtml, xLt, "<!--", 0, 4) == 0)
				{
					int xEnd = aHtml.IndexOf("-->", xLt + 4, StringComparison.Ordinal);
					i = xEnd < 0 ? xLength : xEnd + 3;
				}
				else if (xNext == '!' || xNext == '?')
				{
					i = SkipPast(aHtml, '>', xLt);
				}
				else if (xNext == '/')
				{
					int xStart = xLt + 2;
					int xEnd = ReadName(aHtml, xStart);
					CloseTag(xOpen, aHtml.Substring(xStart, xEnd - xStart).ToUpperInvariant());
					i = SkipPast(aHtml, '>', xEnd);
				}
				else if (char.IsLetter(xNext))
				{
					i = ParseStartTag(aHtml, xLt + 1, xOpen, aDocument);
				}
				else
				{
					AddText(xOpen, "<");
					i = xLt + 1;
				}
			}
		}

		private static int ParseStartTag(string aHtml, int aStart, List<HTMLGenericElementClass> aOpen, HTMLDocumentClass aDocument)
		{
			int xLength = aHtml.Length;
			int i = ReadName(aHtml, aStart);
			string xTag = aHtml.Substring(aStart, i - aStart).ToUpperInvariant();
			HTMLGenericElementClass xElement = HTMLGenericElementClass.Create(xTag, aDocument);
			bool xSelfClosed = false;

			while (i < xLength)
			{
				while (i < xLength && char.IsWhiteSpace(aHtml[i])) i++;
				if (i >= xLength) break;
				if (aHtml[i] == '>') { i++; break; }
				if (aHtml[i] == '/')
				{
					i++;
					if (i < xLength && aHtml[i] == '>') { xSelfClosed = true; i++; break; }
					continue;
				}
				int xNameStart = i;
				while (i < xLength && !char.IsWhiteSpace(aHtml[i]) && aHtml[i] != '=' && aHtml[i] != '>' && aHtml[i] != '/') i++;
				if (i == xNameStart) { i++; continue; }
				string xName = aHtml.Substring(xNameStart, i - xNameStart);
				string xValue = "";
				int j = i;
				while (j < xLength && char.IsWhiteSpace(aHtml[j])) j++;
				if (j < xLength && aHtml[j] == '=')
				{
					j++;
					while (j < xLength && char.IsWhiteSpace(aHtml[j])) j++;
					if (j < xLength && (aHtml[j] == '"' || aHtml[j] == '\''))
					{
						int xClose = aHtml.IndexOf(aHtml[j], j + 1);
						if (xClose < 0) xClose = xLength;
						xValue = aHtml.Substring(j + 1, xClose - j - 1);
						i = Math.Min(xClose + 1, xLength);
					}
					else
					{
						int xValueStart = j;
						while (j < xLength && !char.IsWhiteSpace(aHtml[j]) && aHtml[j] != '>') j++;
						xValue = aHtml.Substring(xValueStart, j - xValueStart);
						i = j;
					}
				}
				xElement.SetAttribute(xName, WebUtility.HtmlDecode(xValue));
			}

			OpenTag(aOpen, xElement);
			bool xVoid = Array.IndexOf(sVoidTags, xTag) >= 0;
			if (!xVoid && !xSelfClosed)
			{
				// Only SCRIPT and STYLE content is kept as raw text here. TITLE and TEXTAREA
				// content is parsed as markup in this stub, while MSHTML keeps it as plain text.
				if (Array.IndexOf(sRawTags, xTag) >= 0)
				{
					int xEnd = aHtml.IndexOf("</" + xTag, i, StringComparison.OrdinalIgnoreCase);
					if (xEnd < 0) xEnd = xLength;
					if (xEnd > i)
						xElement.AppendChild(aHtml.Substring(i, xEnd - i));
					return xEnd >= xLength ? xLength : SkipPast(aHtml, '>', xEnd);
				}
				aOpen.Add(xElement);
			}
			return i;
		}

		/// <summary>Appends aElement where the open elements allow it, closing what HTML closes implicitly.</summary>
		private static void OpenTag(List<HTMLGenericElementClass> aOpen, HTMLGenericElementClass aElement)
		{
			string xTag = aElement.tagName;
			if (Array.IndexOf(sClosesParagraph, xTag) >= 0 && aOpen.Count > 1 && aOpen[aOpen.Count - 1].tagName == "P")
				aOpen.RemoveAt(aOpen.Count - 1);
			// No TBODY is inferred in this stub, so a TR written directly inside a TABLE stays a
			// child of the TABLE. MSHTML inserts an implicit TBODY between them.
			if (Array.IndexOf(sCells, xTag) >= 0)
				CloseTo(aOpen, sCells, sRowStops);
			else if (xTag == "TR")
				CloseTo(aOpen, sRowTargets, sTableStops);
			else if (Array.IndexOf(sSections, xTag) >= 0)
				CloseTo(aOpen, sSections, new string[] { "TABLE" });
			else if (xTag == "LI")
				CloseTo(aOpen, sItems, sLists);
			aOpen[aOpen.Count - 1].AppendChild(aElement);
		}

		/// <summary>Pops the nearest open element in aTargets, unless an element in aStops comes first.</summary>
		private static void CloseTo(List<HTMLGenericElementClass> aOpen, string[] aTargets, string[] aStops)
		{
			for (int i = aOpen.Count - 1; i > 0; i--)
			{
				string xTag = aOpen[i].tagName;
				if (Array.IndexOf(aTargets, xTag) >= 0)
				{
					aOpen.RemoveRange(i, aOpen.Count - i);
					return;
				}
				if (Array.IndexOf(aStops, xTag) >= 0)
					return;
			}
		}

		/// <summary>Closes the nearest open aTag (and all inside it); an end tag with no open element is ignored.</summary>
		private static void CloseTag(List<HTMLGenericElementClass> aOpen, string aTag)
		{
			for (int i = aOpen.Count - 1; i > 0; i--)
				if (aOpen[i].tagName == aTag)
				{
					aOpen.RemoveRange(i, aOpen.Count - i);
					return;
				}
		}

		private static void AddText(List<HTMLGenericElementClass> aOpen, string aText)
		{
			aOpen[aOpen.Count - 1].AppendChild(WebUtility.HtmlDecode(aText));
		}

		private static int ReadName(string aHtml, int aStart)
		{
			int i = aStart;
			while (i < aHtml.Length && (char.IsLetterOrDigit(aHtml[i]) || aHtml[i] == ':' || aHtml[i] == '-' || aHtml[i] == '_')) i++;
			return i;
		}

		private static int SkipPast(string aHtml, char aChar, int aFrom)
		{
			int xIndex = aHtml.IndexOf(aChar, aFrom);
			return xIndex < 0 ? aHtml.Length : xIndex + 1;
		}

		private static HTMLGenericElementClass FindChild(HTMLGenericElementClass aParent, string aTag)
		{
			foreach (object xChild in aParent.Children)
			{
				HTMLGenericElementClass xElement = xChild as HTMLGenericElementClass;
				if (xElement != null && xElement.tagName == aTag)
					return xElement;
			}
			return null;
		}
		#endregion

		#region Write
		/// <summary>Writes a node (element or text inside aParent) as HTML.</summary>
		public static void Write(object aNode, HTMLGenericElementClass aParent, StringBuilder aHtml)
		{
			string xText = aNode as string;
			if (xText != null)
			{
				if (aParent != null && Array.IndexOf(sRawTags, aParent.tagName) >= 0)
					aHtml.Append(xText);
				else
					aHtml.Append(Encode(xText, false));
				return;
			}
			HTMLGenericElementClass xElement = (HTMLGenericElementClass)aNode;
			aHtml.Append('<').Append(xElement.tagName);
			foreach (KeyValuePair<string, string> xAttribute in xElement.Attributes)
				aHtml.Append(' ').Append(xAttribute.Key).Append("=\"").Append(Encode(xAttribute.Value, true)).Append('"');
			aHtml.Append('>');
			if (Array.IndexOf(sVoidTags, xElement.tagName) >= 0)
				return;
			foreach (object xChild in xElement.Children)
				Write(xChild, xElement, aHtml);
			aHtml.Append("</").Append(xElement.tagName).Append('>');
		}

		private static string Encode(string aText, bool aAttribute)
		{
			StringBuilder xText = new StringBuilder(aText.Length);
			foreach (char c in aText)
			{
				switch (c)
				{
					case '&': xText.Append("&amp;"); break;
					case '<': xText.Append("&lt;"); break;
					case '>': xText.Append("&gt;"); break;
					case '\u00A0': xText.Append("&nbsp;"); break;
					case '"': xText.Append(aAttribute ? "&quot;" : "\""); break;
					default: xText.Append(c); break;
				}
			}
			return xText.ToString();
		}

		/// <summary>Collapses runs of HTML white space (not &amp;nbsp;) into one space.</summary>
		public static string CollapseSpaces(string aText)
		{
			StringBuilder xText = new StringBuilder(aText.Length);
			bool xSpace = false;
			foreach (char c in aText)
			{
				if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f')
				{
					if (!xSpace)
						xText.Append(' ');
					xSpace = true;
				}
				else
				{
					xText.Append(c);
					xSpace = false;
				}
			}
			return xText.ToString();
		}
		#endregion
	}
}
