using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for UserRolePermissionGroupModel.
	/// Name changed from UserRolePermissionGroupModel to avoid confusion.
	/// </summary>
	public class SgUserRolePermissionGroupModel : SgModel {
		#region Protected properties

		/// <summary>
		/// "userrolepermissionid"" column value for this model.
		/// </summary>
		protected Int32 mUserRolePermissionId;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgUserRolePermissionGroupModel(int aID) : base(aID) {}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgUserRolePermissionGroupModel(XmlElement aElement, 
											  SgXmlInstantiator aInstantiator) : base(aElement,
			aInstantiator) {
			// A missing or non-numeric "userrolepermissionid" attribute makes Int32.Parse throw,
			// so no model is built from such an element.
			mUserRolePermissionId = Int32.Parse(aElement.GetAttribute("userrolepermissionid"));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a userRolePermissionGroupModel using the row based on the database table.</param>
		public SgUserRolePermissionGroupModel(DataRow aRow) : base(aRow) {
			// The column must hold a non-null Int32; DBNull or a wider or narrower integer type
			// fails the unboxing cast.
			this.mUserRolePermissionId = (int) aRow["userrolepermissionid"];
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
			// The key repeats the column name, and Add throws if the base table already has it.
			lHash.Add("userrolepermissionid" , this.mUserRolePermissionId);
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
				return "userrolepermissiongroup";
			}
		}

		/// <summary>
		/// Gets or sets the userrolepermission for this model.
		/// </summary>
		public Int32 UserRolePermissionGroupId {
			// Despite its name, this property reads and writes the "userrolepermissionid" value,
			// the same one the constructors, GetAttributes and Serialize use.
			get {
				return this.mUserRolePermissionId;
			}
			set {
				this.mUserRolePermissionId = value;
			}
		}

		/// <summary>
		/// Creates a "UserRolePermissionGroup" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			XmlElement lModelElement = base.Serialize(aNode);
			// This name must match the attribute the XML constructor parses, so the element can be
			// read back.
			lModelElement.SetAttribute("userrolepermissionid", this.mUserRolePermissionId.ToString());
			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				// The element name under which Serialize writes this model.
				return "UserRolePermissionGroup";
			}
		}
		#endregion

	}
}
