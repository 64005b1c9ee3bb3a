/*
 * Wraps a single string as a model, written to and read from XML as a "String" element with one
 * "string" attribute. No ID is passed to the base, and GetAttributes and Serialize build their
 * output from this string alone.
 */
using System;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public class SgStringModel : SgModel
	{
        protected string mString;

        public SgStringModel( string aString )
		{
            mString = aString;
		}

        public SgStringModel(XmlElement aElement, SgXmlInstantiator aInstantiator)
        {
            mString = aElement.GetAttribute("string");
        }
        
		public override Hashtable GetAttributes()
		{
			Hashtable arr = new System.Collections.Hashtable();
            arr.Add( "string", mString);
            return arr;
		}

        public override string DbTableName
        {
            get
            {
                return "string";
            }
        }

        public string String
        {
            get
            {
                return mString;
            }
            set
            {
                mString = value;
            }
        }

		public override XmlElement Serialize( XmlNode aNode )
		{
			// When aNode is itself an XmlDocument its OwnerDocument is null, so the node is cast
			// and used as the document that creates the element.
			XmlDocument doc = ( aNode.OwnerDocument == null ? (XmlDocument)aNode : aNode.OwnerDocument );

            XmlElement el = doc.CreateElement(this.XmlElementName);
            el.SetAttribute("string", mString);

            aNode.AppendChild((XmlNode)el);
            return el;
		}

		public override string XmlElementName
		{
			get
			{
                return "String";
			}
		}


	}
}
