/*
 * Holds a data mart ID, date and time stamps, and two sets of SQL text: an ordered list of
 * statements and a table of create statements keyed by table name. Both sets round-trip through
 * XML. The XML constructor reads the SQLStatements and SQLCreateTables child elements through the
 * Load methods. Serialize writes the attributes back and appends the elements built by the two Get
 * methods. The string overloads of the Load methods parse a standalone XML fragment and hand its
 * root to the element overloads, which replace the collection rather than add to it.
 */
using System;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public class SgDataMartUpdateModel : SgModel
	{
		protected int mDataMartID;
		protected int mLastDataMartUpdateDate;
		protected int mLastDataMartUpdateTime;
		protected ArrayList mStatements;
		protected Hashtable mCreateTableStatements;

		/// <summary>
		/// Starts both collections empty so Serialize can walk them; the data mart ID, date and
		/// time stay at zero.
		/// </summary>
		public SgDataMartUpdateModel(int aID) : base(aID)
		{
			mStatements = new ArrayList();
			mCreateTableStatements = new Hashtable();
		}

		/// <summary>
		/// Int32.Parse throws on a missing or non-numeric dataMartID, lastDataMartUpdateDate or
		/// lastDataMartUpdateTime. mStatements and mCreateTableStatements are created only by the
		/// Load calls below, so each stays null when its child element is absent.
		/// </summary>
		public SgDataMartUpdateModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			mDataMartID = Int32.Parse(aElement.GetAttribute("dataMartID"));
			mLastDataMartUpdateDate = Int32.Parse(aElement.GetAttribute("lastDataMartUpdateDate"));
			mLastDataMartUpdateTime = Int32.Parse(aElement.GetAttribute("lastDataMartUpdateTime"));
			foreach(XmlNode anXmlNode in aElement.ChildNodes)
			{
				if(anXmlNode.NodeType == XmlNodeType.Element)
					if(anXmlNode.Name == "SQLStatements")
						LoadStatements((XmlElement)anXmlNode);

			}
			// A second pass over the children finds the create-table element; the two passes fill
			// separate fields, so their order does not matter.
			foreach(XmlNode anXmlNode in aElement.ChildNodes)
			{
				if(anXmlNode.NodeType == XmlNodeType.Element)
					if(anXmlNode.Name == "SQLCreateTables")
						LoadCreateStatements((XmlElement)anXmlNode);

			}
		}

		public override string DbTableName
		{
			get{return "none";}
		}

		protected void LoadStatements(string aStatements)
		{
			XmlDocument aXmlDocument = new XmlDocument();
			// The resolver is cleared so the parser fetches no external resources while reading
			// the fragment.
			aXmlDocument.XmlResolver = null;
			aXmlDocument.LoadXml(aStatements);
			this.LoadStatements(aXmlDocument.DocumentElement);
		}

		protected void LoadStatements(XmlElement aElement)
		{
			// Only an SQLStatements root is accepted; any other root throws ArgumentException
			// before the list is replaced.
			if(aElement.Name != "SQLStatements") 
				throw new ArgumentException("Invalid XML document element name", aElement.Name);
			mStatements = new ArrayList();
			foreach(XmlNode anXmlNode in aElement.ChildNodes)
			{
				if(anXmlNode.NodeType == XmlNodeType.Element)
				{
					XmlElement anXmlElement = (XmlElement) anXmlNode;
					// Non-element nodes and elements not named SQL are skipped; a SQL element with
					// no statement attribute adds an empty string.
					if(anXmlElement.Name != "SQL")continue;
					string theStatement = anXmlElement.GetAttribute("statement");
					mStatements.Add(theStatement);
				}
			}

		}

		protected XmlElement GetSQLStatements(XmlDocument aDocument)
		{
			XmlElement anXmlElement = aDocument.CreateElement("SQLStatements");
			// Statements are written in list order, one SQL element each, so reloading keeps their
			// order.
			foreach (string statement in mStatements)
			{
				XmlElement theSQLXmlElement = aDocument.CreateElement("SQL");
				theSQLXmlElement.SetAttribute("statement", statement.ToString());
				anXmlElement.AppendChild(theSQLXmlElement);
			}
			return anXmlElement;
		}
		
		protected void LoadCreateStatements(string aCreateStatements)
		{
			XmlDocument aXmlDocument = new XmlDocument();
			// The resolver is cleared for the same reason as in LoadStatements.
			aXmlDocument.XmlResolver = null;
			aXmlDocument.LoadXml(aCreateStatements);
			this.LoadCreateStatements(aXmlDocument.DocumentElement);
		}

		protected void LoadCreateStatements(XmlElement aElement)
		{
			if(aElement.Name != "SQLCreateTables") 
				throw new ArgumentException("Invalid XML document element name", aElement.Name);
			mCreateTableStatements = new Hashtable();
			foreach(XmlNode anXmlNode in aElement.ChildNodes)
			{
				if(anXmlNode.NodeType == XmlNodeType.Element)
				{
					XmlElement anXmlElement = (XmlElement) anXmlNode;
					if(anXmlElement.Name != "SQL")continue;
					string theTable = anXmlElement.GetAttribute("table");
					string theStatement = anXmlElement.GetAttribute("SQLCreate");
					// Hashtable.Add throws on a repeated key, so two SQL elements naming the same
					// table make the whole load fail.
					mCreateTableStatements.Add(theTable, theStatement);
				}
			}

		}

		protected XmlElement GetSQLCreateStatements(XmlDocument aDocument)
		{
			XmlElement anXmlElement = aDocument.CreateElement("SQLCreateTables");
			// Hashtable keys come back in no set order, so the written elements may be ordered
			// differently from the ones that were loaded.
			foreach (string table in mCreateTableStatements.Keys)
			{
				XmlElement theSQLXmlElement = aDocument.CreateElement("SQL");
				theSQLXmlElement.SetAttribute("table", table.ToString());
				theSQLXmlElement.SetAttribute("SQLCreate", mCreateTableStatements[table].ToString());
				anXmlElement.AppendChild(theSQLXmlElement);
			}
			return anXmlElement;
		}

		public int DataMartID 
		{
			get{return mDataMartID;}
			set{mDataMartID = value;}
		}
		public int LastDataMartUpdateDate 
		{
			get{return mLastDataMartUpdateDate;}
			set{mLastDataMartUpdateDate = value;}
		}
		public int LastDataMartUpdateTime 
		{
			get{return mLastDataMartUpdateTime;}
			set{mLastDataMartUpdateTime = value;}
		}
		public ArrayList Statements
		{
			get{return mStatements;}
			set{mStatements = value;}
		}
		public Hashtable CreateTableStatements
		{
			get{return mCreateTableStatements;}
			set{mCreateTableStatements = value;}
		}

		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement anElement = base.Serialize(aNode);
			anElement.SetAttribute("dataMartID", mDataMartID.ToString());
			anElement.SetAttribute("lastDataMartUpdateDate", mLastDataMartUpdateDate.ToString());
			anElement.SetAttribute("lastDataMartUpdateTime", mLastDataMartUpdateTime.ToString());
			// When aNode is itself the XmlDocument, its OwnerDocument is null, so the node is cast
			// instead. The child elements must be created by that same document before they can be
			// appended.
			XmlDocument aDocument = (aNode.OwnerDocument == null) ? (XmlDocument)aNode : aNode.OwnerDocument ;
			XmlElement sts = GetSQLStatements(aDocument);	
			anElement.AppendChild(sts);
			XmlElement sqlCreateTable = GetSQLCreateStatements(aDocument);	
			anElement.AppendChild(sqlCreateTable);	
			return anElement;
		}
		
		public override string XmlElementName
		{
			get{return "DataMartUpdate";}
		}
		
	}
}
