using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {

	/// <summary>
	/// Summary description for SgToolProjectModel.
	/// Name changed from ToolProjectModel to avoid confusion.
	/// </summary>
	public class SgToolProjectModel : SgModel {

		#region Protected properties

		/// <summary>
		/// "toolID"" column value for this model.
		/// </summary>
		protected Int32 mToolID;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgToolProjectModel(int aID) : base(aID) {}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgToolProjectModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgToolProjectModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// toolID must be present and numeric, or Int32.Parse throws.
			mToolID = Int32.Parse(aElement.GetAttribute("toolID"));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a toolProjectModel using the row based on the database table.</param>
		public SgToolProjectModel(DataRow aRow) : base(aRow) {
			// The cast throws when the column is DBNull.
			this.mToolID = (int) aRow["toolID"];
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the table used by this model.
		/// </summary>
		/// <returns>The name of the DB table.</returns>
		public override string DbTableName {
			get {
				return "toolproject";
			}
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
			// The key must not collide with the base keys, because Hashtable.Add throws on a
			// duplicate.
			lHash.Add("toolID" , this.mToolID);
			return lHash;
		}

		/// <summary>
		/// Reads the contents of all files of this project.
		/// </summary>
		/// <param name="dirPath">Base directory of the project files.</param>
		/// <returns>A list of <see cref="SgToolFileContent"/> objects.</returns>
		public IList GetFileContents(String dirPath){
			ArrayList fileContents = new ArrayList();
			// SgMainModel.MainModel is read at call time, so it must already be in place when this
			// runs.
			IList list = SgMainModel.MainModel.ToolProjectFileModelManager.GetProjectFileModelsByProjectID(base.ID);
			DxApplication.Application.Log.Write(this,"SgToolProjectModel.GetFileContents list size:" + list.Count,DxLogLevel.Debug);
			foreach(SgToolProjectFileModel model in list){
				// The path layout is the same as in SgToolProjectFileModel.GetFileContent. For
				// example, "D:\p", file model 8 and "x.dat" give "D:\p\8\x.dat". A missing file
				// throws and aborts the whole list.
				SgToolFileContent file = new SgToolFileContent(dirPath + "\\"+ model.ID + "\\" + model.FilePath); 
				// The content constructor leaves ID at 0, so the file model's ID is copied here
				// for callers to match each content to its model.
				file.ID =model.ID;
				fileContents.Add(file);
			}
			return fileContents;
		}
		#endregion

		#region Public properties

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
		/// Creates a "ToolProject" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			// The base creates and appends the element first. toolID is written under the name the
			// XmlElement constructor reads.
			XmlElement lModelElement = base.Serialize(aNode);
			lModelElement.SetAttribute("toolID", this.mToolID.ToString());
			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				return "ToolProject";
			}
		}
		#endregion
	}
}
