using System;
using System.Xml;
using System.Collections;

namespace Minevan.Core.Data {
	/// <summary>
	/// Maps XML element names to types. Each type needs a public constructor taking (XmlElement,
	/// DxXmlInstantiator), or Activator.CreateInstance throws.
	/// </summary>
	public class DxXmlInstantiator {
        protected Hashtable mClasses;

        public DxXmlInstantiator() {
            mClasses = new Hashtable();
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException if the name is already registered.
        /// </summary>
        public void Add(string mXmlElementName, Type mType) {
            mClasses.Add(mXmlElementName, mType);
        }

        /// <summary>
        /// Creates an IDxXmlSerializable object out of the aDocument.DocumentElement.
        /// </summary>
        /// <param name="aDocument"></param>
        /// <returns></returns>
        public object GetInstance(XmlDocument aDocument) {
            return GetInstance(aDocument.DocumentElement);
        }

        /// <summary>
        /// Creates an IDxXmlSerializable object out of aElement.
        /// </summary>
        /// <param name="aElement"></param>
        /// <returns></returns>
        public object GetInstance(XmlElement aElement) {
            // Lookup uses the qualified Name, so a prefixed element does not match an unprefixed
            // registration.
            string mXmlElementName = aElement.Name;
            Type mType = (Type) mClasses[mXmlElementName];
            if (mType != null) {
                // Passing this along lets nested elements resolve against the same registrations.
                return Activator.CreateInstance(mType, new object[]{aElement, this});
            }
            return null;
        }


        /// <summary>
        /// Determines if, for the given aElement, an instance of an IDxXmlSerializable class
        /// can be returned.
        /// If false GetInstance(XmlElement aElement) would return null.
        /// </summary>
        /// <param name="aElement"></param>
        /// <returns></returns>
        public bool CanBeInstanced(XmlElement aElement) {
            return mClasses.ContainsKey(aElement.Name);
        }

    }
}
