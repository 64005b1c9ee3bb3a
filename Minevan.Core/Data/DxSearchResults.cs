/*
 * Groups search results by a model-type key. Each key maps to a DxParameterList of named values.
 * In XML, each key becomes a "ModelTypeResults" element carrying a "Key" attribute, and the list
 * serializes itself inside it; reading back expects that list as a "Parameters" child. AddResult
 * creates a key's list on first use, and the query methods return empty or null results for
 * unknown keys.
 */
using System;
using System.Collections;
using System.Xml;

namespace Minevan.Core.Data {
	public class DxSearchResults : IDxXmlSerializable 
	{
		/// <summary>
		/// Maps each model-type key string to its DxParameterList.
		/// </summary>
		private Hashtable mResults;

		public DxSearchResults()
		{
			mResults = new Hashtable();
		}

		public DxSearchResults(XmlElement aElement)
		{
			mResults = new Hashtable();
			foreach(XmlNode mChildNode in aElement.ChildNodes) 
				if ( mChildNode.NodeType == XmlNodeType.Element ) 
					if ( mChildNode.Name == "ModelTypeResults" )
						LoadModelTypeResults((XmlElement)mChildNode);
		}

		/// <summary>
		/// Only the first "Parameters" child is used. A repeated Key across "ModelTypeResults"
		/// elements makes Hashtable.Add throw.
		/// </summary>
		protected void LoadModelTypeResults(XmlElement aElement)
		{
			String mModelKey = aElement.GetAttribute("Key");
			// Only one parameters per model allowed

			foreach(XmlNode mChildNode in aElement.ChildNodes) {
				if ( mChildNode.NodeType == XmlNodeType.Element ) 
					if ( mChildNode.Name == "Parameters" )
					{
						XmlElement mParametersElement = (XmlElement)mChildNode;
						mResults.Add(mModelKey, new DxParameterList(mParametersElement));
						return;
					}
			}
		}

		public int ModelTypeCount {
			get {return mResults.Count;}
		}		

		/// <summary>
		/// Sums the entries across all keys, while ModelTypeCount counts only the keys.
		/// </summary>
		public int TotalResultsCount {
			get {
				int mCount = 0;
				foreach(DxParameterList mList in mResults.Values) {
					mCount += mList.Count;
				}
				return mCount;
			}
		}		

		#region IDxSerializable
		public string XmlElementName {
			get { return "DxSearchResults"; }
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
		/// A document node has no OwnerDocument, so it is used itself as the factory for new
		/// elements.
		/// </summary>
		public XmlElement Serialize(XmlNode aNode, String aNameSpace) {
			XmlDocument mDoc;
			if ( aNode.NodeType != XmlNodeType.Document )
				mDoc = aNode.OwnerDocument;
			else
				mDoc = (XmlDocument) aNode;

			XmlElement mElement = mDoc.CreateElement(XmlElementName, aNameSpace);
			aNode.AppendChild(mElement);

			foreach (String mModelTypeKey in mResults.Keys) {
				SerializeModelTypeResults(mElement, mModelTypeKey);
			}

			return mElement;
		}

		/// <summary>
		/// Returns null and writes nothing for an unknown key.
		/// </summary>
		protected XmlElement SerializeModelTypeResults(XmlNode aNode, String aModelTypeKey)
		{
			if ( !mResults.ContainsKey(aModelTypeKey) ) return null;

			DxParameterList mParameterList = (DxParameterList)mResults[aModelTypeKey];

			XmlDocument mDoc;
			if ( aNode.OwnerDocument != null )
				mDoc = aNode.OwnerDocument;
			else
				mDoc = (XmlDocument) aNode;

			XmlElement mNode = mDoc.CreateElement("ModelTypeResults");
			mNode.SetAttribute("Key", aModelTypeKey);

			aNode.AppendChild(mNode);

			mParameterList.Serialize(mNode);

			return mNode;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Names the entry after the list's current count, so the first result gets "0" and the
		/// third gets "2".
		/// </summary>
		public void AddResult(string aModelTypeKey, Object aResult)
		{
			if ( !mResults.ContainsKey(aModelTypeKey) )
				mResults.Add(aModelTypeKey, new DxParameterList());

			DxParameterList mParameterList = (DxParameterList)mResults[aModelTypeKey];

			mParameterList.Add(mParameterList.Count.ToString(), aResult);
		}

		public void AddResult(string aModelTypeKey, String aResultName, Object aResult)
		{
			if ( !mResults.ContainsKey(aModelTypeKey) )
				mResults.Add(aModelTypeKey, new DxParameterList());

			DxParameterList mParameterList = (DxParameterList)mResults[aModelTypeKey];

			mParameterList.Add(aResultName, aResult);
		}

		public ArrayList GetModelTypeKeys()
		{
			return new ArrayList(mResults.Keys);
		}

		/// <summary>
		/// Returns the values of a key's entries in list order. An unknown key gives null from the
		/// Hashtable and so an empty list.
		/// </summary>
		public ArrayList GetModelIdsByModelKey(String aModelTypeKey)
		{
			ArrayList mIds = new ArrayList();
			DxParameterList mParameters = (DxParameterList)mResults[aModelTypeKey];
			if ( mParameters == null ) return mIds;
			foreach (DxParameter mParameter in mParameters)
			{
				mIds.Add(mParameter.Value);
			}
	
			return mIds;
		}
	
		/// <summary>
		/// Returns null for an unknown key.
		/// </summary>
		public DxParameterList GetParameterListByModelKey(String aModelTypeKey)
		{
			return (DxParameterList)mResults[aModelTypeKey];
		}
		#endregion
	}
}
