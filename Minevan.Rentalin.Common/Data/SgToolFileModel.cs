using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for SgToolFileModel.
	/// Name changed from ToolFileModel to avoid confusion.
	/// </summary>
	public class SgToolFileModel : SgModel {

		#region Protected properties

		/// <summary>
		/// "toolID"" column value for this model.
		/// </summary>
		protected Int32 mToolID;
		/// <summary>
		/// "filePath"" column value for this model.
		/// </summary>
		protected string mFilePath;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgToolFileModel(int aID) : base(aID) {}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgToolFileModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgToolFileModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// These attribute names must match the ones Serialize writes. A missing or non-numeric
			// toolID makes Int32.Parse throw, while a missing filePath becomes an empty string.
			mToolID = Int32.Parse(aElement.GetAttribute("toolID"));
			mFilePath = aElement.GetAttribute("filePath");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a toolFileModel using the row based on the database table.</param>
		public SgToolFileModel(DataRow aRow) : base(aRow) {
			// A cast throws InvalidCastException when the column holds DBNull, so both columns
			// must have values.
			this.mToolID = (int) aRow["toolID"];
			this.mFilePath = (string) aRow["filePath"];
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Reads the content of the file at this model's path.
		/// </summary>
		/// <returns>The file content.</returns>
		public SgToolFileContent GetToolFileContent() {
			// The file is read from disk again on every call. mFilePath is used as it stands, so a
			// relative path resolves against the process's current directory.
			SgToolFileContent lToolFileContent = new SgToolFileContent(mFilePath);
			return lToolFileContent;
		}
		#endregion


		#region Public properties

		/// <summary>
		/// Gets the name of the table used by this model.
		/// </summary>
		/// <returns>The name of the DB table.</returns>
		public override string DbTableName {
			get {
				return "toolfile";
			}
		}

		/// <summary>
		/// Gets or sets the toolID for this model.
		/// </summary>
		public Int32 ToolID {
			get {
				return this.mToolID;
			}
			set {
				this.mToolID = value;
			}
		}

		/// <summary>
		/// Gets or sets the file path for this model.
		/// </summary>
		public string FilePath {
			get {
				return this.mFilePath;
			}
			set {
				this.mFilePath = value;
			}
		}


		/// <summary>
		/// Builds a key => value hash with all the model attributes. 
		/// </summary>
		/// <returns>A <code>Hashtable</code> with the model attributes where each key is the name of an attribute
		/// and the value is the actual <code>Object</code> value.</returns>
		public override Hashtable GetAttributes() {
			Hashtable lHash = base.GetAttributes();
			// Keys must differ from those the base adds, because Hashtable.Add throws
			// ArgumentException on a duplicate key.
			lHash.Add("toolID" , this.mToolID);
			lHash.Add("filePath" , this.mFilePath);
			return lHash;
		}
		/// <summary>
		/// Creates a "toolFile" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			// The base creates and appends the element. These attributes are added to it
			// afterwards, under the names the XmlElement constructor reads back.
			XmlElement lModelElement = base.Serialize(aNode);
			lModelElement.SetAttribute("toolID", this.mToolID.ToString());
			lModelElement.SetAttribute("filePath", this.mFilePath);
			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				return "toolFile";
			}
		}
		#endregion
	}
}
