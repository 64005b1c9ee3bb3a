/*
 * Represents a folder in a tree through its parent folder ID, together with a folder type, an
 * access level exposed through ISgAccessible, and a code string. It is read from XML or a DataRow
 * and written back by Serialize and GetAttributes under the same names. The type and access level
 * are stored as enum names.
 */
using System;
using System.Xml;
using System.Data;

namespace Minevan.Rentalin.Common.Data
{
	public class SgFolderModel : SgModel, ISgAccessible
	{
		/// <summary>
		/// The foreign identifier
		/// </summary>
		protected int mParentFolderID;
		/// <summary>
		/// Folder type
		/// </summary>
		protected SgFolderType mType;
		/// <summary>
		/// Folder access level
		/// </summary>
		protected SgAccessLevel mAccessLevel;
		/// <summary>
		/// Code of the folder
		/// </summary>
		protected string mCode; 
		
		/// <summary>
		/// Sets the parent to 0 and the code to an empty string; the type and access level keep
		/// their enum defaults.
		/// </summary>
		public SgFolderModel(int aID) : base(aID)
		{
			this.mParentFolderID = 0;
			this.mCode = "";
		}

		/// <summary>
		/// parentFolderID must parse as an integer, and type and accessLevel must be exact enum
		/// names, or the constructor throws.
		/// </summary>
		public SgFolderModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			this.mParentFolderID = Int32.Parse(aElement.GetAttribute("parentFolderID"));
			this.mType = (SgFolderType)Enum.Parse( typeof(SgFolderType), aElement.GetAttribute("type"), false );
			this.mAccessLevel = (SgAccessLevel)Enum.Parse( typeof(SgAccessLevel), aElement.GetAttribute("accessLevel"), false );
			this.mCode = aElement.GetAttribute("code");
		}

		/// <summary>
		/// Columns are cast directly, so a DBNull throws. The type and accessLevel columns must
		/// hold enum names as strings.
		/// </summary>
		public SgFolderModel(DataRow aRow) : base(aRow)
		{
			this.mParentFolderID = (int) aRow["parentFolderID"];
			this.mType = (SgFolderType)Enum.Parse( typeof(SgFolderType), (string) aRow["type"], false );
			this.mAccessLevel = (SgAccessLevel)Enum.Parse( typeof(SgAccessLevel), (string) aRow["accessLevel"], false );
			this.mCode = (string) aRow["code"];

		}

		public override System.Collections.Hashtable GetAttributes()
		{

			// Hashtable.Add throws if the base table already has one of these keys; type and
			// access level go in as enum values.
			System.Collections.Hashtable hashtable = base.GetAttributes();			
			hashtable.Add("parentFolderID", mParentFolderID);
			hashtable.Add("type", mType);
			hashtable.Add("accessLevel", mAccessLevel);
			hashtable.Add("code", mCode);
			return hashtable;
		}
		
		/// <summary>
		/// This overload runs for folder arguments. It requires the base comparison to pass, then
		/// matches parent, type, name, access level, description and code.
		/// </summary>
		public bool Equals(SgFolderModel aModel)
		{
			if(!base.Equals(aModel))return false;
			if(this.mParentFolderID != aModel.ParentFolderID) return false;
			if(this.mType != aModel.Type) return false;
			if(this.mName != aModel.mName) return false;
			if(this.mAccessLevel != aModel.AccessLevel) return false;
			if(this.mDescription != aModel.Description) return false;
			if(this.mAccessLevel != aModel.AccessLevel) return false;
			if(!this.mCode.Equals(aModel.mCode)) return false;
			return true;
		}
		
		public override string DbTableName
		{
			get{return "folder";}
		}
		
		public int ParentFolderID
		{
			get{return mParentFolderID;}
			set{mParentFolderID = value;}
		}
		public SgFolderType Type
		{
			get{return mType;}
			set{mType = value;}
		}

		public string Code
		{
			get{return mCode;}
			set{mCode = value;}
		}
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement anElement = base.Serialize(aNode);
			anElement.SetAttribute("parentFolderID", mParentFolderID.ToString());
			anElement.SetAttribute("type", mType.ToString());
			anElement.SetAttribute("accessLevel", mAccessLevel.ToString());
			// The code is written as it is, so it must have been set; the ID constructor starts it
			// as an empty string.
			anElement.SetAttribute("code", mCode);
			return anElement;
		}

		public override string XmlElementName
		{
			get{return "Folder";}
		}
		
		#region ISgAccessible Members
		public SgAccessLevel AccessLevel 
		{
			get{return mAccessLevel;}
			set{mAccessLevel = value;}
		}

		/// <summary>
		/// Puts a label line in front of the base tooltip text.
		/// </summary>
		public override string GetToolTip()
		{
			return "Folder\n" + base.GetToolTip();
		}


		#endregion
	}
}
