using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {

	/// <summary>
	/// Summary description for SgToolProjectFileModificationModel.
	/// Name changed from ToolProjectFileModificationModel to avoid confusion.
	/// </summary>
	public class SgToolProjectFileModificationModel : SgModel {

		#region Protected properties
		/// <summary>
		/// "toolProjectID"" column value for this model.
		/// </summary>
		protected Int32 mToolProjectID;
		/// <summary>
		/// "userID"" column value for this model.
		/// </summary>
		protected Int32 mUserID;
		/// <summary>
		/// "status"" column value for this model.
		/// </summary>
		protected string mStatus;
		/// <summary>
		/// "toolProjectFileID"" column value for this model.
		/// </summary>
		protected Int32 mToolProjectFileID;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgToolProjectFileModificationModel(int aID) : base(aID) {}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgToolProjectFileModificationModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgToolProjectFileModificationModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// These attribute names match Serialize. The three ids must be present and numeric or
			// Int32.Parse throws, while a missing status becomes an empty string.
			mToolProjectID = Int32.Parse(aElement.GetAttribute("toolProjectID"));
			mUserID = Int32.Parse(aElement.GetAttribute("userID"));
			mStatus = aElement.GetAttribute("status");
			mToolProjectFileID = Int32.Parse(aElement.GetAttribute("toolProjectFileID"));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a toolProjectFileModificationModel using the row based on the database table.</param>
		public SgToolProjectFileModificationModel(DataRow aRow) : base(aRow) {
			// Each cast throws when its column is DBNull, so all four columns must hold values.
			this.mToolProjectID = (int) aRow["toolProjectID"];
			this.mUserID = (int) aRow["userID"];
			this.mStatus = (string) aRow["status"];
			this.mToolProjectFileID = (int) aRow["toolProjectFileID"];
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the table used by this model.
		/// </summary>
		/// <returns>The name of the DB table.</returns>
		public override string DbTableName {
			get {
				return "toolprojectfilemodification";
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
			lHash.Add("userID" , this.mUserID);
			lHash.Add("status" , this.mStatus);
			lHash.Add("toolProjectFileID" , this.mToolProjectFileID);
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
		/// Gets or sets the model's userID.
		/// </summary>
		public Int32 UserID {
			get {
				return this.mUserID;
			}
			set {
				this.mUserID = value;
			}
		}

		/// <summary>
		/// Gets or sets the status for this model.
		/// </summary>
		public string Status {
			get {
				return this.mStatus;
			}
			set {
				this.mStatus = value;
			}
		}

		/// <summary>
		/// Gets or sets the model's toolProjectFileID.
		/// </summary>
		public Int32 ToolProjectFileID {
			get {
				return this.mToolProjectFileID;
			}
			set {
				this.mToolProjectFileID = value;
			}
		}

		/// <summary>
		/// Creates a "ToolProjectFileModification" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			// The base creates and appends the element first. These names must match those the
			// XmlElement constructor reads.
			XmlElement lModelElement = base.Serialize(aNode);
			lModelElement.SetAttribute("toolProjectID", this.mToolProjectID.ToString());
			lModelElement.SetAttribute("userID", this.mUserID.ToString());
			// Status is kept as plain text, and nothing here restricts its values.
			lModelElement.SetAttribute("status", this.mStatus);
			lModelElement.SetAttribute("toolProjectFileID", this.mToolProjectFileID.ToString());

			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				return "ToolProjectFileModification";
			}
		}
		#endregion
	}
}
