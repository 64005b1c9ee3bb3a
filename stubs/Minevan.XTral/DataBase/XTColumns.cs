// Stand-in for the Minevan.XTral ETL engine (a separate product no registry serves): only the members the server calls.
using System;
using System.Collections;
using System.Xml;
using Minevan.XTral.DataBase.PostgreSQL;

namespace Minevan.XTral.DataBase
{
	/// <summary>A database kind: gives the builder of its columns.</summary>
	public abstract class AXTDataBase
	{
		public abstract AXTColumnBuilder GetColumnBuilder();
	}

	/// <summary>Builds columns for the query builders.</summary>
	public abstract class AXTColumnBuilder
	{
		/// <summary>A column named aName holding values of aDataType.</summary>
		public abstract AXTColumn CreateColumn(string aName, Type aDataType);
	}

	/// <summary>A column of a statement.</summary>
	public abstract class AXTColumn
	{
		#region fields
		private string mColumn;
		private Type mValueType;
		private XTPostgreSQLDataType mDataType;
		#endregion

		/// <summary>Column name.</summary>
		public string Column
		{
			get { return mColumn; }
			set { mColumn = value; }
		}

		/// <summary>Type of the column in a CREATE TABLE.</summary>
		public XTPostgreSQLDataType DataType
		{
			get { return mDataType; }
			set { mDataType = value; }
		}

		/// <summary>.NET type of the values (decides how a value is written); from DataType when not set.</summary>
		public Type ValueType
		{
			get { return mValueType != null ? mValueType : mDataType != null ? mDataType.ValueType : typeof(string); }
			set { mValueType = value; }
		}
	}

	/// <summary>A plain column.</summary>
	public class XTColumn : AXTColumn
	{
	}

	/// <summary>Writes the source/target parameter document that XTral.SetSourceTargetParameters reads.</summary>
	public class XTXmlParameterBuilder
	{
		/// <summary>&lt;XTral&gt;&lt;Source KEY="value" .../&gt;&lt;Target .../&gt;&lt;/XTral&gt;, from the repositories'
		/// parameters (VENDOR, SERVER, HOSTNAME, DATABASE, USER, PASSWORD, PORT, TIMEOUT, FILEPATH, FILENAME,
		/// HASCOLUMNHEADER, DELIMITERFORMAT, DELIMITER).</summary>
		public static XmlDocument RootXmlDocument(Hashtable aSource, Hashtable aTarget)
		{
			XmlDocument lDocument = new XmlDocument();
			XmlElement lRoot = lDocument.CreateElement("XTral");
			lDocument.AppendChild(lRoot);
			lRoot.AppendChild(CreateElement(lDocument, "Source", aSource));
			lRoot.AppendChild(CreateElement(lDocument, "Target", aTarget));
			return lDocument;
		}

		/// <summary>The parameters of the Source or Target element of a parameter document.</summary>
		internal static Hashtable ReadParameters(XmlDocument aDocument, string aName)
		{
			XmlElement lElement = aDocument.DocumentElement[aName];
			if (lElement == null)
				throw new XmlException("No " + aName + " element in the source/target parameters");
			Hashtable lParameters = new Hashtable();
			foreach (XmlAttribute lAttribute in lElement.Attributes)
				lParameters[XmlConvert.DecodeName(lAttribute.Name)] = lAttribute.Value;
			return lParameters;
		}

		private static XmlElement CreateElement(XmlDocument aDocument, string aName, Hashtable aParameters)
		{
			XmlElement lElement = aDocument.CreateElement(aName);
			if (aParameters == null)
				return lElement;
			ArrayList lKeys = new ArrayList(aParameters.Keys);
			lKeys.Sort();
			foreach (object lKey in lKeys)
			{
				object lValue = aParameters[lKey];
				lElement.SetAttribute(XmlConvert.EncodeLocalName(lKey.ToString()), lValue == null ? "" : lValue.ToString());
			}
			return lElement;
		}
	}
}
