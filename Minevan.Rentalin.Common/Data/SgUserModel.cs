using System;
using System.Collections;
using System.Data;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Summary description for SgUserModel.
	/// Name changed from UserModel to avoid confusion.
	/// </summary>
	public class SgUserModel : SgModel {
		
		#region Protected properties

		/// <summary>
		/// "password"" column value for this model.
		/// </summary>
		protected string mPassword;
		/// <summary>
		/// "firstName"" column value for this model.
		/// </summary>
		protected string mFirstName;
		/// <summary>
		/// "lastName"" column value for this model.
		/// </summary>
		protected string mLastName;
		/// <summary>
		/// "email"" column value for this model.
		/// </summary>
		protected string mEmail;
		/// <summary>
		/// "userRoleID"" column value for this model.
		/// </summary>
		protected Int32 mUserRoleID;
		/// <summary>
		/// "userState"" column value for this model.
		/// </summary>
		protected SgUserState mUserState;

		#endregion

		#region Constructor

		/// <summary>
		/// Normal constructor
		/// </summary>
		/// <param name="aID">The model ID</param>
		public SgUserModel(int aID) : base(aID) {}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgUserModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the object from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgUserModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement,aInstantiator) {
			// An absent attribute reads as an empty string, so the text fields never come back
			// null from XML.
			mPassword = aElement.GetAttribute("password");
			mFirstName = aElement.GetAttribute("firstName");
			mLastName = aElement.GetAttribute("lastName");
			mEmail = aElement.GetAttribute("email");
			// A missing or non-numeric userRoleID throws FormatException and the model is not
			// built.
			mUserRoleID = Int32.Parse(aElement.GetAttribute("userRoleID"));
			// Case-sensitive; any spelling declared in SgUserState parses to the same value.
			mUserState = (SgUserState) Enum.Parse(typeof(SgUserState), aElement.GetAttribute("userState"),false);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aRow">Build a userModel using the row based on the database table.</param>
		public SgUserModel(DataRow aRow) : base(aRow) {
			// Every column must hold a value: casting DBNull.Value to string or int throws
			// InvalidCastException.
			this.mPassword = (string) aRow["password"];
			this.mFirstName = (string) aRow["firstName"];
			this.mLastName = (string) aRow["lastName"];
			this.mEmail = (string) aRow["email"];
			// The column must hold a 32-bit integer; unboxing a long or short here throws.
			this.mUserRoleID = (int) aRow["userRoleID"];
			// The state is stored as its name, not its number.
			this.mUserState = (SgUserState) Enum.Parse(typeof(SgUserState), (string) aRow["userState"],false);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Builds a key => value hash with all the model attributes. 
		/// </summary>
		/// <returns>A <code>Hashtable</code> with the model attributes where each key is the name of an attribute
		/// and the value is the actual <code>Object</code> value.</returns>
		public override Hashtable GetAttributes() {
			// Hashtable.Add throws ArgumentException on a duplicate key, so the base attributes
			// must not use these names.
			Hashtable lHash = base.GetAttributes();
			lHash.Add("password" , this.mPassword);
			lHash.Add("firstName" , this.mFirstName);
			lHash.Add("lastName" , this.mLastName);
			lHash.Add("email" , this.mEmail);
			lHash.Add("userRoleID" , this.mUserRoleID);
			lHash.Add("userState" , this.mUserState);

			return lHash;
		}

		/// <summary>
		/// Checks whether this model is Equal to another one.
		/// </summary>
		/// <param name="aModel">The model to compare.</param>
		/// <returns>True if both models are Equal.</returns>
		public bool Equals(SgUserModel aModel) {
			// This overload is picked only when the argument is typed SgUserModel; object.Equals
			// and Hashtable lookups never reach it.
			bool lResult;

			lResult = base.Equals(aModel);
			if (!lResult) {
				return false;
			} 
			if (!this.Name.Equals(aModel.Name)){
				return false;
			}
			if (!this.mDescription.Equals(aModel.Description)){
				return false;
			}
			// This model's strings are the receivers of Equals, so they must be non-null; a null
			// on the other side just gives false.
			if (!this.mFirstName.Equals(aModel.FirstName)){
				return false;
			}
			if (!this.mLastName.Equals(aModel.LastName)){
				return false;
			}
			if (!this.mEmail.Equals(aModel.Email)){
				return false;
			}
			if (!this.mPassword.Equals(aModel.Password)){
				return false;
			}
			if (this.mUserRoleID != aModel.UserRoleID){
				return false;
			}
			// All spellings of a state share one value, so Active equals Activo.
			if (!this.mUserState.Equals(aModel.UserState)){
				return false;
			}
			return true;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the table used by this model.
		/// </summary>
		/// <returns>The name of the DB table.</returns>
		public override string DbTableName {
			get {
				return "user";
			}
		}

		/// <summary>
		/// Gets or sets the password for this model.
		/// </summary>
		public string Password {
			get {
				return this.mPassword;
			}
			set {
				this.mPassword = value;
			}
		}

		/// <summary>
		/// Gets or sets the firstName for this model.
		/// </summary>
		public string FirstName {
			get {
				return this.mFirstName;
			}
			set {
				this.mFirstName = value;
			}
		}

		/// <summary>
		/// Gets or sets the lastName for this model.
		/// </summary>
		public string LastName {
			get {
				return this.mLastName;
			}
			set {
				this.mLastName = value;
			}
		}

		/// <summary>
		/// Gets or sets the email for this model.
		/// </summary>
		public string Email {
			get {
				return this.mEmail;
			}
			set {
				this.mEmail = value;
			}
		}

		/// <summary>
		/// Gets or sets the userRoleID for this model.
		/// </summary>
		public Int32 UserRoleID {
			get {
				return this.mUserRoleID;
			}
			set {
				this.mUserRoleID = value;
			}
		}


		/// <summary>
		/// Gets the user's display name: "last name, first name", or only the first name.
		/// </summary>
		public override string Name {
			get { 
				// Last "Pérez", first "Ana" gives "Pérez, Ana"; a null or empty last name gives
				// the first name alone, which may be null.
				if (this.mLastName != null && !this.mLastName.Equals("")) {
					return this.mLastName + ", " + this.mFirstName;
				}					
				return this.mFirstName;
			}
		}

		/// <summary>
		/// Gets or sets the userState for this model.
		/// </summary>
		public SgUserState UserState {
			get {
				return this.mUserState;
			}
			set {
				this.mUserState = value;
			}
		}
		#endregion
		/// <summary>
		/// Same text as Name, so it may be null.
		/// </summary>
		public override string ToString() {
			return Name;
		}


		/// <summary>
		/// Creates a "User" element in the XML document of the parent node, containing the serialized model.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the model, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public override XmlElement Serialize(XmlNode aNode) {
			XmlElement lModelElement = base.Serialize(aNode);
			lModelElement.SetAttribute("password", this.mPassword);
			lModelElement.SetAttribute("firstName", this.mFirstName);
			lModelElement.SetAttribute("lastName", this.mLastName);
			lModelElement.SetAttribute("email", this.mEmail);
			lModelElement.SetAttribute("userRoleID", this.mUserRoleID.ToString());
			// For a state with several spellings Enum.ToString picks one of them; the constructors
			// parse any of them back.
			lModelElement.SetAttribute("userState", this.mUserState.ToString());

			return lModelElement;
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public override string XmlElementName {
			get {
				return "User";
			}
		}
	}
}
