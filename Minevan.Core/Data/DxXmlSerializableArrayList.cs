/*
 * An ArrayList that writes itself as a "DxXmlSerializableArrayList" element, with one child per
 * IDxXmlSerializable item. It rebuilds itself from such an element by asking a DxXmlInstantiator
 * for each child.
 */
using System;
using System.Collections;
using System.Xml;

namespace Minevan.Core.Data {

	public class DxXmlSerializableArrayList : ArrayList, IDxXmlSerializable	{
		public DxXmlSerializableArrayList () : base() {}

		public DxXmlSerializableArrayList (ICollection aCollection) : base(aCollection) {}

		#region Serialize related
		public DxXmlSerializableArrayList (XmlElement aElement, DxXmlInstantiator aInstantiator) {
			// Rejects any element with a different name before reading its children.
			if ( aElement.Name != this.XmlElementName) throw new ArgumentException("Element is not a valid XML serializable array list descriptor");

			foreach(XmlNode mChildNode in aElement.ChildNodes) 
				if ( mChildNode.NodeType == XmlNodeType.Element ) {
					XmlElement mObjectNode = (XmlElement)mChildNode;
                    // An element with no registered type yields null, and that null is still
                    // added, so positions follow the XML children.
                    this.Add(aInstantiator.GetInstance(mObjectNode));
            }
        }

        public XmlElement Serialize(XmlNode aNode) {
            // First, we gotta find out the node's document
            XmlDocument mDocument = (aNode.OwnerDocument == null)?(XmlDocument)aNode:aNode.OwnerDocument;

            // We create our node.
            XmlElement mNode = mDocument.CreateElement(XmlElementName);

            // Finally, we append our node.
            aNode.AppendChild(mNode);

            // Null and non-serializable items write nothing, so a reload can give a shorter list.
            int max = this.Count;
            for (int i = 0; i < max; i++) 
				if ( this[i] is IDxXmlSerializable ) {
					IDxXmlSerializable lItem = (IDxXmlSerializable) this[i];
					lItem.Serialize(mNode);
				}

            return mNode;
        }

        public XmlDocument Serialize() {
            XmlDocument mDocument = new XmlDocument();
            Serialize(mDocument);
            return mDocument;
        }

        #endregion

		#region Public methods
		public String XmlElementName {
			get {
				return "DxXmlSerializableArrayList";
			}
		}
		#endregion
	}
}
