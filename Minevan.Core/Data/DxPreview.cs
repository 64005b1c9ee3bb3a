/*
 * Describes a highlighted preview for one grid column: a preview string, the markers wrapped
 * around matching text, and nested previews in AdditionalInfo. It serializes to a <DxPreview>
 * element whose child elements are the nested previews, and the XmlElement constructor reads that
 * shape back recursively. Null field and preview strings become empty, and null or empty markers
 * fall back to <B> and </B>.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;


namespace Minevan.Core.Data
{
	public class DxPreview : IDxXmlSerializable
	{
		/// <summary>
		/// The name of the DataGridViewColumn in a DxDataGrid control to which the preview applies
		/// </summary>
		protected string mFieldName;

		/// <summary>
		/// The preview string
		/// </summary>
		protected string mPreviewString;

		/// <summary>
		/// The string to add before every string found in PreviewString that complies with the filter
		/// </summary>
		protected string mPreHighlightElement;

		/// <summary>
		/// The string to add after every string found in PreviewString that complies with the filter
		/// </summary>
		protected string mPostHighlightElement;

		protected static string DefaultPreHighlightElement
		{
			get {return "<B>";}
		}
		protected static string DefaultPostHightlightElement
		{
			get {return "</B>";}
		}

		protected ArrayList mAdditionalInfo;
		public ArrayList AdditionalInfo
		{
			get {return mAdditionalInfo;}
		}
		public string FieldName
		{
			get {return mFieldName;}
			set {mFieldName = value;}
		}
		public string PreviewString
		{
			get {return mPreviewString;}
			set {mPreviewString = value;}
		}
		public string PreHighlithElement
		{
			get {return mPreHighlightElement;}
			set {mPreHighlightElement = value;}
		}
		public string PostHighlightElement
		{
			get {return mPostHighlightElement;}
			set {mPostHighlightElement = value;}
		}
		
		public DxPreview(string aFieldName, string aPreviewString, string aPreHighlightElement, string aPostHighlightElement)
		{
			mAdditionalInfo = new ArrayList();

			mFieldName = aFieldName == null ? "" : aFieldName;
			mPreviewString = aPreviewString == null ? "" : aPreviewString;
			// Empty markers as well as null ones take the defaults, so a preview whose highlight
			// attributes are missing in XML still gets <B> and </B>.
			mPreHighlightElement = aPreHighlightElement == null || aPreHighlightElement == "" ? DefaultPreHighlightElement : aPreHighlightElement;
			mPostHighlightElement = aPostHighlightElement == null || aPostHighlightElement == "" ? DefaultPostHightlightElement : aPostHighlightElement;
		}

		public DxPreview(string aFieldName, string aPreviewString) : this(aFieldName, aPreviewString, null, null)
		{}

		public DxPreview(string aFieldName) : this(aFieldName, null)
		{}

		/// <summary>
		/// Every child node is read as a nested preview element, recursing to any depth.
		/// </summary>
		public DxPreview(XmlElement aElement) : 
			this(aElement.GetAttribute("fieldname"), aElement.GetAttribute("previewstring"), aElement.GetAttribute("prehighlightelement"), aElement.GetAttribute("posthighlightelement"))
		{
			if (aElement.ChildNodes.Count > 0)
				foreach(XmlNode lChildNode in aElement.ChildNodes)
					mAdditionalInfo.Add(new DxPreview((XmlElement)lChildNode));
		}

		#region IDxXmlSerializable Members

		public XmlDocument Serialize()
		{
			XmlDocument lDoc = new XmlDocument();
			Serialize(lDoc);
			return lDoc;
		}

		public virtual XmlElement Serialize(XmlNode aNode)
		{
			// A Document node has no owner document, so it is used itself; any other node supplies
			// its owner.
			XmlDocument lDoc = (XmlDocument) ( aNode.OwnerDocument == null ? aNode : aNode.OwnerDocument );
			XmlElement lElement = lDoc.CreateElement(XmlElementName);

			lElement.SetAttribute("fieldname",mFieldName);
			lElement.SetAttribute("previewstring",mPreviewString);
			lElement.SetAttribute("prehighlightelement",mPreHighlightElement);
			lElement.SetAttribute("posthighlightelement",mPostHighlightElement);

			aNode.AppendChild(lElement);

			// Children are written inside this element, mirroring what the XmlElement constructor
			// reads back.
			if (mAdditionalInfo.Count > 0)
				foreach(DxPreview lChildPreview in mAdditionalInfo)
					lChildPreview.Serialize(lElement);

			return lElement;
		}

		#endregion

		public string XmlElementName
		{
			get {return "DxPreview";}
		}

		/// <summary>
		/// Scalar fields must match exactly, and nested previews are compared regardless of order:
		/// counts must be equal and each child must be contained in the other's list, which applies
		/// Equals recursively.
		/// </summary>
		public override bool Equals(object obj)
		{
			DxPreview lPreview = (DxPreview)obj;

			if (mFieldName != lPreview.mFieldName) 
				return false;
			if (mPreviewString != lPreview.mPreviewString) 
				return false;
			if (mPreHighlightElement != lPreview.mPreHighlightElement) 
				return false;
			if (mPostHighlightElement != lPreview.mPostHighlightElement) 
				return false;

			if (mAdditionalInfo.Count != lPreview.mAdditionalInfo.Count) 
				return false;
			for (int i=0; i<mAdditionalInfo.Count; i++) 
			{
				DxPreview lChildPreview = (DxPreview)mAdditionalInfo[i];
				if (!lPreview.mAdditionalInfo.Contains(lChildPreview)) 
					return false;
			}

			return true;
		}
	}
}
