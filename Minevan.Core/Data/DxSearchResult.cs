/*
 * Represents one search hit: an id, a result-type string, a related-result flag, and two lists
 * holding preview objects and related hits. It round-trips through XML. Serialize writes the three
 * attributes plus a "PreviewsList" and a "RelatedResults" child element. The XmlElement
 * constructor reads them back and passes each child of those two containers to a
 * DxXmlInstantiator, which builds the stored objects. The Add methods skip items already present,
 * but the lists returned by the properties can be changed directly.
 */
using System;
using System.Collections;
using System.Xml;

namespace Minevan.Core.Data {
	public class DxSearchResult :
        IDxXmlSerializable
	{
        protected int						mID;
        protected string					mResultType;
        protected ArrayList					mPreviewsList;
        protected ArrayList					mRelatedSearchResults;
		protected bool						mIsRelatedResult;

		/// <summary>
		/// Both lists start empty, never null, so the load, add and count members can use them
		/// without checks.
		/// </summary>
		public DxSearchResult(int aID, string aResultType, bool aIsRelatedResult)
		{
			mID = aID;
			mResultType = aResultType;
			mIsRelatedResult = aIsRelatedResult;
			mPreviewsList = new ArrayList();
			mRelatedSearchResults = new ArrayList();
		}

		public DxSearchResult(int aID, string aResultType) : this(aID, aResultType, false) {}
		public DxSearchResult(int aID) : this(aID, null, false) {}
		public DxSearchResult() : this(0, null, false) {}

		#region Serialize

		/// <summary>
		/// Needs the "id" and "isrelatedresult" attributes; if either is missing, parsing the empty
		/// string throws. A missing "resultType" becomes an empty string, not null.
		/// </summary>
		public DxSearchResult(XmlElement aElement, DxXmlInstantiator aInstantiator ) :
			this(int.Parse(aElement.GetAttribute("id")), aElement.GetAttribute("resultType"), bool.Parse(aElement.GetAttribute("isrelatedresult"))){

			// Only elements named after the two container properties are read. Any other child is
			// ignored.
			foreach(XmlNode mChildNode in aElement.ChildNodes)
                if (mChildNode.NodeType == XmlNodeType.Element)
                    if (mChildNode.Name == DxSearchResult.PreviewsSerializableName)
                        LoadPreviews((XmlElement)mChildNode, aInstantiator);
					else if (mChildNode.Name == DxSearchResult.RelatedResultsSerializableName)
						LoadRelatedResults((XmlElement)mChildNode, aInstantiator);
		}

		/// <summary>
		/// This name is shared by Serialize and the constructor, so both sides stay in step.
		/// </summary>
		protected static string PreviewsSerializableName {
			get {
                return "PreviewsList";
			}
		}

		protected static string RelatedResultsSerializableName {
			get {
				return "RelatedResults";
			}
		}

        /// <summary>
        /// When aNode is itself an XmlDocument, its OwnerDocument is null, so it is cast and used
        /// directly.
        /// </summary>
        public XmlElement Serialize(XmlNode aNode) {
            // First, we gotta find out the node's document
            XmlDocument mDocument = (aNode.OwnerDocument == null)?(XmlDocument)aNode:aNode.OwnerDocument;

            // We create our node.
            XmlElement mNode = mDocument.CreateElement(XmlElementName);

            // We add out attributes
            mNode.SetAttribute("id", mID.ToString());
            mNode.SetAttribute("resultType", mResultType);
			mNode.SetAttribute("isrelatedresult", mIsRelatedResult.ToString());

            // We add our previews list
            XmlElement mPreviewsListElement = mDocument.CreateElement(DxSearchResult.PreviewsSerializableName);
            // Only IDxXmlSerializable items are written. Other objects leave no trace and are gone
            // after a reload.
            foreach(object mPreviewObject in mPreviewsList)
                if (mPreviewObject is IDxXmlSerializable)
                    ((IDxXmlSerializable)mPreviewObject).Serialize(mPreviewsListElement);

			// We add our related searchresult list
			XmlElement mRelatedResultsElement = mDocument.CreateElement(DxSearchResult.RelatedResultsSerializableName);
			foreach(object mResultObject in mRelatedSearchResults)
				if (mResultObject is IDxXmlSerializable)
					((IDxXmlSerializable)mResultObject).Serialize(mRelatedResultsElement);

            // Both containers are appended even when empty, so a reload still finds them.
            mNode.AppendChild(mPreviewsListElement);
			mNode.AppendChild(mRelatedResultsElement);

            // Finally, we append our node.
            aNode.AppendChild(mNode);

            return mNode;
        }

        /// <summary>
        /// Builds a fresh document with this result as its root element.
        /// </summary>
        public XmlDocument Serialize() {
            XmlDocument mDocument = new XmlDocument();
            Serialize(mDocument);
            return mDocument;
        }

		#endregion

		#region Public methods
		/// <summary>
		/// A DxXmlInstantiator has to be registered under this name to rebuild this type from
		/// nested XML.
		/// </summary>
		public string XmlElementName {
			get {
				return "DxSearchResult";
			}
		}

		public bool IsRelatedResult {
			get { return mIsRelatedResult; }
			set { mIsRelatedResult = value; }
		}

		public bool HasRelatedResults {
			get { return mRelatedSearchResults != null && mRelatedSearchResults.Count > 0; }
		}

        public int ID
        {
            set { mID = value; }
            get { return mID; }
        }

        public string ResultType{
            set{ mResultType = value; }
            get{ return mResultType; }
        }

        /// <summary>
        /// Returns the live list. Adding through it bypasses the duplicate check in AddPreview.
        /// </summary>
        public ArrayList PreviewsList
        {
            get { return mPreviewsList; }
		}

		public ArrayList RelatedResultsList
		{
			get { return mRelatedSearchResults; }
		}

        /// <summary>
        /// Child elements the instantiator has no type for give null and are skipped.
        /// </summary>
        protected void LoadPreviews(XmlElement aElement, DxXmlInstantiator aInstantiator) {
            foreach(XmlNode mChildNode in aElement.ChildNodes)
				if (mChildNode.NodeType == XmlNodeType.Element) {
					XmlElement mPreviewNode = (XmlElement)mChildNode;
					object mInstance = aInstantiator.GetInstance(mPreviewNode);
					if (mInstance != null) mPreviewsList.Add(mInstance);
				}
        }

        /// <summary>
        /// Duplicates are detected with Contains, which uses Equals.
        /// </summary>
        public void AddPreview(object aPreview) {
            if (!mPreviewsList.Contains(aPreview))
                mPreviewsList.Add(aPreview);
        }

        public void RemovePreview(object aPreview) {
            mPreviewsList.Remove(aPreview);
        }

        /// <summary>
        /// An index at or past the end is ignored. Any other value goes straight to RemoveAt.
        /// </summary>
        public void RemovePreview(int aIndex) {
            if (aIndex < mPreviewsList.Count)
                mPreviewsList.RemoveAt(aIndex);
        }

        /// <summary>
        /// This mirrors LoadPreviews, including skipping elements with no registered type.
        /// </summary>
        protected void LoadRelatedResults(XmlElement aElement, DxXmlInstantiator aInstantiator) {
			foreach(XmlNode mChildNode in aElement.ChildNodes)
				if (mChildNode.NodeType == XmlNodeType.Element) {
					XmlElement mSearchResultElement = (XmlElement)mChildNode;
					object mInstance = aInstantiator.GetInstance(mSearchResultElement);
					if (mInstance != null) mRelatedSearchResults.Add(mInstance);
				}
		}

		public void AddRelatedResult(object aRelatedResult) {
			if (!mRelatedSearchResults.Contains(aRelatedResult))
				mRelatedSearchResults.Add(aRelatedResult);
		}

		public void RemoveRelatedResult(object aRelatedResult) {
			mRelatedSearchResults.Remove(aRelatedResult);
		}

		public void RemoveRelatedResult(int aIndex) {
			if (aIndex < mRelatedSearchResults.Count)
				mRelatedSearchResults.RemoveAt(aIndex);
		}
		#endregion
    }
}
