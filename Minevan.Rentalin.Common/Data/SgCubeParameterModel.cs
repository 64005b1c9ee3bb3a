using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	public class SgCubeParameterModel : SgModel
	{
		#region Members

		//Parameters
		protected int mCubeID;
		protected string mValue;

		#endregion
		/*****************************************
		 * Constructors
		 ****************************************/
		#region Constructors

		// CONSTRUCTOR: Initializes an instance of the class with a given id
		public SgCubeParameterModel(int aID)
			: base(aID)
		{	
		}

		// CONSTRUCTOR: Initializes an instance of the class with an xml element as input
		public SgCubeParameterModel(XmlElement aElement, SgXmlInstantiator aInstantiator)		
			:base(aElement, aInstantiator)
		{
			// Attribute names here must match those written by Serialize. A missing or non-numeric
			// cubeID makes Int32.Parse throw FormatException.
			mCubeID = Int32.Parse(aElement.GetAttribute("cubeID"));
			mName = aElement.GetAttribute("name");
			mValue = aElement.GetAttribute("value");
		}

		// CONSTRUCTOR: Initializes an instance of the class with a data row
		public SgCubeParameterModel(DataRow aRow)
		: base(aRow)
		{
			// These casts throw InvalidCastException if a column holds DBNull or another type, so
			// cubeID must be an Int32 column.
			mCubeID = (Int32)aRow["cubeID"];
			mName = (String)aRow["name"];
			mValue = (String)aRow["value"];
		}

		#endregion

		/*****************************************
		 * Methods
		 ****************************************/
		#region Methods

		//MEMBER FUNCTION: return a hash table containing (key,value) pairs for every attribute of this entity
		public override Hashtable GetAttributes()
		{
			// Hashtable.Add throws on a duplicate key, so the base class must not already add
			// these keys.
			Hashtable lHashTable		= base.GetAttributes();
			lHashTable.Add("cubeID", mCubeID);
			lHashTable.Add("value", mValue);
			return lHashTable;		
		}

		// MEMBER PROPERTY : Returns information necessary to access the corresponding table in the database
		public override string DbTableName
		{
			get { return "cubeparameter"; }
		}

		#endregion

		/*****************************************
		 * Properties
		 ****************************************/
		#region Properties

		/// <summary>
		/// Gets or sets the CubeID.
		/// </summary>
		public int CubeID
		{
			get { return mCubeID; }
			set { mCubeID = value; }
		}

		/// <summary>
		/// Gets or sets the Value.
		/// </summary>
		public string Value
		{
			get { return mValue; }
			set { mValue = value; }
		}


		#endregion

		#region Old Serialize methods (before CubeParameters, CubeDimension, CubeFact, etc etc)
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement lRoot = base.Serialize(aNode);
			// Attribute names must stay in step with the XML constructor so that a written element
			// reads back.
			lRoot.SetAttribute("cubeID", mCubeID.ToString());
			lRoot.SetAttribute("value", mValue);
			return lRoot;
		}
		#endregion


		/// <summary>
		/// Gets the XML element's name.
		/// </summary>
		public override string XmlElementName
		{
			get { return "CubeParameter"; }
		}

	}
}
