/*
 * Wraps a single bool as a model. It serializes to a "Bool" element that has only a "bool"
 * attribute, without the base model's attributes, and GetAttributes reports the same value as
 * text.
 */
using System;
using System.Collections;
using System.Xml;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Modelo que provee un contenedor de Boolean.
	/// </summary>
	public class SgBoolModel:SgModel
	{
		#region Member Variables
		
		protected bool mBool;
		
		#endregion
		#region Contructors

		public SgBoolModel(bool aBool) : base()
		{
			mBool = aBool;
		}

		public SgBoolModel(System.Xml.XmlElement aElement, SgXmlInstantiator aInstantiator)
		{
			// bool.Parse accepts "True" or "False" in any case, which matches what bool.ToString
			// writes in Serialize.
			mBool = bool.Parse(aElement.GetAttribute("bool"));
		}
		#endregion
		#region Properties

		public override Hashtable GetAttributes()
		{
			Hashtable attributes = new Hashtable();
			attributes.Add("bool", mBool.ToString());
			return attributes;
		}
		
		public override string DbTableName
		{
			get{return "bool";}
		}
		
		/// <summary>
		/// Captura el valor de la propiedad Bool
		/// </summary>
		public bool Bool
		{
			get{return mBool;}
			set{mBool = value;}
		}

        public override XmlElement Serialize(XmlNode aNode)
        {
            // When aNode is itself an XmlDocument, its OwnerDocument is null, so the node itself
            // is used as the document.
            XmlDocument doc = (aNode.OwnerDocument == null) ? (XmlDocument)aNode : aNode.OwnerDocument;

            XmlElement element = doc.CreateElement(XmlElementName);
            element.SetAttribute("bool", mBool.ToString());

            aNode.AppendChild(element);
            return element;
        }

        public override string XmlElementName
        {
            get { return "Bool"; }
        }
		#endregion
	}
}
