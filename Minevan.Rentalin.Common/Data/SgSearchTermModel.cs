/*
 * Represents a stored search term: a model carrying one string, built empty from an ID, from the
 * "term" attribute of an XML element, or from the "term" column of a data row. GetAttributes and
 * Serialize each add that same key to what the base class produces, and Clone copies by
 * round-tripping through XML.
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;


namespace Minevan.Rentalin.Common.Data
{
    public class SgSearchTermModel : SgModel
    {
        protected string mTerm;

        #region Constructors

        public SgSearchTermModel( int aID )
            : base( aID )
        {
            mTerm = "";
        }

        public SgSearchTermModel( XmlElement aElement, SgXmlInstantiator aInstantiator )
            : base( aElement, aInstantiator )
        {
            mTerm = aElement.GetAttribute( "term" );
        }

        public SgSearchTermModel( DataRow aRow )
            : base( aRow )
        {
            // The cast throws InvalidCastException when the column holds DBNull, so a null term
            // cannot be loaded through this constructor.
            mTerm = ( string )aRow[ "term" ];
        }

        #endregion

        #region Methods

        public override Hashtable GetAttributes()
        {
            Hashtable arr = base.GetAttributes();
            arr.Add( "term", mTerm );
            return arr;
        }

        /// <summary>
        /// This overloads Equals rather than overriding it, so it is chosen only when the argument
        /// is statically typed as SgSearchTermModel. The term comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public bool Equals( SgSearchTermModel aModel )
        {
            if( !base.Equals( aModel ) )
			{
				return false;
			}
			if( !mTerm.Equals( aModel.mTerm ) )
			{
                return false;
            }

			return true;
        }

        /// <summary>
        /// Builds the copy by parsing the XmlDocument from the base Serialize() through the XML
        /// constructor with no instantiator, so the copy holds whatever that document carries.
        /// </summary>
        public override object Clone()
        {
            XmlDocument doc = base.Serialize();
            SgSearchTermModel m = new SgSearchTermModel( doc.DocumentElement, null );
            return m;
        }

        #endregion

        #region Properties

        public override string DbTableName
        {
            get
            {
                return "searchterm";
            }
        }

        public string Term
        {
            get
            {
                return mTerm;
            }

            set
            {
                mTerm = value;
            }
        }

        public override XmlElement Serialize( XmlNode aNode )
        {
            XmlElement element = base.Serialize( aNode );
            element.SetAttribute( "term", mTerm );
            return element;
        }


        public override string XmlElementName
        {
            get
            {
                return "SearchTerm";
            }
        }

        public override string GetToolTip()
        {
            return "";
        }
        #endregion
    }
}
