/*
 * A named value that round-trips through a <Parameter> XML element: serialization writes the
 * value's ToString and its type's full name, and parsing hands both to the shared
 * DxParameterInstantiator to rebuild a typed value. Equality compares name and value, hashing uses
 * the name, and comparison orders parameters by name.
 */
using System;

namespace Minevan.Core.Data
{
	public class DxParameter : IComparable
	{
		private string mName;
		private object mValue;

		public DxParameter(string aName, object aValue)
		{
			mName = aName;
			mValue = aValue;
		}

		public DxParameter(System.Xml.XmlElement aElement)
		{
			if ( aElement.Name != "Parameter" )
				throw new ArgumentException("Invalid XmlElement; it should be a <Parameter /> Xml element");

			mName = aElement.GetAttribute("name");
			// Without a value attribute the value stays null, matching what Serialize writes for a
			// null value.
			if ( !aElement.HasAttribute("value") )
				return;

			string lValue =	aElement.GetAttribute("value");
			string lType = aElement.GetAttribute("type");

			// For example value="42" with type "System.Int32" yields a boxed int 42; an
			// unregistered type name yields the raw string.
			mValue = DxParameterInstantiator.Instantiator.GetInstance(lType,lValue);
		}

		public string Name
		{
			get
			{
				return mName;
			}
		}

		public object Value
		{
			get
			{
				return mValue;
			}
		}

		public System.Type ValueType
		{
			get
			{
				if ( mValue != null )
					return mValue.GetType();

				return null;
			}
		}

		public void Serialize(System.Xml.XmlNode aNode)
		{
			Serialize(aNode, null);
		}

		public void Serialize(System.Xml.XmlNode aNode, string aNameSpace)
		{
			System.Xml.XmlDocument lDoc = ( aNode.NodeType == System.Xml.XmlNodeType.Document ? (System.Xml.XmlDocument)aNode : aNode.OwnerDocument );

			System.Xml.XmlElement lParameterElement = lDoc.CreateElement("Parameter",aNameSpace);
			
			lParameterElement.SetAttribute("name",mName);
			if (mValue != null)
			{
				lParameterElement.SetAttribute("value",mValue.ToString());
				lParameterElement.SetAttribute("type",mValue.GetType().FullName );
			}

			// add this element to modelnode
			aNode.AppendChild(lParameterElement);
		}

		public override bool Equals(object aObject)
		{
			// A plain string is compared against the name only, so a parameter equals its own
			// name.
			if ( aObject is string )
				return mName.Equals((string)aObject);

			DxParameter lParameter = (DxParameter)aObject;

			return mName.Equals(lParameter.Name) && object.Equals(mValue, lParameter.Value);
		}

		public override int GetHashCode()
		{
			return mName.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("Parameter: ({0}, {1})",mName,mValue);
		}

		#region IComparable Members

		public int CompareTo(object aObject)
		{
			return Name.CompareTo( ( (DxParameter)aObject ).Name );
		}

		#endregion
	}
}
