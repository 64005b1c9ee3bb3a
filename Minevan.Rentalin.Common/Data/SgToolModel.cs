using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for SgToolModel.
	/// Name changed from ToolModel to avoid confusion.
	/// </summary>
	public class SgToolModel : SgModel {
		#region Protected properties

		/// <summary>
		/// "Type"" column value for this model.
		/// </summary>
		protected SgToolType mType;

		/// <summary>
		/// List of associated SgDataSources to the current tool
		/// </summary>
		protected ArrayList mDatasourcesID;

		#endregion

		#region Constructors

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgToolModel(int aID) : base(aID) {
			// Every constructor leaves the list non-null, because Serialize, GetAttributes and
			// Equals read it without a check.
			mDatasourcesID = new ArrayList();
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgToolModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgToolModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// Passing false makes the match case-sensitive. A name that is not in SgToolType makes
			// Enum.Parse throw ArgumentException.
			mType = (SgToolType) Enum.Parse(typeof(SgToolType), aElement.GetAttribute("type"),false);

			// The list is set before the child scan, so a tool without a DatasourceIDs child keeps
			// an empty list. A later DatasourceIDs child replaces the list read from an earlier
			// one.
			mDatasourcesID = new ArrayList();
			foreach(XmlNode lNode in aElement.ChildNodes){
				if(lNode.NodeType == XmlNodeType.Element && lNode.Name == "DatasourceIDs"){
					LoadParameters((XmlElement)lNode);
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a toolModel using the row based on the database table.</param>
		public SgToolModel(DataRow aRow) : base(aRow) {
			// The column must hold XML whose root is DatasourceIDs, in the form GetAttributes
			// stores, or LoadParameters throws. A DBNull value fails the string cast.
			mType = (SgToolType) Enum.Parse(typeof(SgToolType), (string) aRow["type"],false);
			LoadParameters((string)aRow["DatasourcesID"]);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Builds a key => value hash with all the model attributes. 
		/// </summary>
		/// <returns>A <code>Hashtable</code> with the model attributes where each key is the name of an attribute
		/// and the value is the actual <code>Object</code> value.</returns>
		public override Hashtable GetAttributes() {
			Hashtable lHash = base.GetAttributes();
			lHash.Add("type" , this.mType.ToString());
			XmlDocument lDocument = new XmlDocument();
			// The list is stored as XML text. For example, ids 4 and 7 give
			// <DatasourceIDs><DatasourceID value="4" /><DatasourceID value="7" /></DatasourceIDs>.
			lHash.Add("datasourcesid" ,this.GetParameterXmlElement(lDocument).OuterXml);

			return lHash;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the table used by this model.
		/// </summary>
		/// <returns>The name of the DB table.</returns>
		public override string DbTableName {
			get {
				return "tool";
			}
		}

		/// <summary>
		/// Gets or sets the type for this model.
		/// </summary>
		public SgToolType Type {
			get {
				return this.mType;
			}
			set {
				this.mType = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of associated SgDataSources to the current Tool.
		/// </summary>
		public ArrayList DatasourceIDs {
			get {
				return this.mDatasourcesID;
			}
			set {
				ArrayList lList = value;
				// The items are copied, so later changes to the caller's list do not reach this
				// model, although the getter hands out the live list. A non-Int32 item throws
				// InvalidCastException.
				this.mDatasourcesID = new ArrayList(lList.Count);
				foreach(Int32 lID in lList) {
					this.mDatasourcesID.Add(lID);
				}
			}
		}

		/// <summary>
		/// Creates a "Tool" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			XmlElement lModelElement = base.Serialize(aNode);
			lModelElement.SetAttribute("type", this.mType.ToString());
			// A null owner means aNode is the document itself, the same rule the base uses to
			// place the model element.
			XmlDocument lDocument = ( aNode.OwnerDocument == null ? (XmlDocument) aNode : aNode.OwnerDocument );
			// The element is created in the same document as lModelElement; AppendChild throws for
			// a node from another document.
			XmlElement lParametersElement = this.GetParameterXmlElement(lDocument);
			lModelElement.AppendChild(lParametersElement);
			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				return "Tool";
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Loads parameters from an XML document in a string. This assumes that the first node in the document
		/// is the root node, i.e. the one that will be passed to LoadParameters(XmlNode)
		/// </summary>
		///		
		/// <param name="aParameters">An XML document serialized in a string.</param>
		protected void LoadParameters(string aParameters) {
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml(aParameters);
			this.LoadParameters(lDocument.DocumentElement);
		}

		/// <summary>
		/// Loads parameters in our internal data model from an XML element 
		/// </summary>
		/// <param name="aElement">Deserializes the parameters from this XML node.</param>
		protected void LoadParameters(XmlElement aElement) {
			// Any other root is rejected. The name comparison is case-sensitive.
			if (aElement.Name != "DatasourceIDs") {
				throw new ArgumentException("Invalid XML document element name", aElement.Name);
			}

			// The current list is replaced, not merged.
			this.mDatasourcesID = new ArrayList();
			foreach(XmlNode lNode in aElement.ChildNodes){
				if(lNode.NodeType==XmlNodeType.Element){
					XmlElement lElem = (XmlElement)lNode;
					// Other element names are skipped. A DatasourceID without a numeric value
					// attribute makes Int32.Parse throw.
					if(lElem.Name=="DatasourceID"){
						this.mDatasourcesID.Add(Int32.Parse(lElem.GetAttribute("value")));
					}
				}
			}

		}

		/// <summary>
		/// Retrieves block parameters as an XML element in the given document
		/// </summary>
		/// <param name="aDocument">Document in which to create the XML element.</param>
		/// <returns>An XML object corresponding to the parameters of the block.</returns>
		protected XmlElement GetParameterXmlElement(XmlDocument aDocument) {
			XmlElement lDatasourceElement = aDocument.CreateElement("DatasourceIDs");

			// The list order is written as it stands and LoadParameters reads it back in the same
			// order, so a round trip keeps order and duplicates.
			foreach (Int32 lDatasourceID in this.mDatasourcesID) {
				XmlElement lParameterElement = aDocument.CreateElement("DatasourceID");
				lParameterElement.SetAttribute("value",lDatasourceID.ToString());

				lDatasourceElement.AppendChild(lParameterElement);
			}

			return lDatasourceElement;
		}
		#endregion


		/// <summary>
		/// Checks whether this model is Equal to another one.
		/// </summary>
		/// <param name="aModel">The model to compare.</param>
		/// <returns>True if both models are Equal.</returns>
		public bool Equals(SgToolModel aModel) {
			// Data source ids are compared by count and containment, so order is ignored: [3,5]
			// equals [5,3].
			bool lResult;

			lResult = base.Equals(aModel);
			if (!lResult) {
				return false;
			} 
			// mName and mDescription must be non-null here, because Equals is called on them.
			if (!this.mName.Equals(aModel.Name)){
				return false;
			}
			if (!this.mDescription.Equals(aModel.Description)){
				return false;
			}
			if (!this.mType.Equals(aModel.Type)){
				return false;
			}

			if (this.mDatasourcesID.Count != aModel.DatasourceIDs.Count) {
				return false;
			}
			if (this.mDatasourcesID.Count > 0) {
				foreach (int lID in this.mDatasourcesID) {
					if (!aModel.DatasourceIDs.Contains(lID)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A first line naming the model kind is added before the base tooltip.
		/// </summary>
		public override string GetToolTip() {
			string lTip = "Herramienta\n";
			lTip +=base.GetToolTip() ;
			return lTip; 
		}
	}
}
