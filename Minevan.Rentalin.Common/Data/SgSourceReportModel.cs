/*
 * Describes where a report comes from through three strings (origin, institution and chart), held
 * alongside the name and description of the base model. It is built empty with ID 0 or from an XML
 * element, and Serialize writes it back under the same attribute names. Equals compares instances
 * by content.
 */
using System;
using System.Xml;

using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Common.Data
{
    public class SgSourceReportModel : SgModel
    {
        protected string mSourceOrigin;

        protected string mSourceInstitution;

        protected string mSourceChart;

        /// <summary>
        /// Starts with ID 0 and all three source strings empty.
        /// </summary>
        public SgSourceReportModel()
            : base( 0 )
        {
            mSourceOrigin = "";
            mSourceInstitution = "";
            mSourceChart = "";
        }

        public SgSourceReportModel( XmlElement aElement, SgXmlInstantiator aInstantiator )
            : base( aElement, aInstantiator )
        {
            // XmlElement.GetAttribute returns an empty string, not null, for a missing attribute.
            // The null check therefore never changes the result, and all three fields read as
            // empty when absent.
            mSourceOrigin = aElement.GetAttribute( "sourceOrigin" ) == null ? "" : aElement.GetAttribute( "sourceOrigin" );
            mSourceInstitution = aElement.GetAttribute( "sourceInstitution" );
            mSourceChart = aElement.GetAttribute( "sourceChart" );
        }

        #region Methods

        /// <summary>
        /// For another SgSourceReportModel, equality is by content only: Name, Description and the
        /// three source strings must match exactly and case-sensitively, and the base ID is not
        /// compared. Any other object falls through to the base Equals.
        /// </summary>
        public override bool Equals( object aObj )
        {
            if( !( aObj is SgSourceReportModel ) )
            {
                return base.Equals( aObj );
            }
            SgSourceReportModel sourceReportModel = ( SgSourceReportModel ) aObj;
            
            if( !this.Name.Equals( sourceReportModel.Name ) )
            {
                return false;
            }
            if( !this.Description.Equals( sourceReportModel.Description ) )
            {
                return false;
            }
            if( ! this.SourceInstitution.Equals( sourceReportModel.SourceInstitution ) )
            {
                return false;
            }
            if( !this.SourceChart.Equals( sourceReportModel.SourceChart ) )
            {
                return false;
            }
            if( ! this.SourceOrigin.Equals( sourceReportModel.SourceOrigin ) )
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Adds the three source attributes after the base attributes, using the names the XML
        /// constructor reads.
        /// </summary>
        public override XmlElement Serialize( XmlNode aNode )
        {
            XmlElement element = base.Serialize( aNode );
            element.SetAttribute( "sourceInstitution", mSourceInstitution );
            element.SetAttribute( "sourceChart", mSourceChart );
            element.SetAttribute( "sourceOrigin", mSourceOrigin );
            return element;
        }

		#endregion

        #region Properties

        public override string XmlElementName
        {
            get
            {
                return "SourceReport";
            }
        }

        public override string DbTableName
        {
            get
            {
                return "sourcereport";
            }
        }

        public string SourceInstitution
        {
            get
            {
                return mSourceInstitution;
            }
            set
            {
                mSourceInstitution = value;
            }
        }

        public string SourceChart
        {
            get
            {
                return mSourceChart;
            }
            set
            {
                mSourceChart = value;
            }
        }

        public string SourceOrigin
        {
            get
            {
                return mSourceOrigin;
            }
            set
            {
                mSourceOrigin = value;
            }
        }
        #endregion
    }
}
