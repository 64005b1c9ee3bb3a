using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	public class SgCubeSearchTermModel : SgModel
	{
		#region Members

		//Parameters
		protected int mCubeID;
		protected string mDimension;
		protected string mLevel;
		protected int mSearchTermID;

		#endregion
		/*****************************************
		 * Constructors
		 ****************************************/
		#region Constructors

		// CONSTRUCTOR: Initializes an instance of the class with a given id
		public SgCubeSearchTermModel(int aID)
			: base(aID)
		{	
			// Empty strings rather than null keep Equals, which calls mDimension.Equals, from
			// throwing on a newly created instance.
			mCubeID	= 0;
			mDimension = "";
			mLevel = "";
			mSearchTermID = 0;
		}

		// CONSTRUCTOR: Initializes an instance of the class with an xml element as input
		public SgCubeSearchTermModel(XmlElement aElement, SgXmlInstantiator aInstantiator)		
			:base(aElement, aInstantiator)
		{
			// Both cubeID and searchTermID must be present and numeric, or Int32.Parse throws
			// FormatException.
			mCubeID = Int32.Parse(aElement.GetAttribute("cubeID"));
			mDimension = aElement.GetAttribute("dimension");
			mLevel = aElement.GetAttribute("level");
			mSearchTermID = Int32.Parse(aElement.GetAttribute("searchTermID"));
		}

		// CONSTRUCTOR: Initializes an instance of the class with a data row
		public SgCubeSearchTermModel(DataRow aRow)
		: base(aRow)
		{
			// Each column must be non-null and of the cast type. DBNull fails the cast.
			mCubeID = (Int32)aRow["cubeID"];
			mDimension = (String)aRow["dimension"];
			mLevel = (String)aRow["level"];
			mSearchTermID = (Int32)aRow["searchTermID"];
		}

		#endregion

		/*****************************************
		 * Methods
		 ****************************************/
		#region Methods

		//MEMBER FUNCTION: return a hash table containing (key,value) pairs for every attribute of this entity
		public override Hashtable GetAttributes()
		{
			// Keys match the XML attribute and column names. Add throws if the base table already
			// holds one of them.
			Hashtable lHashTable		= base.GetAttributes();
			lHashTable.Add("cubeID", mCubeID);
			lHashTable.Add("dimension", mDimension);
			lHashTable.Add("level", mLevel);
			lHashTable.Add("searchTermID", mSearchTermID);
			return lHashTable;		
		}

		// MEMBER PROPERTY : Returns information necessary to access the corresponding table in the database
		public override string DbTableName
		{
			get { return "cubesearchterm"; }
		}

		/// <summary>
		/// Performs a comparison of two SgCubeSearchTermModel objects.
		/// </summary>
		/// <param name="aModel">SgCubeSearchTermModel object to compare this one with.</param>
		/// <returns>True is equal.</returns>
		public bool Equals(SgCubeSearchTermModel aModel)
		{

			if (!base.Equals(aModel))
				return false;

			if (this.mCubeID != aModel.mCubeID)
				return false;

			// String.Equals here is ordinal and case-sensitive, so Dimension and Level must match
			// exactly.
			if (!this.mDimension.Equals(aModel.mDimension))
				return false;

			if (!this.mLevel.Equals(aModel.mLevel))
				return false;

			if (this.mSearchTermID != aModel.mSearchTermID)
				return false;

			return true;
		}

		/// <summary>
		/// Method creates and returns a cloned instance of the object.
		/// </summary>
		/// <returns></returns>
		public override Object Clone()
		{
			// This copies by writing XML and reading it back through the XML constructor with no
			// instantiator. Only what Serialize writes is carried over.
			XmlDocument ld = this.Serialize();
			SgCubeSearchTermModel lModel = new SgCubeSearchTermModel(ld.DocumentElement,null);
			return lModel;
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
		/// Gets or sets the Dimension.
		/// </summary>
		public string Dimension
		{
			get { return mDimension; }
			set { mDimension = value; }
		}

		/// <summary>
		/// Gets or sets the Level.
		/// </summary>
		public string Level
		{
			get { return mLevel; }
			set { mLevel = value; }
		}

		/// <summary>
		/// Gets or sets the SearchTermID.
		/// </summary>
		public int SearchTermID
		{
			get { return mSearchTermID; }
			set { mSearchTermID = value; }
		}
		#endregion

		#region Old Serialize methods (before CubeParameters, CubeDimension, CubeFact, etc etc)
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement lRoot = base.Serialize(aNode);
			// Each attribute written here is read back by the XML constructor, which Clone relies
			// on.
			lRoot.SetAttribute("cubeID", mCubeID.ToString());
			lRoot.SetAttribute("dimension", mDimension);
			lRoot.SetAttribute("level", mLevel);
			lRoot.SetAttribute("searchTermID", mSearchTermID.ToString());
			return lRoot;
		}
		#endregion


		/// <summary>
		/// Gets the XML element's name.
		/// </summary>
		public override string XmlElementName
		{
			get { return "CubeSearchTerm"; }
		}

		public override string GetToolTip()
		{
			string lToolTip = "";
			return lToolTip;
		}
	}
}
