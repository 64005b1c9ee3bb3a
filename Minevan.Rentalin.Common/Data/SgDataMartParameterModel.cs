/*
 * Holds one named parameter of a datamart, made up of the owning datamart's ID, a name and a
 * value. It maps this data to a datamartparameter row and to a DataMartParameter XML element.
 */
using System.Data;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	//
	// Clase que almacena un parámetro de un datamart
	//
	public class SgDataMartParameterModel : SgModel
	{
		protected int mDataMartID;
		protected string mValue;

		public SgDataMartParameterModel( int aID )
			: base( aID )
		{
		}

		/// <summary>
		/// The name read here overwrites whatever the base constructor stored in mName. A missing
		/// datamartID attribute makes int.Parse throw.
		/// </summary>
		public SgDataMartParameterModel( XmlElement aElement, SgXmlInstantiator aInstantiator ) : base( aElement, aInstantiator )
		{
			mDataMartID = int.Parse( aElement.GetAttribute( "datamartID" ) );
			mName = aElement.GetAttribute( "name" );
			mValue = aElement.GetAttribute( "value" );
		}

		/// <summary>
		/// The columns must hold an int and strings, because a DBNull value makes these casts
		/// throw.
		/// </summary>
		public SgDataMartParameterModel( DataRow aRow ) : base( aRow )
		{
			mDataMartID = ( int )aRow[ "datamartID" ];
			mName = ( string )aRow[ "name" ];
			mValue = ( string )aRow[ "value" ];
		}

		/// <summary>
		/// Only the owner ID and the value are added here; the name is not added by this override.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();

			lAttributes.Add( "datamartID", mDataMartID );
			lAttributes.Add( "value", mValue );

			return lAttributes;
		}

		public override string DbTableName
		{
			get
			{
				return "datamartparameter";
			}
		}

		public int DataMartID
		{
			get
			{
				return mDataMartID;
			}
			set
			{
				mDataMartID = value;
			}
		}

		public string Value
		{
			get
			{
				return mValue;
			}
			set
			{
				mValue = value;
			}
		}

		/// <summary>
		/// Writes the same attribute names that the XML constructor reads back.
		/// </summary>
		public override XmlElement Serialize( XmlNode aNode )
		{
			XmlElement lElement = base.Serialize( aNode );

			lElement.SetAttribute( "datamartID", mDataMartID.ToString() );
			lElement.SetAttribute( "value", mValue );

			return lElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "DataMartParameter";
			}
		}
	}
}
