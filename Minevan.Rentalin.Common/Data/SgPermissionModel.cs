/*
 * Permission model that adds the ID of its user role permission group to the base model. It reads
 * and writes that ID as the userrolepermissiongroupid attribute or column, and orders permissions
 * by their display text.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Summary description for SgPermissionModel.
	/// </summary>
	public class SgPermissionModel : SgModel, IComparable
	{
		#region Attributes
		protected int		mUserRolePermissionGroupId;
		#endregion

		#region Constructors
		public SgPermissionModel(int aID) : base(aID)
		{
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgPermissionModel(XmlElement aElement) : this(aElement, null)
		{
		}

		public SgPermissionModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			// int.Parse throws FormatException when the attribute is missing, because it then
			// reads as an empty string.
			mUserRolePermissionGroupId = int.Parse(aElement.GetAttribute("userrolepermissiongroupid"));
		}

		public SgPermissionModel(DataRow aRow) : base(aRow)
		{
			// The column must hold a boxed Int32; DBNull or another numeric type throws
			// InvalidCastException.
			mUserRolePermissionGroupId = (int)aRow["userrolepermissiongroupid"];
		}
		#endregion

		#region Properties
		public override Hashtable GetAttributes()
		{
			Hashtable vAttributes = base.GetAttributes();
			vAttributes.Add("userrolepermissiongroupid",mUserRolePermissionGroupId);
			return vAttributes;
		}
		
		public override string DbTableName
		{
			get
			{
				return "permission";
			}
		}

		public int 	 UserRolePermissionGroupId
		{
			get { return mUserRolePermissionGroupId; }
			set { mUserRolePermissionGroupId = value; }
		}

		#endregion


		#region Members
		
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement vElement = base.Serialize(aNode); 
			vElement.SetAttribute("userrolepermissiongroupid", mUserRolePermissionGroupId.ToString());
			return vElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "Permission";
			}
		}
 

		#endregion

		#region IComparable Members

		/// <summary>
		/// Display text joins the name and description with " - ", for example "Edit - Change
		/// reports".
		/// </summary>
		public override string ToString()
		{
			return this.Name + " - " + base.Description;
			
		}

		/// <summary>
		/// Compares the ToString texts, so "Edit - x" sorts before "View - a". obj must be an
		/// SgPermissionModel, or the cast throws InvalidCastException.
		/// </summary>
		public int CompareTo(object obj)
		{
			SgPermissionModel vModel = (SgPermissionModel)obj;
			return this.ToString().CompareTo(vModel.ToString());
		}

		#endregion
	}
}
