/*
 * A named set of DxParameter objects keyed by parameter name, read from and written to a
 * <Parameters name=...> element whose children are <Parameter> elements. Adding a name that
 * already exists replaces the earlier parameter, so names stay unique. Equality compares entries
 * regardless of order.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace Minevan.Core.Data
{
	public class DxParameterCollection : IDxXmlSerializable
	{
		private Hashtable mParameters;

		private string mName;

		public DxParameterCollection()
		{
			mParameters = new Hashtable();
			mName = "";
		}

		public DxParameterCollection(XmlElement aElement)
		{
			if ( aElement.Name != "Parameters" )
				throw new ArgumentException("Invalid XmlElement; it should be a <Parameters /> Xml element");

			mName = aElement.GetAttribute("name");

			mParameters = new Hashtable();

			// Only element children are read, so whitespace and comments are skipped; a later
			// child with a repeated name overwrites an earlier one.
			foreach ( XmlNode lChildNode in aElement.ChildNodes )
				if (lChildNode.NodeType == XmlNodeType.Element)
					Add(new DxParameter((XmlElement)lChildNode));
		}

		/// <summary>
		/// The copy has its own table but holds the same DxParameter instances as the source.
		/// </summary>
		public DxParameterCollection(DxParameterCollection aParameterCollection)
		{
			this.Name = aParameterCollection.Name;
			mParameters = new Hashtable();
			foreach(DxParameter lParameter in aParameterCollection.Values)
				Add(lParameter);
		}

		public void Add(DxParameter aParameter)
		{
			string lName = aParameter.Name;

			// Removing first lets Hashtable.Add succeed for a name already present, turning the
			// add into a replacement.
			if ( mParameters.ContainsKey(lName) )
				mParameters.Remove(lName);

			mParameters.Add(lName, aParameter);
		}

		public void Add(string aName, object aValue)
		{
			Add(new DxParameter(aName, aValue));
		}

		public DxParameter Get(string aName)
		{
			// Missing names return null instead of throwing, so GetValue returns null both for a
			// missing name and for a parameter whose value is null.
			if (!mParameters.ContainsKey(aName))
				return null;
			return (DxParameter)mParameters[aName];
		}

		public object GetValue(string aName)
		{
			DxParameter lParameter = Get(aName);
			
			if ( lParameter != null )
				return lParameter.Value;

			return null;
		}

		public ICollection Values
		{
			get
			{
				return mParameters.Values;
			}
		}

		public ICollection Keys
		{
			get
			{
				return mParameters.Keys;
			}
		}

		public int Count
		{
			get
			{
				return mParameters.Count;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set	
			{
				mName = value;
			}
		}

		#region IDxXmlSerializable Members

		public XmlDocument Serialize()
		{
			XmlDocument lDoc = new XmlDocument();
			
			Serialize(lDoc);

			return lDoc;
		}

		public XmlElement Serialize(XmlNode aNode)
		{
			return Serialize(aNode, null);
		}

		public virtual XmlElement Serialize(XmlNode aNode, string aNameSpace)
		{
			XmlDocument lDoc = ( aNode.NodeType == XmlNodeType.Document ? (XmlDocument)aNode : aNode.OwnerDocument );

			XmlElement lMainElement = lDoc.CreateElement("Parameters",aNameSpace);

			lMainElement.SetAttribute("name",Name);

			aNode.AppendChild(lMainElement);
		
			// Hashtable enumeration order is unspecified, so child element order can differ from
			// insertion order.
			foreach(DxParameter lParameter in mParameters.Values)
				lParameter.Serialize(lMainElement, aNameSpace);
			
			return lMainElement;
		}
		#endregion

		#region IDxXmlSerializable Members


		public string XmlElementName
		{
			get
			{
				return "DxParameterCollection";
			}
		}

		#endregion

		public override bool Equals(object aObject)
		{
			if ( !(aObject is DxParameterCollection) )
				return false;

			DxParameterCollection lOtherCollection = (DxParameterCollection)aObject;

			if ( this.Count != lOtherCollection.Count )
				return false;

			// With equal counts, finding each of this collection's parameters in the other with
			// equal name and value shows both hold the same parameters; the collection Name is not
			// compared.
			foreach(DxParameter lParameter in this.Values)
				if ( !lOtherCollection.ContainsKey(lParameter.Name) || !lParameter.Equals(lOtherCollection.Get(lParameter.Name)) )
					return false;

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public bool ContainsKey(string aName)
		{
			return mParameters.ContainsKey(aName);
		}

		public void Remove(string aName)
		{
			if ( mParameters.ContainsKey(aName) )
				mParameters.Remove(aName);
		}
	}
}
