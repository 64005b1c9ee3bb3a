/*
 * Represents one cube record and converts it between three forms: an XML element, a database row
 * and an attribute table. The XML and DataRow constructors fill the scalar fields directly. They
 * then hand the nested Parameters, Dimensions, Facts and SourceReports content to paired Load
 * methods. One overload of each pair parses an XML string and the other walks an element. The
 * Get…XmlElement builders produce those same four elements again for Serialize, which nests them
 * as children, and for GetAttributes, which stores their OuterXml text in the row-shaped table.
 * Clone sends the model through Serialize and back into the XML constructor, and Equals compares
 * fields first and then the nested collections.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Every child collection lives in a protected field that the Load methods append to. Each
	/// constructor must therefore create the lists before any loading happens.
	/// </summary>
	public class SgCubeModel : SgModel
	{
		#region Members

		//Parameters
		protected int mDataMartID;
		protected int mDataSourceID;
		protected string mLocation;
		protected string mCreateCubeStatement;
		protected string mInsertIntoStatement;
		protected string mSelectFromStatement;
		protected string mCubeName;
		/// <summary>
		/// Stored as an integer so it maps directly onto the "cubeCreated" column and attribute;
		/// the CubeCreated property exposes it as a bool.
		/// </summary>
		protected int mCubeCreated;
		protected string mCrc;
		/// <summary>
		/// Parsed from and written back as the enum member name, in both the XML and the row forms.
		/// </summary>
		protected SgCubeState mCubeState;
		/// <summary>
		/// GetToolTip checks this state first: while it is Downloading, CubeState is not consulted.
		/// </summary>
		protected SgCubeState mCubeLocalState;
		/// <summary>
		/// Name to value pairs, both stored as strings by LoadParameters; GetParameterXmlElement
		/// writes them back as Parameter elements.
		/// </summary>
		protected Hashtable mParameters;
		protected string mCode;
		protected string mSuggestions;
		protected string mWarnings;

		//Resources
		protected ArrayList mDimensions;
		/// <summary>
		/// Holds SgFactModel instances; EqualsFacts and GetFactsXmlElement cast every element to
		/// that type.
		/// </summary>
		protected ArrayList mFacts;
        /// <summary>
        /// Holds SgSourceReportModel instances, filled only through LoadSourceReports or the
        /// property setter.
        /// </summary>
        protected ArrayList mSourceReports;
        protected string mSourceInstitution;
        
		#endregion
		/*****************************************
		 * Constructors
		 ****************************************/
		#region Constructors

		// CONSTRUCTOR: Initializes an instance of the class with a given id
		public SgCubeModel(int aID)
			: base(aID)
		{
			// Every string field starts empty rather than null, so the Equals calls and
			// SetAttribute calls on a fresh instance do not dereference null.
			mParameters	= new Hashtable();
			mLocation = "";
			mCreateCubeStatement = "";
			mInsertIntoStatement = "";
			mSelectFromStatement = "";
			mCubeName = "";
			mCrc = "";
			mCode = "";
			mSuggestions = "";
			mWarnings = "";

			mDimensions	= new ArrayList();
			mFacts		= new ArrayList();
            mSourceInstitution = "";
            mSourceReports = new ArrayList();
		}

		// CONSTRUCTOR: Initializes an instance of the class with an xml element as input
		public SgCubeModel(XmlElement aElement, SgXmlInstantiator aInstantiator)		
			:base(aElement, aInstantiator)
		{
			// The lists must exist before the child dispatch below, because LoadDimensions,
			// LoadFacts and LoadSourceReports only add to them.
			mDimensions	= new ArrayList();
			mFacts		= new ArrayList();
            mSourceReports = new ArrayList();

			// GetAttribute returns an empty string for a missing attribute, so a missing or
			// non-numeric id makes Int32.Parse throw a FormatException.
			mDataMartID = Int32.Parse(aElement.GetAttribute("dataMartID"));
			mDataSourceID = Int32.Parse(aElement.GetAttribute("dataSourceID"));
			mLocation = aElement.GetAttribute("location");
			mCreateCubeStatement = aElement.GetAttribute("createCubeStatement");
			mInsertIntoStatement = aElement.GetAttribute("insertIntoStatement");
			// The attribute key is spelled "selecteFromStatement" here, in Serialize, in
			// GetAttributes and in the DataRow constructor; all four must stay identical for round
			// trips to work.
			mSelectFromStatement = aElement.GetAttribute("selecteFromStatement");
			mCubeName = aElement.GetAttribute("cubeName");
			mCubeCreated = Int32.Parse(aElement.GetAttribute("cubeCreated"));
			mCrc = aElement.GetAttribute("crc");
			// The false argument makes the parse case-sensitive, so a value must match an
			// SgCubeState member name exactly or Enum.Parse throws.
			mCubeState = (SgCubeState)Enum.Parse(typeof(SgCubeState), aElement.GetAttribute("cubeState"),false);
			mCubeLocalState = (SgCubeState)Enum.Parse(typeof(SgCubeState), aElement.GetAttribute("cubeLocalState"), false);
			mCode = aElement.GetAttribute("code");
			mSuggestions = aElement.GetAttribute( "suggestions" );
			mWarnings = aElement.GetAttribute( "warnings" );
            // Only element children are dispatched; text, comments and whitespace nodes are
            // skipped, and unknown element names fall through to default.
            foreach (XmlNode n in aElement.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    // IsInterned returns the pooled instance for names equal to the case literals,
                    // because those literals are themselves interned. Any other name yields a
                    // different string or null, so it reaches the default branch.
                    switch ((String.IsInterned(n.Name)))
                    {
                        case "Parameters":
                            LoadParameters((XmlElement )n);
                            break;
                        case "Dimensions":
                            LoadDimensions((XmlElement )n);
                            break;
                        case "Facts":
                            LoadFacts((XmlElement )n);
                            break;
                        case "SourceReports":
                            LoadSourceReports((XmlElement )n);
                            break;
                        default:
                            break;
                    }
                }
            }
		}

		// CONSTRUCTOR: Initializes an instance of the class with a data row
		public SgCubeModel(DataRow aRow)
		: base(aRow)
		{
			mDimensions	= new ArrayList();
			mFacts		= new ArrayList();
            mSourceReports = new ArrayList();

			// Each direct cast throws InvalidCastException when the column holds DBNull or another
			// type, so the row must supply every column non-null.
			mDataMartID = (Int32)aRow["dataMartID"];
			mDataSourceID = (Int32)aRow["dataSourceID"];
			mLocation = (String)aRow["location"];
			mCreateCubeStatement = (String)aRow["createCubeStatement"];
			mInsertIntoStatement = (String)aRow["insertIntoStatement"];
			mSelectFromStatement = (String)aRow["selecteFromStatement"];
			mCubeName = (String)aRow["cubeName"];
            mCubeCreated = (Int32)aRow["cubeCreated"];
			mCrc = (String)aRow["crc"];
			mCubeState = (SgCubeState)Enum.Parse(typeof(SgCubeState), (string)aRow["cubeState"],false);
			mCubeLocalState = (SgCubeState)Enum.Parse(typeof(SgCubeState), (string)aRow["cubeLocalState"],false);
			mCode = (String)aRow["code"];
			mSuggestions = (string)aRow["suggestions"];
			mWarnings = (string)aRow["warnings"];

            // These columns hold the OuterXml text produced by GetAttributes. The string overloads
            // parse it back, and an empty dimensions, facts or sourceReports column loads an empty
            // collection.
            LoadParameters((String)aRow["parameters"]);
            LoadDimensions((String)aRow["dimensions"]);
            LoadFacts((String)aRow["facts"]);
            LoadSourceReports((String)aRow["sourceReports"]);
		}

		#endregion

		/*****************************************
		 * Methods
		 ****************************************/
		#region Methods


		//MEMBER FUNCTION: return a hash table containing (key,value) pairs for every attribute of this entity
		public override Hashtable GetAttributes()
		{
			// The base table is extended in place, so any key the base already added cannot be
			// repeated here without Hashtable.Add throwing.
			Hashtable lHashTable		= base.GetAttributes();
			lHashTable.Add("dataMartID", mDataMartID);
			lHashTable.Add("dataSourceID", mDataSourceID);
			lHashTable.Add("location", mLocation);
			lHashTable.Add("createCubeStatement", mCreateCubeStatement);
			lHashTable.Add("insertIntoStatement", mInsertIntoStatement);
			lHashTable.Add("selecteFromStatement", mSelectFromStatement);
			lHashTable.Add("cubeName", mCubeName);
			lHashTable.Add("cubeCreated", mCubeCreated);
			lHashTable.Add("crc", mCrc);
			lHashTable.Add("cubeState", mCubeState.ToString());
			lHashTable.Add("cubeLocalState", mCubeLocalState.ToString());
			// One scratch document creates all four nested elements; only their OuterXml text is
			// kept, so the document itself is discarded.
			XmlDocument lDocument = new XmlDocument();
			lHashTable.Add("parameters", GetParameterXmlElement(lDocument).OuterXml);
			lHashTable.Add("dimensions", GetDimensionsXmlElement(lDocument).OuterXml);
			lHashTable.Add("facts", GetFactsXmlElement(lDocument).OuterXml);
			lHashTable.Add("sourceReports", GetSourceReportsXmlElement(lDocument).OuterXml);
			lHashTable.Add("code", mCode);
			lHashTable.Add("suggestions", mSuggestions);
			lHashTable.Add("warnings", mWarnings);
			
			return lHashTable;		
		}

		// MEMBER PROPERTY : Returns information necessary to access the corresponding table in the database
		public override string DbTableName
		{
			// Names the database table that the GetAttributes keys are written to.
			get { return "cube"; }
		}


        /// <summary>
        /// Performs a comparison of two SgCubeModel objects.
        /// </summary>
        /// <param name="aModel">SgCubeModel object to compare this one with.</param>
        /// <returns>True is equal.</returns>
        public bool Equals(SgCubeModel aModel)
        {

            // Checks run cheapest first and return at the first mismatch; the collection
            // comparisons come last.
            if (!base.Equals(aModel))
                 return false;

            // The base class owns mName and mDescription; both are assumed non-null here, because
            // Equals is called on them.
            if (!this.mName.Equals(aModel.Name))
                return false;

            if (!this.mDescription.Equals(aModel.Description))
                return false;

            if (this.mDataMartID != aModel.mDataMartID)
                return false;

            if (this.mDataSourceID != aModel.mDataSourceID)
                return false;

            if (!this.mLocation.Equals(aModel.mLocation))
                return false;

            if (!this.mCreateCubeStatement.Equals(aModel.mCreateCubeStatement))
                return false;

            if (!this.mInsertIntoStatement.Equals(aModel.mInsertIntoStatement))
                return false;

            if (!this.mSelectFromStatement.Equals(aModel.mSelectFromStatement))
                return false;

            if (!this.mCubeName.Equals(aModel.mCubeName))
                return false;

            if (this.mCubeCreated != aModel.mCubeCreated)
                return false;
                        
            if (!this.mSuggestions.Equals(aModel.mSuggestions))
                return false;

            if (!this.mWarnings.Equals(aModel.mWarnings))
                return false;

            //Checking Parameters
            Hashtable lHt = this.mParameters;

            // A null Parameters table on the other model counts as empty. An empty table here
            // therefore equals a null one, and a non-empty one returns false before the loop would
            // dereference it.
            if (lHt.Count != (aModel.Parameters == null ? 0 : aModel.Parameters.Count))
                return false;

            foreach (String lKey in lHt.Keys)
            {

                // Once the counts match, checking that every local key exists in the other table
                // is enough to show the key sets are equal.
                if (!aModel.Parameters.ContainsKey(lKey))
                    return false;
                // The other model's value is cast to String, so a non-string value stored through
                // the Parameters setter throws InvalidCastException here.
                if (!(((String)aModel.Parameters[lKey]).Equals(this.mParameters[lKey])))
                    return false;

            }

            //Checking Dimensions
            if (!this.EqualsDimensions(aModel.Dimensions))
                return false;

            //Checking Facts
            if (!this.EqualsFacts(aModel.Facts))
                return false;

            //Checking SourceReports
            if (!this.EqualsSourceReports(aModel.SourceReports))
                return false;

            //Checking Code            
            if (!this.mCode.Equals(aModel.mCode))
                return false;

            // Reached only when every scalar field, parameter, dimension, fact, source report and
            // the code text has matched.
            return true;
        }

		/// <summary>
        /// This method creates an MDX Statement based on the report parameters.
        /// </summary>
        /// <returns></returns>
        private String CreateMDXStatement()
        {
            return "";
        }

        /// <summary>
        /// Method creates and returns a cloned instance of the object.
        /// </summary>
        /// <returns></returns>
        public override Object Clone()
        {

            // Serialize here is the base-class overload that builds a whole document. Its root is
            // then parsed by the XML constructor, so the copy shares no lists or tables with the
            // original.
            XmlDocument ld = this.Serialize();
            SgCubeModel lModel = new SgCubeModel(ld.DocumentElement, null);
            return lModel;
        }

		#region Parameters loading

		/// <summary>
		/// This method wraps the LoadParameters methods in order to be able to load the Parameters using an xml String
		/// </summary>
		/// <param name="aParameters"></param>
		protected void LoadParameters(String aParameters)
		{
			// No emptiness check is made here, unlike the other string loaders, so an empty or
			// malformed string makes LoadXml throw an XmlException.
			XmlDocument lDocument = new XmlDocument();
			// Clearing the resolver keeps LoadXml from fetching external DTDs or entities
			// referenced by the stored text.
			lDocument.XmlResolver = null;
			lDocument.LoadXml(aParameters);

			// The element overload rejects any root other than Parameters, so a wrong root
			// surfaces as an ArgumentException.
			LoadParameters(lDocument.DocumentElement);
		}

		/// <summary>
		/// This method loads the parameters of this Cube as specified in the input xml Element.
		/// </summary>
		/// <param name="aElement"></param>
		protected void LoadParameters(XmlElement aElement)
		{
			// Unlike the Dimensions, Facts and SourceReports loaders, which return silently on a
			// wrong name, this one throws.
			if (aElement.Name!="Parameters")
				throw new ArgumentException("Invalid XML document element name", aElement.Name);

			//Reset 
			mParameters	= new Hashtable();
			// Only Parameter elements are read; other children are ignored.
			foreach(XmlNode lNode in aElement.ChildNodes)
			{
				if (lNode.NodeType==XmlNodeType.Element)
				{
					XmlElement lElement = (XmlElement)lNode;
					if (lElement.Name=="Parameter")
					{
						// Hashtable.Add throws on a repeated name, so two Parameter elements with
						// the same name attribute make loading fail; a missing name or value
						// attribute is stored as an empty string.
						mParameters.Add(lElement.GetAttribute("name"), lElement.GetAttribute("value"));
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// This method serializes the parameters of this cube in an xml element and returns a reference to the element.
		/// </summary>
		/// <param name="aDocument">Document used to create the Parameters element.</param>
		/// <returns>Reference to the parameter xml element.</returns>
		protected XmlElement GetParameterXmlElement(XmlDocument aDocument)
		{
			// The element is created from the caller's document so that it can be appended to a
			// node of that same document.
			XmlElement lParameters = aDocument.CreateElement("Parameters");

			foreach(String lKey in mParameters.Keys)
			{
				XmlElement lParameter = aDocument.CreateElement("Parameter");

				lParameter.SetAttribute("name", lKey);
				// Keys are cast to String by the loop and values are written through ToString, so
				// whatever the Parameters setter stores is turned into text.
				lParameter.SetAttribute("value", mParameters[lKey].ToString());
				lParameters.AppendChild(lParameter);
			}

			return lParameters;
		}

		#region Dimensions loading

		/// <summary>
		/// This method loads all dimensions specified in the input document.
		/// </summary>
		/// <param name="aDimensions"></param>
		protected void LoadDimensions(String aDimensions)
		{
			//Create a XMLElement from the string
			if (aDimensions != "")
			{
				// Parsing happens only for non-empty input. A non-empty string with a different
				// root name falls through to the empty-element call below.
				XmlDocument lDocument = new XmlDocument();
				lDocument.XmlResolver = null;
				lDocument.LoadXml(aDimensions);
				XmlElement lDimensionsElement = lDocument.DocumentElement;
				
				// For example, "<Dimensions><Dimension …/></Dimensions>" loads one dimension,
				// whereas a root named "Facts" is ignored and leaves mDimensions unchanged.
				if (lDimensionsElement.Name == "Dimensions")
				{
					LoadDimensions(lDimensionsElement);
					return;
				}
			}
			// The empty element contains no children, so this call adds nothing; the current list
			// stays as it was.
			XmlDocument aDoc = new XmlDocument();
			XmlElement lEmptyElement = aDoc.CreateElement("Dimensions");
			LoadDimensions(lEmptyElement);
		}

		/// <summary>
		/// This method loads all dimensions specified in the input Element.
		/// </summary>
		/// <param name="aElement"></param>
		protected void LoadDimensions(XmlElement aElement)
		{

			// Dimensions are appended without clearing mDimensions, so loading twice into the same
			// instance doubles the list.
			if (aElement.Name!="Dimensions")
				return;

			foreach(XmlNode lNode in aElement.ChildNodes)
			{
				if (lNode.NodeType==XmlNodeType.Element)
				{
					switch(String.IsInterned(lNode.Name))
					{
						case "Dimension":
							// A null instantiator is passed, exactly as Clone does for the cube
							// itself.
							SgDimensionModel lDimension = new SgDimensionModel((XmlElement)lNode,null);
							mDimensions.Add(lDimension);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// This method compares the dimensions.
		/// </summary>
		/// <param name="aDimensionsList"></param>
		/// <returns></returns>
		protected Boolean EqualsDimensions(ArrayList aDimensionsList)
		{
			// A count mismatch returns false at once; equal counts then go through a nested search
			// with O(n×m) comparisons.
			if (this.mDimensions.Count == aDimensionsList.Count)
			{

				// Two empty lists are equal without entering the search loop.
				if (this.mDimensions.Count == 0)
					return true;

				// Each local dimension only has to find some equal element in the other list, and
				// matches are not consumed. With equal counts, [A, A] and [A, B] compare equal,
				// while [A, B] and [A, A] do not.
				foreach (SgDimensionModel lDimension in this.mDimensions)
				{

					bool lIsPresent = false;
					foreach (SgDimensionModel lDimension2 in aDimensionsList)
					{
						if (lDimension.Equals(lDimension2))
						{
							lIsPresent = true;
							break;
						}
					}

					if (lIsPresent == false)
						return false;

				}

				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Each dimension serializes itself as a child of the new element; the returned element is
		/// appended again explicitly.
		/// </summary>
		protected XmlElement GetDimensionsXmlElement(XmlDocument aDocument)
		{
			XmlElement lDimensions = aDocument.CreateElement("Dimensions");

			foreach(SgDimensionModel lDimension in mDimensions)
			{ 
				// The new element is passed as the parent node, which gives the dimension access
				// to the owning document.
				XmlElement lDimensionElement = lDimension.Serialize(lDimensions);
				lDimensions.AppendChild(lDimensionElement);
			}

			return lDimensions;
		}

		#region Facts loading		
		/// <summary>
		/// Parses a stored facts string the same way LoadDimensions(String) parses dimensions,
		/// skipping the parse for an empty string.
		/// </summary>
		protected void LoadFacts(String aFacts)
		{
			//Create a XMLElement from the string
			if (aFacts != "")
			{
				// External resources are not resolved, as in the other string loaders.
				XmlDocument lDocument = new XmlDocument();
				lDocument.XmlResolver = null;
				lDocument.LoadXml(aFacts);
				XmlElement lFactsElement = lDocument.DocumentElement;

				if (lFactsElement.Name == "Facts")
				{
					LoadFacts(lFactsElement);
					return;
				}
			}
			// Reached for empty input or a root other than Facts; the element created here has no
			// children, so nothing is added to any list.
			XmlDocument aDoc = new XmlDocument();
			XmlElement lEmptyElement = aDoc.CreateElement("Facts");
			LoadDimensions(lEmptyElement);
		}

		/// <summary>
		/// Appends a new SgFactModel for every Fact child; mFacts is not cleared first.
		/// </summary>
		protected void LoadFacts(XmlElement aElement)
		{

			if (aElement.Name!="Facts")
				return;

			foreach(XmlNode lNode in aElement.ChildNodes)
			{
				if (lNode.NodeType==XmlNodeType.Element)
				{
					switch(String.IsInterned(lNode.Name))
					{
						case "Fact":
							// Other element names inside Facts are ignored by the default branch.
							SgFactModel lFact = new SgFactModel((XmlElement)lNode,null);
							mFacts.Add(lFact);
							break;
						default:
							break;
					}
				}
			}
		}
		
		/// <summary>
		/// This method compares the facts.
		/// </summary>
		/// <param name="aFactsList"></param>
		/// <returns></returns>
		protected Boolean EqualsFacts(ArrayList aFactsList)
		{
			// Uses the same count check and one-directional containment search as
			// EqualsDimensions, applied to facts.
			if (this.mFacts.Count == aFactsList.Count)
			{

				if (this.mFacts.Count == 0)
					return true;

				foreach (SgFactModel lFact in this.mFacts)
				{

					bool lIsPresent = false;
					foreach (SgFactModel lFact2 in aFactsList)
					{
						if (lFact.Equals(lFact2))
						{
							lIsPresent = true;
							break;
						}
					}

					if (lIsPresent == false)
						return false;

				}

				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Builds a Facts element in the given document with one child per fact, in list order.
		/// </summary>
		protected XmlElement GetFactsXmlElement(XmlDocument aDocument)
		{
			XmlElement lFacts = aDocument.CreateElement("Facts");

			foreach(SgFactModel lFact in mFacts)
			{ 
				// The fact serializes itself as a child of the Facts element, and the result is
				// appended to that element.
				XmlElement lFactElement = lFact.Serialize(lFacts);
				lFacts.AppendChild(lFactElement);
			}

			return lFacts;
		}

		#region SourceReports loading		
		/// <summary>
		/// Parses a stored source-report string, loading nothing for an empty string or a root with
		/// another name.
		/// </summary>
		protected void LoadSourceReports(String aSourceReports)
		{
			//Create a XMLElement from the string
			if (aSourceReports != "")
			{
				// A non-empty but malformed string still reaches LoadXml and throws an
				// XmlException.
				XmlDocument lDocument = new XmlDocument();
				lDocument.XmlResolver = null;
				lDocument.LoadXml(aSourceReports);
				XmlElement lSourceReportsElement = lDocument.DocumentElement;

				if (lSourceReportsElement.Name == "SourceReports")
				{
					LoadSourceReports(lSourceReportsElement);
					return;
				}
			}
			// The fallback call passes an empty SourceReports element, which leaves mSourceReports
			// unchanged.
			XmlDocument aDoc = new XmlDocument();
			XmlElement lEmptyElement = aDoc.CreateElement("SourceReports");
			LoadSourceReports(lEmptyElement);
		}

		/// <summary>
		/// Appends a new SgSourceReportModel for every SourceReport child, without resetting the
		/// list first.
		/// </summary>
		protected void LoadSourceReports(XmlElement aElement)
		{

			if (aElement.Name!="SourceReports")
				return;

			foreach(XmlNode lNode in aElement.ChildNodes)
			{
				if (lNode.NodeType==XmlNodeType.Element)
				{
					switch(String.IsInterned(lNode.Name))
					{
						case "SourceReport":
							// Built with a null instantiator, like the dimension and fact
							// children.
							SgSourceReportModel lSourceReport = new SgSourceReportModel((XmlElement)lNode,null);
							mSourceReports.Add(lSourceReport);
							break;
						default:
							break;
					}
				}
			}
		}
		
		/// <summary>
		/// This method compares the SourceReports.
		/// </summary>
		/// <param name="aSourceReportList"></param>
		/// <returns></returns>
		protected Boolean EqualsSourceReports(ArrayList aSourceReportList)
		{
			// Same count check and containment search as the other two collection comparisons, so
			// the same duplicate behaviour applies.
			if (this.mSourceReports.Count == aSourceReportList.Count)
			{

				if (this.mSourceReports.Count == 0)
					return true;

				foreach (SgSourceReportModel lSourceReport in this.mSourceReports)
				{

					bool lIsPresent = false;
					foreach (SgSourceReportModel lSourceReport2 in aSourceReportList)
					{
						if (lSourceReport.Equals(lSourceReport2))
						{
							lIsPresent = true;
							break;
						}
					}

					if (lIsPresent == false)
						return false;

				}

				return true;
			}
			return false;
		}

		/// <summary>
		/// Produces the SourceReports child element used by both Serialize and GetAttributes.
		/// </summary>
		protected XmlElement GetSourceReportsXmlElement(XmlDocument aDocument)
		{
			XmlElement lSourceReports = aDocument.CreateElement("SourceReports");

			foreach (SgSourceReportModel lSourceReport in mSourceReports)
			{
				// Each report serializes itself as a child of the SourceReports element; the
				// result is then appended to that element.
				XmlElement lSourceReportElement = lSourceReport.Serialize(lSourceReports);
                lSourceReports.AppendChild(lSourceReportElement);
			}

            return lSourceReports;
		}
		#endregion


		
		#endregion

		/*****************************************
		 * Properties
		 ****************************************/
		#region Properties
        /// <summary>
        /// Gets or sets the DataMartID.
        /// </summary>
        public int DataMartID
        {
            get { return mDataMartID; }
            set { mDataMartID = value; }
        }


        /// <summary>
        /// Gets or sets the DataSourceID.
        /// </summary>
        public int DataSourceID
        {
            get { return mDataSourceID; }
            set { mDataSourceID = value; }
        }

        /// <summary>
        /// Gets or sets the Suggestions.
        /// </summary>
        public string Suggestions
        {
            get { return mSuggestions; }
            set { mSuggestions = value; }
        }

        /// <summary>
        /// Gets or sets the Warnings.
        /// </summary>
        public string Warnings
        {
            get { return mWarnings; }
            set { mWarnings = value; }
        }

        /// <summary>
        /// Gets or sets the SourceReports.
        /// </summary>
        public ArrayList SourceReports
        {
            // The setter replaces the list reference, so later loads and comparisons work on
            // whatever list the caller supplies.
            get { return mSourceReports; }
            set { mSourceReports = value; }
        }

        /// <summary>
        /// Gets or sets the CreateCubeStatement.
        /// </summary>
        public string CreateCubeStatement
        {
            get { return mCreateCubeStatement; }
            set { mCreateCubeStatement = value; }
        }

        /// <summary>
        /// Gets or sets the InsertIntoStatement.
        /// </summary>
        public string InsertIntoStatement
        {
            get { return mInsertIntoStatement; }
            set { mInsertIntoStatement = value; }
        }

        /// <summary>
        /// Gets or sets the SelectFromStatement.
        /// </summary>
        public string SelectFromStatement
        {
            get { return mSelectFromStatement; }
            set { mSelectFromStatement = value; }
        }

        /// <summary>
        /// Gets the MDXQuery.
        /// </summary>
        public string MDXQuery
        {
            // Recomputed on every read from CreateMDXStatement rather than stored in a field.
            get { return CreateMDXStatement();}
        }

        /// <summary>
        /// Gets or sets the Location.
        /// </summary>
        public string Location
        {
            get { return mLocation; }
            set { mLocation = value; }
        }


        /// <summary>
        /// Gets or sets the CubeName.
        /// </summary>
        public string CubeName
        {
            get { return mCubeName; }
            set { mCubeName = value; }
        }

        /// <summary>
        /// Gets or sets the CubeCreated.
        /// </summary>
        public bool CubeCreated
        {
            // Any positive stored value reads as true; zero or a negative value reads as false. A
            // row with cubeCreated = 2, for example, reports true.
            get 
            {
                if (mCubeCreated > 0 )
                    return true;

                return false;
            }
            set
            {
                // Writing the property normalizes the stored flag to 1 or 0, so a stored 2 becomes
                // 1 after being set to true.
                if (value == true)
                    mCubeCreated = 1;
                else
                    mCubeCreated = 0;
            }
        }

        /// <summary>
        /// Gets or sets the Crc.
        /// </summary>
        public string Crc
        {
            get { return mCrc; }
            set { mCrc = value; }
        }

        /// <summary>
        /// Gets or sets the CubeState.
        /// </summary>
        public SgCubeState CubeState
        {
            get { return mCubeState; }
            set { mCubeState = value; }
        }

		/// <summary>
		/// Gets or sets the CubeLocalState.
		/// </summary>
		public SgCubeState CubeLocalState
		{
			get { return mCubeLocalState; }
			set { mCubeLocalState = value; }
		}

        /// <summary>
        /// Gets or sets the Parameters.
        /// </summary>
        public Hashtable Parameters
        {
            // Equals casts each value in this table to String and GetParameterXmlElement calls
            // ToString on it, so values are expected to be strings.
            get { return mParameters; }
            set { mParameters = value; }
        }

        /// <summary>
        /// Gets or sets the Dimensions.
        /// </summary>
        public ArrayList Dimensions
        {
            get { return mDimensions; }
            set { mDimensions = value; }
        }

        /// <summary>
        /// Gets or sets the Facts.
        /// </summary>
        public ArrayList Facts
        {
            get { return mFacts; }
            set { mFacts = value; }
        }

		/// <summary>
		/// Gets or sets Code.
		/// </summary>
		public string Code
		{
			get { return mCode; }
			set { mCode = value; }
		}



		#endregion

		#region Old Serialize methods (before CubeParameters, CubeDimension, CubeFact, etc etc)
        /// <summary>
        /// The child elements are appended after the attributes, in the order the XML constructor
        /// switch accepts: Parameters, Dimensions, Facts, then SourceReports.
        /// </summary>
        public override XmlElement Serialize(XmlNode aNode)
        {

            // The base call creates the root element under aNode and fills the inherited
            // attributes.
            XmlElement lRoot = base.Serialize(aNode);

            lRoot.SetAttribute("dataMartID", mDataMartID.ToString());
            lRoot.SetAttribute("dataSourceID", mDataSourceID.ToString());
            lRoot.SetAttribute("createCubeStatement", mCreateCubeStatement);
            lRoot.SetAttribute("insertIntoStatement", mInsertIntoStatement);
            lRoot.SetAttribute("selecteFromStatement",mSelectFromStatement);
            lRoot.SetAttribute("location", mLocation);
            lRoot.SetAttribute("cubeName",mCubeName);
            lRoot.SetAttribute("cubeCreated",mCubeCreated.ToString());
            lRoot.SetAttribute("crc", mCrc);
            lRoot.SetAttribute("cubeState", mCubeState.ToString());
            lRoot.SetAttribute("cubeLocalState", mCubeLocalState.ToString());
            lRoot.SetAttribute("code", mCode);
            lRoot.SetAttribute("suggestions", mSuggestions);
            lRoot.SetAttribute("warnings", mWarnings);

            // A node with no owner document is itself an XmlDocument, so the cast picks the
            // document that created the root; children from any other document could not be
            // appended.
            XmlDocument lDocument = aNode.OwnerDocument == null ? (XmlDocument)aNode : aNode.OwnerDocument;

            // The variable is reused for all four child elements.
            XmlElement lParameterElement = GetParameterXmlElement(lDocument);
            lRoot.AppendChild(lParameterElement);

            lParameterElement = GetDimensionsXmlElement(lDocument);
            lRoot.AppendChild(lParameterElement);

            lParameterElement = GetFactsXmlElement(lDocument);
            lRoot.AppendChild(lParameterElement);

            lParameterElement = GetSourceReportsXmlElement(lDocument);
            lRoot.AppendChild(lParameterElement);

            return lRoot;
        }
		#endregion


		/// <summary>
		/// Gets the XML element's name.
		/// </summary>
		public override string XmlElementName
		{
			// The element name the base serialization uses for this model.
			get { return "Cube"; }
		}



	    /// <summary>
	    /// Builds a multi-line tooltip: the status label, the base tooltip, one "name: value" line
	    /// per parameter, then the suggestions and warnings blocks when they are not empty.
	    /// </summary>
	    public override string GetToolTip()
	    {
			string lToolTip = "";

			SgCubeState lState = this.CubeLocalState;
			// The local state wins only when it is Downloading; any other local value falls back
			// to the shared CubeState.
			switch(lState)
			{ 
				case SgCubeState.Downloading :
					lToolTip += "[Descargando]";
					break;
				default :
					// The outer variable is reused, so only the inner switch decides the label
					// from this point on.
					lState = this.CubeState;
					switch(lState)
					{ 
						case SgCubeState.Created :
							lToolTip += "[Creado]";
							break;
						case SgCubeState.NotCreated :
							lToolTip += "[No Creado]";
							break;
						case SgCubeState.Failed :
							lToolTip += "[Fallido]";
							break;
						case SgCubeState.Building :
							lToolTip += "[Construyendose]";
							break;
						// States not listed above get the same label as Created.
						default :
							lToolTip += "[Creado]";
							break;
					}
					break;
			}
			lToolTip += " Base de datos";

			// Each later section starts with a newline, so the base tooltip begins on the second
			// line.
			lToolTip += "\n"+base.GetToolTip();
			// Hashtable order is unspecified, so parameter lines may appear in any order.
			if (this.mParameters.Count > 0)
			{
				foreach(object lKey in this.mParameters.Keys)
				{
					lToolTip += "\n"+lKey.ToString()+": "+this.mParameters[lKey].ToString();
				}
			}
			
		    // Suggestions and warnings are appended only when non-empty, each under its own header
		    // line.
		    if (mSuggestions!="")
		    {
		        lToolTip += "\nSugerencias y recomendaciones:\n" + mSuggestions;
		    }
		    if (mWarnings != "")
		    {
		        lToolTip += "\nAdvertencias:\n" + mWarnings;
		    }
	        return lToolTip;
	    }

	}
}
