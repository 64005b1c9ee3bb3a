/*
 * Relation model linking a cube ID to a metadata ID. Both are stored as id_cube and id_meta in XML
 * attributes, in database columns and in the attribute table.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Summary description for SgRelationModel.
	/// </summary>
	public class SgRelationModel : SgModel
	{
		#region Attributes
		protected int	mIdCube;
		protected int	mIdMetadate;
		#endregion

		#region Constructors
		public SgRelationModel(int aID) : base(aID)
		{
			// Both IDs start at 0 until they are assigned through IdCube and IdMetadate.
			mIdCube = 0;
			mIdMetadate = 0;
		}
		public SgRelationModel(XmlElement aElement, SgXmlInstantiator aInstantiator) : base(aElement, aInstantiator)
		{
			// Both attributes must be present and numeric; otherwise int.Parse throws
			// FormatException.
			mIdCube = int.Parse(aElement.GetAttribute("id_cube"));
			mIdMetadate = int.Parse(aElement.GetAttribute("id_meta"));
		}

		public SgRelationModel(DataRow aRow) : base(aRow)
		{
			mIdCube = (int)aRow["id_cube"];
			mIdMetadate = (int)aRow["id_meta"];
		}
		#endregion

		#region Inherited Properties
		public override Hashtable GetAttributes()
		{
			Hashtable vAttributes = base.GetAttributes();
			// Values go into the table as strings, while the DataRow constructor reads the same
			// columns as int.
			vAttributes.Add("id_cube", mIdCube.ToString());
			vAttributes.Add("id_meta", mIdMetadate.ToString());	

			return vAttributes;
		}
		#endregion

		#region Specific Properties
		/// <summary>
		/// Overloads Equals rather than overriding it, so it runs only when the argument is
		/// statically an SgRelationModel. It first applies the base object comparison and then
		/// requires both IDs to match.
		/// </summary>
		public bool Equals(SgRelationModel aModel)
		{
			if (!base.Equals((object)aModel)) return false;
			if (mIdCube != aModel.mIdCube) return false;
			if (mIdMetadate != aModel.mIdMetadate) return false; 
			return true;
		}

		public override string DbTableName
		{
			get
			{
				return "relation";
			}
		}
		public int IdCube
		{
			get { return mIdCube; }
			set { mIdCube = value; }
		}

		public int IdMetadate
		{
			get { return mIdMetadate; }
			set { mIdMetadate = value; }
		}
		#endregion

		#region IDxXmlSerializable Members
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement vElement = base.Serialize(aNode); 
			vElement.SetAttribute("id_cube", mIdCube.ToString());
			vElement.SetAttribute("id_meta", mIdMetadate.ToString());
			return vElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "Relation";
			}
		}
		#endregion

		public override string GetToolTip()
		{
			return base.GetToolTip();
		}
	}
}
