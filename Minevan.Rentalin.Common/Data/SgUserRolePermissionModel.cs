using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for SgUserRolePermissionModel.
	/// Name changed from UserRolePermissionModel to avoid confusion.
	/// </summary>
	public class SgUserRolePermissionModel : SgModel {

		#region Protected properties

		/// <summary>
		/// "userrolepermissiongroupid"" column value for this model.
		/// </summary>
		protected Int32 mUserRolePermissionGroupId;
		/// <summary>
		/// "allowed"" column value for this model.
		/// </summary>
		protected Int32 mAllowed;
		/// <summary>
		/// "userroleid"" column value for this model.
		/// </summary>
		protected Int32 mUserRoleId;
		/// <summary>
		/// "permissionid"" column value for this model.
		/// </summary>
		protected Int32 mPermissionId;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgUserRolePermissionModel(int aID) : base(aID) {}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgUserRolePermissionModel(XmlElement aElement, 
			SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// All four attributes are required. Any one missing or non-numeric throws, and the
			// constructor then yields no object.
			mUserRolePermissionGroupId = Int32.Parse(aElement.GetAttribute("userrolepermissiongroupid"));
			mAllowed = Int32.Parse(aElement.GetAttribute("allowed"));
			mUserRoleId = Int32.Parse(aElement.GetAttribute("userroleid"));
			mPermissionId = Int32.Parse(aElement.GetAttribute("permissionid"));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a userRolePermissionModel using the row based on the database table.</param>
		public SgUserRolePermissionModel(DataRow aRow) : base(aRow) {
			// Each of the four columns must hold a non-null Int32 value, or the unboxing cast
			// throws.
			this.mUserRolePermissionGroupId = (int) aRow["userrolepermissiongroupid"];
			// "allowed" is kept as an Int32, not a bool. This class puts no range on it, so any
			// integer passes through unchanged.
			this.mAllowed = (int) aRow["allowed"];
			this.mUserRoleId = (int) aRow["userroleid"];
			this.mPermissionId = (int) aRow["permissionid"];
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
			// The keys repeat the column names. A key the base table already holds makes Add
			// throw.
			lHash.Add("userrolepermissiongroupid" , this.mUserRolePermissionGroupId);
			lHash.Add("allowed" , this.mAllowed);
			lHash.Add("userroleid" , this.mUserRoleId);
			lHash.Add("permissionid" , this.mPermissionId);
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
				return "userrolepermission";
			}
		}

		/// <summary>
		/// Gets or sets the userrolepermissiongroupid for this model.
		/// </summary>
		public Int32 UserRolePermissionGroupId {
			get {
				return this.mUserRolePermissionGroupId;
			}
			set {
				this.mUserRolePermissionGroupId = value;
			}
		}

		/// <summary>
		/// Gets or sets the allowed for this model.
		/// </summary>
		public Int32 Allowed {
			get {
				return this.mAllowed;
			}
			set {
				this.mAllowed = value;
			}
		}

		/// <summary>
		/// Gets or sets the userroleid for this model.
		/// </summary>
		public Int32 UserRoleId {
			get {
				return this.mUserRoleId;
			}
			set {
				this.mUserRoleId = value;
			}
		}

		/// <summary>
		/// Gets or sets the permissionid for this model.
		/// </summary>
		public Int32 PermissionId {
			get {
				return this.mPermissionId;
			}
			set {
				this.mPermissionId = value;
			}
		}

		/// <summary>
		/// Creates a "UserRolePermission" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			XmlElement lModelElement = base.Serialize(aNode);
			// These four names must stay the same as those in the XML constructor, or a serialized
			// model cannot be parsed back.
			lModelElement.SetAttribute("userrolepermissiongroupid", this.mUserRolePermissionGroupId.ToString());
			lModelElement.SetAttribute("allowed", this.mAllowed.ToString());
			lModelElement.SetAttribute("userroleid", this.mUserRoleId.ToString());
			lModelElement.SetAttribute("permissionid", this.mPermissionId.ToString());
			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				// This matches the "UserRolePermission" key registered in SgXmlInstantiator.
				return "UserRolePermission";
			}
		}
		#endregion


	}
}
