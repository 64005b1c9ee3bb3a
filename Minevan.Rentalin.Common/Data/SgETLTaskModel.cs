/*
 * Adds ETL settings to a task: a source repository ID and three XML strings for transformation,
 * filter and source. All four are kept both in fields and in the inherited mParameters table. The
 * setters update both places, and the load methods copy from mParameters into the fields after the
 * base class has filled it. Loading from XML keeps the parameter strings as they are. Loading from
 * a DataRow treats them as document locations, loads each one and keeps the loaded root's markup.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Common.Data
{
	public class SgETLTaskModel : SgTaskModel
	{
		protected int mSourceRepositoryID;
		protected string mTransformationXML;
        protected string mFilterXML;
		protected string mSourceXML;

		public SgETLTaskModel(int aID) : base(aID)
		{	
		}

		/// <summary>
		/// Uses the last child named Parameters and passes it to this class's LoadParameters
		/// override.
		/// </summary>
		public SgETLTaskModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			XmlNode paramNode = null;
			foreach(XmlNode anXmlNode in aElement)
			{
				if(anXmlNode.Name == "Parameters")
				{
					paramNode = anXmlNode;
				}
			}
			this.LoadParameters((XmlElement)paramNode);
		}
        /// <summary>
        /// The parameters column must hold XML text; it is parsed and passed to the DB loader.
        /// </summary>
        public SgETLTaskModel(DataRow aRow) : base(aRow)
        {
			this.LoadParametersFromDB((string)aRow["parameters"]);
		}
		public override System.Collections.Hashtable GetAttributes()
		{
			return base.GetAttributes();
		}
		
		public int SourceRepositoryID
		{
			get{return mSourceRepositoryID;}
			// Each setter writes its field and mirrors the value into mParameters under the same
			// key, adding the key if absent, so the two stay in step.
			set{mSourceRepositoryID = value;if(!mParameters.ContainsKey("SourceRepositoryID")){mParameters.Add("SourceRepositoryID", mSourceRepositoryID.ToString());}else{mParameters["SourceRepositoryID"] = mSourceRepositoryID.ToString();}}
		}

		public string TransformationXML
		{
			get{return mTransformationXML;}
			set{mTransformationXML = value;if(!mParameters.ContainsKey("TransformationXML")){mParameters.Add("TransformationXML", mTransformationXML);}else{mParameters["TransformationXML"] = mTransformationXML;}}
		}
		public string FilterXML
		{
			get{return mFilterXML;}
			set{mFilterXML = value;if(!mParameters.ContainsKey("FilterXML")){mParameters.Add("FilterXML", mFilterXML);}else{mParameters["FilterXML"] = mFilterXML;}}
		}

		public string SourceXML
		{
			get{return mSourceXML;}
			set{mSourceXML = value;if(!mParameters.ContainsKey("SourceXML")){mParameters.Add("SourceXML", mSourceXML);}else{mParameters["SourceXML"] = mSourceXML;}}
		}
		
		public override XmlElement Serialize(XmlNode aNode)
		{
			return base.Serialize(aNode);
		}

		public override string XmlElementName
		{
			get{return "ETLTask";}
		}

		protected override void LoadParameters(XmlElement aElement)
		{
			// The base load runs first so mParameters holds the parsed values before they are
			// read; the root name is checked only after that.
			base.LoadParameters (aElement);
			if(aElement.Name != "Parameters") 
				throw new ArgumentException("Invalid XML document element name, Incorrect name is: " + aElement.Name + "\n" + aElement.OuterXml, aElement.Name);

			// TransformationXML is required, and its absence throws. The other three are optional
			// and keep their previous values when missing.
			if(mParameters.ContainsKey("TransformationXML"))
			{
				mTransformationXML = (string)mParameters["TransformationXML"];
			}
			else
			{
				throw new Exception("TransformationXML not defined in the XML Element");
			}
			
			if(mParameters.ContainsKey("FilterXML"))
			{
				mFilterXML = (string)mParameters["FilterXML"];
			}

			if(mParameters.ContainsKey("SourceXML"))
			{
                mSourceXML = (string)mParameters["SourceXML"];
			}

			if(mParameters.ContainsKey("SourceRepositoryID"))
			{
				// Int32.Parse throws if the stored value is not a whole number.
				mSourceRepositoryID = Int32.Parse((string)mParameters["SourceRepositoryID"]);
			}
		}
        protected void LoadParametersFromDB(XmlElement aElement)
        {
			base.LoadParameters (aElement);
			if(aElement.Name != "Parameters") 
				throw new ArgumentException("Invalid XML document element name, Incorrect name is: " + aElement.Name + "\n" + aElement.OuterXml, aElement.Name);

			// A single XmlDocument is reused; each Load replaces its content before the root is
			// read.
			string theFileString;
			XmlDocument theDoc = new XmlDocument();
			theDoc.XmlResolver = null;
			
			if(mParameters.ContainsKey("TransformationXML"))
			{
				theFileString = (string)mParameters["TransformationXML"];
				// XmlDocument.Load treats the string as a file path or URI, so the parameter must
				// name a readable document. The field receives that document's root element
				// markup.
				theDoc.Load(theFileString);
				mTransformationXML = theDoc.DocumentElement.OuterXml;
			}
			else
			{
				throw new Exception("TransformationXML not defined in the XML Element");
			}
			
			if(mParameters.ContainsKey("FilterXML"))
			{
				theFileString = (string)mParameters["FilterXML"];
				theDoc.Load(theFileString);
				mFilterXML = theDoc.DocumentElement.OuterXml;
			}

			if(mParameters.ContainsKey("SourceXML"))
			{
				theFileString = (string)mParameters["SourceXML"];
                // An empty SourceXML value is skipped, which leaves the field unchanged.
                if (theFileString != "")
                {
                    theDoc.Load(theFileString);
                    mSourceXML = theDoc.DocumentElement.OuterXml;
                }
			}

			if(mParameters.ContainsKey("SourceRepositoryID"))
			{
				mSourceRepositoryID = Int32.Parse((string)mParameters["SourceRepositoryID"]);
			}
        }
        
        protected void LoadParametersFromDB(string aParameters)
        {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(aParameters);
			this.LoadParametersFromDB(doc.DocumentElement);
		}
		
		/// <summary>
		/// Parses the text and dispatches to the element overload, which is this class's override.
		/// </summary>
		protected override void LoadParameters(string aParameters)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(aParameters);
			this.LoadParameters(doc.DocumentElement);
		}
		

	}
}
