using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {

	/// <summary>
	/// Summary description for SgToolProjectFileModel.
	/// Name changed from ToolProjectFileModel to avoid confusion.
	/// </summary>
	public class SgToolProjectFileModel : SgModel {

		#region Protected properties
		/// <summary>
		/// "toolProjectID"" column value for this model.
		/// </summary>
		protected Int32 mToolProjectID;
		/// <summary>
		/// "filePath"" column value for this model.
		/// </summary>
		protected string mFilePath;
		/// <summary>
		/// "currentUserID"" column value for this model.
		/// </summary>
		protected Int32 mCurrentUserID;
		/// <summary>
		/// "localFilePath"" column value for this model.
		/// </summary>
		protected string mLocalFilePath;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgToolProjectFileModel(int aID) : base(aID) {}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgToolProjectFileModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgToolProjectFileModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// These attribute names match Serialize. Both ids must be present and numeric or
			// Int32.Parse throws, while a missing path becomes an empty string.
			mToolProjectID = Int32.Parse(aElement.GetAttribute("toolProjectID"));
			mFilePath = aElement.GetAttribute("filePath");
			mCurrentUserID = Int32.Parse(aElement.GetAttribute("currentUserID"));
			mLocalFilePath = aElement.GetAttribute("localFilePath");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a toolProjectFileModel using the row based on the database table.</param>
		public SgToolProjectFileModel(DataRow aRow) : base(aRow) {
			// Each cast throws when its column is DBNull, so all four columns must hold values.
			this.mToolProjectID = (int) aRow["toolProjectID"];
			this.mFilePath = (string) aRow["filePath"];
			this.mCurrentUserID= (int) aRow["currentUserID"];
			this.mLocalFilePath = (string) aRow["localFilePath"];
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the table used by this model.
		/// </summary>
		/// <returns>The name of the DB table.</returns>
		public override string DbTableName {
			get {
				return "toolprojectfile";
			}
		}

		/// <summary>
		/// Builds a key => value hash with all the model attributes. 
		/// </summary>
		/// <returns>A <code>Hashtable</code> with the model attributes where each key is the name of an attribute
		/// and the value is the actual <code>Object</code> value.</returns>
		public override Hashtable GetAttributes() {
			Hashtable lHash = base.GetAttributes();
			// Keys must not collide with the base keys, because Hashtable.Add throws on a
			// duplicate.
			lHash.Add("toolProjectID" , this.mToolProjectID);
			lHash.Add("filePath" , this.mFilePath);
			lHash.Add("currentUserID" , this.mCurrentUserID);
			lHash.Add("localFilePath" , this.mLocalFilePath);
			return lHash;
		}

		/// <summary>
		/// Gets or sets the toolProjectID for this model.
		/// </summary>
		public Int32 ToolProjectID {
			get {
				return this.mToolProjectID;
			}
			set {
				this.mToolProjectID = value;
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
		/// Gets or sets the model's currentUserID.
		/// </summary>
		public Int32 CurrentUserID {
			get {
				return this.mCurrentUserID;
			}
			set {
				this.mCurrentUserID = value;
			}
		}

		/// <summary>
		/// Gets or sets the local file path for this model.
		/// </summary>
		public string LocalFilePath {
			get {
				return this.mLocalFilePath;
			}
			set {
				this.mLocalFilePath = value;
			}
		}

		/// <summary>
		/// Creates a "ToolProjectFile" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			// The base creates and appends the element first. These names must match those the
			// XmlElement constructor reads.
			XmlElement lModelElement = base.Serialize(aNode);
			lModelElement.SetAttribute("toolProjectID", this.mToolProjectID.ToString());
			lModelElement.SetAttribute("filePath", this.mFilePath);
			lModelElement.SetAttribute("currentUserID", this.mCurrentUserID.ToString());
			lModelElement.SetAttribute("localFilePath", this.mLocalFilePath);

			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				return "ToolProjectFile";
			}
		}
		#endregion

		/// <summary>
		/// Reads the file content from the folder named after this model's ID inside the given directory.
		/// </summary>
		/// <param name="dirPath">Base directory of the project files.</param>
		/// <returns>The file content.</returns>
		public SgToolFileContent GetFileContent(String dirPath){
			// The folder is named after this file model's own ID, not ToolProjectID. For example,
			// dirPath "D:\p", ID 12 and FilePath "a.xls" give "D:\p\12\a.xls". FilePath is
			// appended as it stands, so it must be relative.
			SgToolFileContent file = new SgToolFileContent(dirPath + "\\"+ base.ID + "\\" + this.FilePath); 
			// The content constructor that reads from a path leaves ID at 0, so the file model's
			// ID is copied here for callers to match the content back.
			file.ID =base.ID;
			return file;
		}
	}
}
