/*
 * Groups search results by a model-type key, like DxSearchResults, but each key holds a
 * DxXmlSerializableArrayList of objects rather than named parameters. The class also carries a
 * caller-set result count and a duration in milliseconds, written as attributes. Reading back
 * passes a DxXmlInstantiator down to each list so it can rebuild its items. Count is independent
 * of the stored results; TotalResultsCount is the figure computed from them.
 */
using System;
using System.Collections;
using System.Xml;

namespace Minevan.Core.Data {
	public class DxSearchResults2 : IDxXmlSerializable 
	{
		private Hashtable mResults;
		/// <summary>
		/// This value is set only by callers or by XML, never by AddResult or RemoveResult.
		/// </summary>
		private int count;
		private int milliseconds;

		public DxSearchResults2()
		{
			mResults = new Hashtable();
			count = 0;
			milliseconds = 0;
		}

		/// <summary>
		/// A missing or blank attribute leaves the value at 0. Otherwise, the trimmed text goes to
		/// int.Parse.
		/// </summary>
		public DxSearchResults2(XmlElement aElement, DxXmlInstantiator aInstantiator)
		{
			mResults = new Hashtable();
			string mCount = aElement.GetAttribute("count");
			if ( mCount == null || mCount.Trim() != "" ) count = int.Parse(mCount.Trim());
			else count = 0;

			string mMilliseconds = aElement.GetAttribute("milliseconds");
			if ( mMilliseconds == null || mMilliseconds.Trim() != "" ) milliseconds = int.Parse(mMilliseconds.Trim());
			else milliseconds = 0;

			foreach(XmlNode mChildNode in aElement.ChildNodes)
				if ( mChildNode.NodeType == XmlNodeType.Element ) 
					if ( mChildNode.Name == "ModelTypeResults" )
						LoadModelTypeResults((XmlElement)mChildNode, aInstantiator );
		}

		public int Milliseconds {
			get { return milliseconds; }
			set { milliseconds = value; }
		}
		public int Count {
			get { return count; }
			set { count = value; }
		}
		public int ModelTypeCount {
			get {return mResults.Count;}
		}		

		/// <summary>
		/// Counts the items actually held in all lists, which can differ from the Count property.
		/// </summary>
		public int TotalResultsCount {
			get {
				int mCount = 0;
				foreach(DxXmlSerializableArrayList mList in mResults.Values) {
					mCount += mList.Count;
				}
				return mCount;
			}
		}		

		#region IDxSerializable
		public string XmlElementName {
			get { return "DxSearchResults2"; }
		}

		public XmlDocument Serialize() {
			XmlDocument mDoc = new XmlDocument();
			Serialize(mDoc);
			return mDoc;
		}

		public XmlElement Serialize(XmlNode aNode) {
			return Serialize(aNode, null);
		}

		/// <summary>
		/// The count and timing attributes are set before the key groups are appended.
		/// </summary>
		public XmlElement Serialize(XmlNode aNode, String aNameSpace) {
			XmlDocument mDoc;
			if ( aNode.NodeType != XmlNodeType.Document )
				mDoc = aNode.OwnerDocument;
			else
				mDoc = (XmlDocument) aNode;

			XmlElement mElement = mDoc.CreateElement(XmlElementName, aNameSpace);
			mElement.SetAttribute("count",count.ToString());
			mElement.SetAttribute("milliseconds", milliseconds.ToString());
			aNode.AppendChild(mElement);

			foreach (String mModelTypeKey in mResults.Keys) {
				SerializeModelTypeResults(mElement, mModelTypeKey);
			}

			return mElement;
		}

		/// <summary>
		/// Returns null for an unknown key. Otherwise, it writes a "ModelTypeResults" element whose
		/// child is the list's own element.
		/// </summary>
		protected XmlElement SerializeModelTypeResults(XmlNode aNode, String aModelTypeKey)
		{
			if ( !mResults.ContainsKey(aModelTypeKey) ) return null;

			DxXmlSerializableArrayList mResultsList = (DxXmlSerializableArrayList)mResults[aModelTypeKey];

			XmlDocument mDoc;
			if ( aNode.OwnerDocument != null )
				mDoc = aNode.OwnerDocument;
			else
				mDoc = (XmlDocument) aNode;

			XmlElement mNode = mDoc.CreateElement("ModelTypeResults");
			mNode.SetAttribute("Key", aModelTypeKey);

			aNode.AppendChild(mNode);

			mResultsList.Serialize(mNode);

			return mNode;
		}

		/// <summary>
		/// Uses only the first list element under each key. A repeated Key makes Hashtable.Add
		/// throw.
		/// </summary>
		protected void LoadModelTypeResults(XmlElement aElement, DxXmlInstantiator aInstantiator)
		{
			String mModelKey = aElement.GetAttribute("Key");
			// Only one parameters per model allowed

			foreach(XmlNode mChildNode in aElement.ChildNodes) {
				if ( mChildNode.NodeType == XmlNodeType.Element ) 
					if ( mChildNode.Name == "DxXmlSerializableArrayList" )
					{
						XmlElement mParametersElement = (XmlElement)mChildNode;
						mResults.Add(mModelKey, new DxXmlSerializableArrayList(mParametersElement, aInstantiator));
						return;
					}
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Creates the key's list on first use. The same object can be added more than once.
		/// </summary>
		public void AddResult(string aModelTypeKey, Object aResult)
		{
			if ( !mResults.ContainsKey(aModelTypeKey) )
				mResults.Add(aModelTypeKey, new DxXmlSerializableArrayList());

			DxXmlSerializableArrayList mList = (DxXmlSerializableArrayList)mResults[aModelTypeKey];

			mList.Add(aResult);
		}

		/// <summary>
		/// An unknown key is a no-op. Otherwise, only the first equal item is removed.
		/// </summary>
		public void RemoveResult(string aModelTypeKey, Object aResult)
		{
			if ( !mResults.ContainsKey(aModelTypeKey) )
				return;

			DxXmlSerializableArrayList mList = (DxXmlSerializableArrayList)mResults[aModelTypeKey];

			mList.Remove(aResult);
		}

		/// <summary>
		/// Returns null for an unknown key.
		/// </summary>
		public DxXmlSerializableArrayList GetResultsListByModelKey(String aModelTypeKey)
		{
			return (DxXmlSerializableArrayList)mResults[aModelTypeKey];
		}

		public ArrayList GetModelTypeKeys()
		{
			return new ArrayList(mResults.Keys);
		}
		#endregion
	}
}
