using System;

using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Data;

namespace Minevan.Core.Data
{
	/// <summary>
	/// A model's identity is its ID together with its concrete type; Equals and GetHashCode use
	/// nothing else.
	/// </summary>
	public abstract class DxModel : IDxXmlSerializable, ICloneable
	{
		/// <summary>
		/// ID to identify the model, it must be unique.
		/// </summary>
		protected int	    mID;

		/// <summary>
		/// Name of the model.
		/// </summary>
		protected string	mName;

		/// <summary>
		/// Description of the model.
		/// </summary>
		protected string	mDescription;

		/// <summary>
		/// Get the root tag name of the xml element that will be serialized by a Minevan.Core.Data.DxXmlInstantiator object
		/// </summary>
		public abstract string XmlElementName{get;}

		/// <summary>
		/// Get the name of the db table to which the object refers
		/// </summary>
		public abstract string DbTableName {get;}

		/// <summary>
		/// Leaves ID at 0 and name and description null unless a derived class sets them.
		/// </summary>
		public DxModel()
		{
		}

		public DxModel(int aID)
		{
			mID = aID;
			mName = "";
			mDescription = "";
		}

		public DxModel(XmlElement aElement, DxXmlInstantiator aInstantiator)
		{
			// The "id" attribute must parse as an integer; missing name or description attributes
			// come back as empty strings.
			mID = int.Parse(aElement.GetAttribute("id"));
			mName = aElement.GetAttribute("name");
			mDescription = aElement.GetAttribute("description");
		}
		
		public DxModel(DataRow aRow)
		{
			// The row needs "id", "name" and "description" columns with non-null values for these
			// casts to succeed.
			mID = (int)aRow["id"];
			mName = (string)aRow["name"];
			mDescription = (string)aRow["description"];
		}

		public int ID
		{
			get {return mID;}
			set {mID = value;}
		}

		public virtual string Name
		{
			get {return mName;}
			set {mName = value;}
		}

		public string Description
		{
			get {return mDescription;}
			set {mDescription = value;}
		}

		/// <summary>
		/// Uses the ID, so models that are equal under Equals always share a hash code.
		/// </summary>
		public override int GetHashCode()
		{
			return mID;
		}

		public override bool Equals(object aObject)
		{
			// Models of different concrete types never compare equal, even when their IDs match.
			if ( !this.GetType().Equals(aObject.GetType() )  )
				return false;

			return (((DxModel)aObject).mID == this.mID);		
		}

		public override string ToString()
		{
			return mName;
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
			// An XmlDocument has no OwnerDocument, so a document passed in is used directly to
			// create the element.
			XmlDocument lDoc = (XmlDocument) ( aNode.OwnerDocument == null ? aNode : aNode.OwnerDocument );
			XmlElement lElement = lDoc.CreateElement(XmlElementName);

			lElement.SetAttribute("id",mID.ToString());
			lElement.SetAttribute("name",mName);
			lElement.SetAttribute("description",mDescription);

			// The element becomes a child of aNode; Serialize() makes it the document root.
			aNode.AppendChild(lElement);

			return lElement;
		}

		#endregion

		/// <summary>
		/// Keys match the XML attribute names written by Serialize.
		/// </summary>
		public virtual Hashtable GetAttributes()
		{
			Hashtable lResult = new Hashtable();

			lResult.Add("id",mID);
			lResult.Add("name",mName);
			lResult.Add("description",mDescription);

			return lResult;
		}

		public virtual string GetToolTip()
		{
			// Tooltip labels are user-facing text; the description line is added only when it is
			// not blank.
			string lToolTip = "Nombre: " + this.mName;
			if (!this.mDescription.Trim().Equals(""))
				lToolTip = lToolTip + "\nDescripción: " + this.mDescription;
			return lToolTip;
		}

		public virtual object Clone()
		{
			// Derived models must override Clone; the base version always throws.
			throw new NotImplementedException("Cloning for this model type: \"" + this.GetType() + "\" was not implemented");
		}
	}
}
