using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for SgUserRoleModel.
	/// Name changed from UserRoleModel to avoid confusion.
	/// </summary>
	public class SgUserRoleModel : SgModel {

		#region Protected properties

		/// <summary>
		/// "level"" column value for this model.
		/// </summary>
		protected Int32 mLevel;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgUserRoleModel(int aID) : base(aID) {}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgUserRoleModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// GetAttribute returns an empty string for a missing attribute, and Int32.Parse then
			// throws, so the element needs a numeric "level" attribute like the one Serialize
			// writes.
			mLevel = Int32.Parse(aElement.GetAttribute("level"));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a userRoleModel using the row based on the database table.</param>
		public SgUserRoleModel(DataRow aRow) : base(aRow) {
			// The unboxing cast only accepts a boxed Int32, so a DBNull or a column of another
			// integer type throws InvalidCastException.
			this.mLevel = (int) aRow["level"];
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
			// Hashtable.Add throws if the base class already added a "level" key, so keys must be
			// unique across the class chain.
			lHash.Add("level" , this.mLevel);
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
				return "userrole";
			}
		}

		/// <summary>
		/// Gets or sets the level for this model.
		/// </summary>
		public Int32 Level {
			get {
				return this.mLevel;
			}
			set {
				this.mLevel = value;
			}
		}

		/// <summary>
		/// Creates a "UserRole" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			XmlElement lModelElement = base.Serialize(aNode);
			// This attribute name must stay the same as the one the XML constructor reads, or a
			// round trip fails to parse.
			lModelElement.SetAttribute("level", this.mLevel.ToString());
			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				// This matches the "UserRole" key that SgXmlInstantiator registers for this type.
				return "UserRole";
			}
		}
		#endregion


	}
}
