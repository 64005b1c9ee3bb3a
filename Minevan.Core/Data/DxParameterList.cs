/*
 * An ordered list of DxParameter objects read from or written to a <Parameters> element, accessed
 * by index rather than by name.
 */
using System;
using System.Collections;
using System.Xml;

namespace Minevan.Core.Data
{
	public class DxParameterList
	{
		private ArrayList mParameters;

		public DxParameterList()
		{
			mParameters = new ArrayList();
		}

		public DxParameterList(XmlElement aElement)
		{
			if ( aElement.Name != "Parameters" )
				throw new ArgumentException("Invalid XmlElement; it should be a <Parameters /> Xml element");

			mParameters = new ArrayList();

			foreach ( XmlNode lChildNode in aElement.ChildNodes )
				if (lChildNode.NodeType == XmlNodeType.Element)
					Add(new DxParameter((XmlElement)lChildNode));
		}

		public void Add(DxParameter aParameter)
		{
			// Contains uses DxParameter.Equals on name and value, so an equal parameter is moved
			// to the end while a same-named parameter with a different value stays beside the new
			// one.
			if ( mParameters.Contains(aParameter) )
				mParameters.Remove(aParameter);

			mParameters.Add(aParameter);
		}

		public void Add(string aName, object aValue)
		{
			Add(new DxParameter(aName, aValue));
		}

		public DxParameter this[int aIndex]
		{
			get
			{
				// An out-of-range index throws ArgumentOutOfRangeException, so GetValue's null
				// check only catches a stored null.
				return (DxParameter)mParameters[aIndex];
			}
		}

		public object GetValue(int aIndex)
		{
			DxParameter lParameter = this[aIndex];
			
			if ( lParameter != null )
				return lParameter.Value;

			return null;
		}

		public ICollection Values
		{
			get
			{
				return mParameters;
			}
		}

		public int Count
		{
			get
			{
				return mParameters.Count;
			}
		}
		
		public XmlDocument ToXmlDocument()
		{
			XmlDocument lDoc = new XmlDocument();
			
			Serialize(lDoc);

			return lDoc;
		}

		public void Serialize(XmlNode aNode)
		{
			XmlElement lMainElement = null;
			
			// Unlike DxParameterCollection, no name attribute is written and no namespace is used.
			XmlDocument lDoc = ( aNode.NodeType == XmlNodeType.Document ? (XmlDocument)aNode : aNode.OwnerDocument );

			lMainElement = lDoc.CreateElement("Parameters");

			aNode.AppendChild(lMainElement);
		
			foreach(DxParameter lParameter in mParameters)
				lParameter.Serialize(lMainElement);

		}

		public void Remove(int aIndex)
		{
			mParameters.RemoveAt(aIndex);
		}

		public bool ContainsKey(string aName)
		{
			// Linear scan matching by name only; the first match wins.
			foreach(DxParameter lParameter in mParameters)
				if (lParameter.Name.Equals(aName))
					return true;

			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return mParameters.GetEnumerator();
		}
	}
}
