using System;
using System.Xml;

namespace Minevan.Core.Data
{
	/// <summary>
	/// An object that writes itself to XML (and is read back through its XmlElement constructor).
	/// </summary>
	public interface IDxXmlSerializable
	{
		string XmlElementName
		{
			get;
		}

		XmlDocument Serialize();

		/// <summary>
		/// The implementations shown append their element under aNode and return it.
		/// </summary>
		XmlElement Serialize(XmlNode aNode);
	}
}
