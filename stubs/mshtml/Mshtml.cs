// Stand-in for the Microsoft.mshtml COM interop (Internet Explorer's HTML document model, not served by any
// registry): only the members Minevan calls. The document is a real tree, built by a tolerant HTML parser
// (HtmlParser.cs); innerHTML/outerHTML re-parse, and a click on an element raises the document's onclick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

[assembly: InternalsVisibleTo("onlyconnect")]

namespace mshtml
{
	#region Interfaces and delegates

	/// <summary>An element of the document.</summary>
	public interface IHTMLElement
	{
		/// <summary>Tag name, upper case (DIV, A...).</summary>
		string tagName { get; }
		/// <summary>The id attribute, or "".</summary>
		string id { get; }
		/// <summary>The text of the element and its descendants.</summary>
		string innerText { get; }
		/// <summary>The markup of the children; setting it re-parses them.</summary>
		string innerHTML { get; set; }
		/// <summary>The markup of the element; setting it replaces the element by the parsed markup.</summary>
		string outerHTML { get; set; }
		/// <summary>The parent element, or null.</summary>
		IHTMLElement parentElement { get; }
		/// <summary>The attribute's value, or DBNull when the element has no such attribute.</summary>
		object getAttribute(string strAttributeName, int lFlags = 0);
		/// <summary>Clicks the element: raises the document's onclick with this element as source.</summary>
		void click();
	}

	/// <summary>An anchor (A) element.</summary>
	public interface IHTMLAnchorElement
	{
		/// <summary>The href attribute, or "".</summary>
		string href { get; }
	}

	/// <summary>Elements found by a query, in document order.</summary>
	public interface IHTMLElementCollection : IEnumerable
	{
		/// <summary>Number of elements.</summary>
		int length { get; }
	}

	/// <summary>The event passed to event handlers.</summary>
	public interface IHTMLEventObj
	{
		/// <summary>The element the event happened on.</summary>
		IHTMLElement srcElement { get; }
		/// <summary>Screen coordinates of the mouse.</summary>
		int screenX { get; }
		int screenY { get; }
	}

	/// <summary>The document (dispatch view).</summary>
	public interface DispHTMLDocument
	{
		/// <summary>The BODY element.</summary>
		IHTMLElement body { get; }
	}

	/// <summary>The document.</summary>
	public interface IHTMLDocument2
	{
		/// <summary>The BODY element.</summary>
		IHTMLElement body { get; }
		/// <summary>Writes markup; the first write after a close starts a new document.</summary>
		void write(params object[] psarray);
		/// <summary>Ends writing: parses what was written and replaces the document's content.</summary>
		void close();
	}

	/// <summary>Handler of the document's onclick; returns false to cancel the default action.</summary>
	public delegate bool HTMLDocumentEvents2_onclickEventHandler(IHTMLEventObj pEvtObj);

	/// <summary>Events of the document.</summary>
	public interface HTMLDocumentEvents2_Event
	{
		/// <summary>Raised when an element of the document is clicked.</summary>
		event HTMLDocumentEvents2_onclickEventHandler onclick;
	}

	#endregion

	#region Document

	/// <summary>
	/// An HTML document: element tree, queries by id and tag, and the onclick event.
	/// </summary>
	public class HTMLDocumentClass : DispHTMLDocument, IHTMLDocument2, HTMLDocumentEvents2_Event
	{
		#region Fields
		private HTMLGenericElementClass mDocumentElement;
		private StringBuilder mWriteBuffer;
		#endregion

		/// <summary>Creates an empty document (HTML, HEAD, BODY).</summary>
		public HTMLDocumentClass()
		{
			write("<HTML><HEAD></HEAD><BODY></BODY></HTML>");
			close();
		}

		#region Events
		/// <summary>Raised when an element is clicked.</summary>
		public event HTMLDocumentEvents2_onclickEventHandler onclick;

		/// <summary>Raised whenever the tree changes (load, innerHTML, outerHTML).</summary>
		internal event EventHandler Changed;
		#endregion

		#region Properties
		/// <summary>The HTML element.</summary>
		internal HTMLGenericElementClass DocumentElement
		{
			get { return mDocumentElement; }
		}

		/// <summary>The BODY element.</summary>
		public IHTMLElement body
		{
			get { return FindFirst(mDocumentElement, "BODY"); }
		}
		#endregion

		#region Methods
		/// <summary>Writes markup (the first write after a close starts a new document).</summary>
		public void write(params object[] psarray)
		{
			if (mWriteBuffer == null)
				mWriteBuffer = new StringBuilder();
			if (psarray != null)
				foreach (object xPart in psarray)
					mWriteBuffer.Append(xPart);
		}

		/// <summary>Parses what was written and makes it the document's content.</summary>
		public void close()
		{
			string xHtml = mWriteBuffer == null ? "" : mWriteBuffer.ToString();
			mWriteBuffer = null;
			mDocumentElement = HtmlParser.ParseDocument(xHtml, this);
			NotifyChanged();
		}

		/// <summary>The first element whose id is aId (case-insensitive), or null.</summary>
		public IHTMLElement getElementById(string aId)
		{
			foreach (HTMLGenericElementClass xElement in mDocumentElement.Descendants(true))
				if (string.Equals(xElement.id, aId, StringComparison.OrdinalIgnoreCase))
					return xElement;
			return null;
		}

		/// <summary>The elements with tag aTagName ("*" for all), in document order.</summary>
		public IHTMLElementCollection getElementsByTagName(string aTagName)
		{
			List<IHTMLElement> xList = new List<IHTMLElement>();
			foreach (HTMLGenericElementClass xElement in mDocumentElement.Descendants(true))
				if (aTagName == "*" || string.Equals(xElement.tagName, aTagName, StringComparison.OrdinalIgnoreCase))
					xList.Add(xElement);
			return new HTMLElementCollection(xList);
		}

		/// <summary>Raises onclick for aElement at the given screen point.</summary>
		internal bool FireClick(IHTMLElement aElement, int aScreenX, int aScreenY)
		{
			HTMLDocumentEvents2_onclickEventHandler xHandler = onclick;
			if (xHandler == null)
				return true;
			return xHandler(new HTMLEventObj(aElement, aScreenX, aScreenY));
		}

		internal void NotifyChanged()
		{
			EventHandler xHandler = Changed;
			if (xHandler != null)
				xHandler(this, EventArgs.Empty);
		}

		private static IHTMLElement FindFirst(HTMLGenericElementClass aRoot, string aTag)
		{
			foreach (HTMLGenericElementClass xElement in aRoot.Descendants(true))
				if (xElement.tagName == aTag)
					return xElement;
			return null;
		}
		#endregion
	}

	#endregion

	#region Elements

	/// <summary>
	/// An element: tag, attributes (case-insensitive names, in order) and children (elements and text strings).
	/// </summary>
	public class HTMLGenericElementClass : IHTMLElement
	{
		#region Fields
		private readonly string mTagName;
		private readonly List<KeyValuePair<string, string>> mAttributes = new List<KeyValuePair<string, string>>();
		private readonly List<object> mChildren = new List<object>();
		internal HTMLGenericElementClass mParent;
		internal HTMLDocumentClass mDocument;
		#endregion

		internal HTMLGenericElementClass(string aTagName, HTMLDocumentClass aDocument)
		{
			mTagName = aTagName.ToUpperInvariant();
			mDocument = aDocument;
		}

		/// <summary>Makes the element class the interop uses for the tag.</summary>
		internal static HTMLGenericElementClass Create(string aTagName, HTMLDocumentClass aDocument)
		{
			switch (aTagName.ToUpperInvariant())
			{
				case "A": return new HTMLAnchorElementClass(aDocument);
				case "DIV": return new HTMLDivElementClass(aDocument);
				default: return new HTMLGenericElementClass(aTagName, aDocument);
			}
		}

		#region Tree
		/// <summary>Children: HTMLGenericElementClass or string (decoded text).</summary>
		internal List<object> Children
		{
			get { return mChildren; }
		}

		internal void AppendChild(object aNode)
		{
			HTMLGenericElementClass xElement = aNode as HTMLGenericElementClass;
			if (xElement != null)
			{
				xElement.mParent = this;
				mChildren.Add(xElement);
			}
			else if (mChildren.Count > 0 && mChildren[mChildren.Count - 1] is string)
				mChildren[mChildren.Count - 1] = (string)mChildren[mChildren.Count - 1] + (string)aNode;
			else
				mChildren.Add(aNode);
		}

		internal void SetAttribute(string aName, string aValue)
		{
			if (FindAttribute(aName, false) < 0)
				mAttributes.Add(new KeyValuePair<string, string>(aName, aValue));
		}

		/// <summary>This element (if aSelf) and its descendants, in document order.</summary>
		internal IEnumerable<HTMLGenericElementClass> Descendants(bool aSelf)
		{
			if (aSelf)
				yield return this;
			foreach (object xChild in mChildren.ToArray())
			{
				HTMLGenericElementClass xElement = xChild as HTMLGenericElementClass;
				if (xElement != null)
					foreach (HTMLGenericElementClass xDescendant in xElement.Descendants(true))
						yield return xDescendant;
			}
		}

		private int FindAttribute(string aName, bool aCaseSensitive)
		{
			StringComparison xComparison = aCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			for (int i = 0; i < mAttributes.Count; i++)
				if (string.Equals(mAttributes[i].Key, aName, xComparison))
					return i;
			return -1;
		}
		#endregion

		#region IHTMLElement
		public string tagName
		{
			get { return mTagName; }
		}

		public string id
		{
			get
			{
				int i = FindAttribute("id", false);
				return i < 0 ? "" : mAttributes[i].Value;
			}
		}

		public IHTMLElement parentElement
		{
			get { return mParent; }
		}

		public string innerText
		{
			get
			{
				StringBuilder xText = new StringBuilder();
				AppendText(xText);
				return xText.ToString().Trim();
			}
		}

		public string innerHTML
		{
			get
			{
				StringBuilder xHtml = new StringBuilder();
				foreach (object xChild in mChildren)
					HtmlParser.Write(xChild, this, xHtml);
				return xHtml.ToString();
			}
			set
			{
				foreach (object xChild in mChildren)
					if (xChild is HTMLGenericElementClass)
						((HTMLGenericElementClass)xChild).mParent = null;
				mChildren.Clear();
				HtmlParser.ParseFragment(value ?? "", this, mDocument);
				if (mDocument != null)
					mDocument.NotifyChanged();
			}
		}

		public string outerHTML
		{
			get
			{
				StringBuilder xHtml = new StringBuilder();
				HtmlParser.Write(this, mParent, xHtml);
				return xHtml.ToString();
			}
			set
			{
				if (mParent == null)
					throw new InvalidOperationException("outerHTML: the element has no parent.");
				HTMLGenericElementClass xHolder = new HTMLGenericElementClass(mParent.tagName, mDocument);
				HtmlParser.ParseFragment(value ?? "", xHolder, mDocument);
				int xIndex = mParent.mChildren.IndexOf(this);
				mParent.mChildren.RemoveAt(xIndex);
				foreach (object xNode in xHolder.mChildren)
				{
					if (xNode is HTMLGenericElementClass)
						((HTMLGenericElementClass)xNode).mParent = mParent;
					mParent.mChildren.Insert(xIndex++, xNode);
				}
				mParent = null;
				if (mDocument != null)
					mDocument.NotifyChanged();
			}
		}

		/// <summary>lFlags 1 = case-sensitive name; otherwise case-insensitive.</summary>
		public object getAttribute(string strAttributeName, int lFlags = 0)
		{
			int i = FindAttribute(strAttributeName, (lFlags & 1) != 0);
			return i < 0 ? (object)DBNull.Value : mAttributes[i].Value;
		}

		public void click()
		{
			if (mDocument != null)
				mDocument.FireClick(this, 0, 0);
		}
		#endregion

		#region Impl
		/// <summary>Attributes in order, for serialization.</summary>
		internal List<KeyValuePair<string, string>> Attributes
		{
			get { return mAttributes; }
		}

		private void AppendText(StringBuilder aText)
		{
			if (mTagName == "STYLE" || mTagName == "SCRIPT")
				return;
			if (mTagName == "BR")
				aText.Append("\r\n");
			foreach (object xChild in mChildren)
			{
				if (xChild is string)
					aText.Append(HtmlParser.CollapseSpaces((string)xChild));
				else
					((HTMLGenericElementClass)xChild).AppendText(aText);
			}
		}
		#endregion
	}

	/// <summary>An A element.</summary>
	public class HTMLAnchorElementClass : HTMLGenericElementClass, IHTMLAnchorElement
	{
		internal HTMLAnchorElementClass(HTMLDocumentClass aDocument) : base("A", aDocument)
		{}

		public string href
		{
			get
			{
				object xHref = getAttribute("href", 0);
				return xHref is string ? (string)xHref : "";
			}
		}
	}

	/// <summary>A DIV element.</summary>
	public class HTMLDivElementClass : HTMLGenericElementClass
	{
		internal HTMLDivElementClass(HTMLDocumentClass aDocument) : base("DIV", aDocument)
		{}
	}

	#endregion

	#region Helpers

	/// <summary>A list of elements.</summary>
	internal class HTMLElementCollection : IHTMLElementCollection
	{
		private readonly List<IHTMLElement> mElements;

		internal HTMLElementCollection(List<IHTMLElement> aElements)
		{
			mElements = aElements;
		}

		public int length
		{
			get { return mElements.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return mElements.GetEnumerator();
		}
	}

	/// <summary>A click event.</summary>
	internal class HTMLEventObj : IHTMLEventObj
	{
		private readonly IHTMLElement mSrcElement;
		private readonly int mScreenX;
		private readonly int mScreenY;

		internal HTMLEventObj(IHTMLElement aSrcElement, int aScreenX, int aScreenY)
		{
			mSrcElement = aSrcElement;
			mScreenX = aScreenX;
			mScreenY = aScreenY;
		}

		public IHTMLElement srcElement { get { return mSrcElement; } }
		public int screenX { get { return mScreenX; } }
		public int screenY { get { return mScreenY; } }
	}

	#endregion
}
