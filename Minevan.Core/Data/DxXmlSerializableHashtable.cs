using System;
using System.Collections;
using System.Xml;

namespace Minevan.Core.Data {
	/// <summary>
	/// Stores pairs as DxXmlHashtableElement children, each with a Key and a Value. Only the
	/// indexer turns non-serializable keys into strings.
	/// </summary>
	public class DxXmlSerializableHashtable : Hashtable, IDxXmlSerializable {
		public DxXmlSerializableHashtable () : base() {}
		public DxXmlSerializableHashtable (int aCapacity) : base(aCapacity) {}
		/// <summary>
		/// Keys copied here, or added through Add, bypass the indexer and keep their original type.
		/// A non-string key stored that way is not found by the indexer's getter.
		/// </summary>
		public DxXmlSerializableHashtable (IDictionary aDictionary) : base(aDictionary) {}

		#region Serialize related
		public DxXmlSerializableHashtable (XmlElement aElement, DxXmlInstantiator aInstantiator) : base() {
			// Ok. First, we check the name of the element
			if ( aElement.Name != this.XmlElementName) throw new ArgumentException("Element is not a valid XML serializable array list descriptor");

			// Then, we go through the children elements.
			foreach(XmlNode mChildNode in aElement.ChildNodes)
				if ( mChildNode.NodeType == XmlNodeType.Element &&
					mChildNode.Name == HashtableElementName )	{

					// Ok, we're got the hashtable element node. Now, let's get the inner child element nodes...
					XmlNode mKeyNode = null;
					XmlNode mValueNode = null;

					// If a Key or Value child appears more than once, the last one wins.
					foreach(XmlNode mHashtableElementChildNode in mChildNode.ChildNodes)
						// ...we check for the nodes...
						if ( mHashtableElementChildNode.NodeType == XmlNodeType.Element ) 
							// ...to see if there's a key node...
							if (mHashtableElementChildNode.Name == HashtableElementKeyName )
								// ...in that case, we store it in mKeyNode...
								mKeyNode = mHashtableElementChildNode;
							else
								// ...else, we're supposed to have a value node...
								if (mHashtableElementChildNode.Name == HashtableElementValueName)
									// ...in that case we store it in mValueNode
									mValueNode = mHashtableElementChildNode;

					// Ok, we got both the key ( not null )...
					if ( mKeyNode != null && mValueNode != null ) {

						// ...let's create the key and the value objects by calling the
						// aInstanciator methods which return IDxXmlSerializable 
						// descendants...
						Object mKey = null, mValue = null;
						mKey = aInstantiator.GetInstance((XmlElement)mKeyNode);
						mValue = aInstantiator.GetInstance((XmlElement)mValueNode);

						// Unless the object can't be serialized, since we receive a string with
						// the union of the values.
						if (mKey == null) {
							// If the instantiator gives no object, the key falls back to its
							// trimmed text. A blank key drops the pair.
							if ( mKeyNode.InnerText == null || mKeyNode.InnerText.Trim() == "" ) continue;
							mKey = mKeyNode.InnerText.Trim();
						}

						if ( mValue == null ) {
							// Text values come back as trimmed strings, so their original type is
							// lost, e.g. the int 5 reloads as "5".
							if ( mValueNode.InnerText == null || mValueNode.InnerText.Trim() == "" ) continue;
							mValue = mValueNode.InnerText.Trim();
						}

						// Finally, let's add these objects to the Hashtable...
						this[mKey] = mValue;
					}
				}
		}
		
		protected static string HashtableElementName {
			get { return "DxXmlHashtableElement"; }
		}

		protected static string HashtableElementKeyName {
			get { return "Key"; }
		}

		protected static string HashtableElementValueName {
			get { return "Value"; }
		}

		public XmlElement Serialize(XmlNode aNode) {
			// Ok. Let's look for the node document...
			XmlDocument mDocument;
			// Only an XmlDocument has a null OwnerDocument, so aNode may be either a document or a
			// node inside one.
			if ( aNode.OwnerDocument != null ) mDocument = aNode.OwnerDocument;
			else mDocument = (XmlDocument)aNode;

			// ...next, we create our main document...
			XmlElement mMainNode = mDocument.CreateElement(this.XmlElementName);
			// The main node is attached before its children. A pair whose key or value is neither
			// serializable nor non-blank text is skipped.
			aNode.AppendChild(mMainNode);

			// ...and we start serializing the elements.
			foreach ( Object mCurrentKey in this.Keys ) {

				// ...we create the XML element node that stores both the key and the value objects...
				XmlElement mHashtableElementNode = mDocument.CreateElement(HashtableElementName);

				// ...let's have a reference to our current value
				Object mCurrentValue = this[mCurrentKey];

				// ...next, we store elements for both the key and the value...
				XmlElement mCurrentKeyNode = null, mCurrentValueNode = null;

				// ...if the currentKeyNode is serializable...
				if ( mCurrentKey is IDxXmlSerializable ) {
					// ...create the node...
					mCurrentKeyNode = mDocument.CreateElement(HashtableElementKeyName);

					// ..and let the serializable object do it's job
					((IDxXmlSerializable) mCurrentKey).Serialize(mCurrentKeyNode);
				} 
					// ...else, we CAN'T still serialize the object UNLESS it's a string...
				else {
					// ...that's for current key. If we got a valid string...
					if ( (mCurrentKey != null) && (mCurrentKey.ToString().Trim() != "")) {
						// Ok, the current key is a valid string, so we create our node...
						mCurrentKeyNode = mDocument.CreateElement(HashtableElementKeyName);
				
						// ...here it comes...
						mCurrentKeyNode.InnerText = mCurrentKey.ToString().Trim();
					} else
						// ...else we got a TAD problem: we couldn't serialize the object and
						// we can't even get a string...so, let's process the next element in the
						// hashtable...
						continue;
				}

				//Ok and...how do we do it WITH the Value?...
				if ( mCurrentValue is IDxXmlSerializable ) {
					// Simple. Let's create the node..
					mCurrentValueNode = mDocument.CreateElement(HashtableElementValueName);

					// ...and let the serializable object do it's job
					((IDxXmlSerializable) mCurrentValue).Serialize(mCurrentValueNode);
				} 
					// ...ok, now let's go with strings...
					else {
						// ...that's for current value. If we got a valid string...
						if ( (mCurrentValue != null) && (mCurrentValue.ToString().Trim() != "")) {
							// Ok, the current value is a valid string, so we create our node...
							mCurrentValueNode = mDocument.CreateElement(HashtableElementValueName);
				
							// ...here it comes...
							mCurrentValueNode.InnerText = mCurrentValue.ToString().Trim();
						} else
							// ...else we got a TAD problem: we couldn't serialize the object and
							// we can't even get a string...so, let's process the next element in the
							// hashtable...
							continue;
					}

				//Ok, lets finish by appending the nodes containing our objects to the
				//element node...
				mHashtableElementNode.AppendChild(mCurrentKeyNode);
				// Every branch that leaves a node null has already continued, so both children
				// exist here and no half pair is written.
				mHashtableElementNode.AppendChild(mCurrentValueNode);

				//...and don't forget to append our newly created element node to the
				// main node!!!
				mMainNode.AppendChild(mHashtableElementNode);
			}
			return mMainNode;
		}

		/// <summary>
		/// The new document has this table as its root element.
		/// </summary>
		public XmlDocument Serialize() {
			XmlDocument mDocument = new XmlDocument();
			Serialize(mDocument);
			return mDocument;
		}

		#endregion

		#region Public methods
		/// <summary>
		/// Returns the element in the hashtable matching key.
		/// </summary>
		public override Object this[Object key] {
			// Non-serializable keys are stored by ToString(), so 1 and "1" share one entry. A null
			// key throws NullReferenceException.
			set {
				// If key is a serializable object...
				if ( key is IDxXmlSerializable )
					// ...let's use it...
					base[key] = value;
				// ...else, let's get the string representation and add it so...
				else
					base[key.ToString()] = value;
			}
			// Lookups apply the same conversion, so this[5] reads the entry stored under "5".
			get {
				// If key is a serializable object...
				if ( key is IDxXmlSerializable )
					// ...let's use it...
					return base[key];
				// ...else, let's get the string representation and add it so...

				return base[key.ToString()];
			}
		}

		public String XmlElementName {
			get {
				return "DxXmlSerializableHashtable";
			}
		}
		#endregion
	}
}
