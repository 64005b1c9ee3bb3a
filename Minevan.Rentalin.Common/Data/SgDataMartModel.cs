/*
 * Holds the data of one datamart and moves it between three forms: in-memory fields exposed as
 * properties, an XML element (Serialize and the XmlElement constructors), and a database row (the
 * DataRow constructor and GetAttributes, whose keys here are the same names the DataRow
 * constructor reads). Scalar values travel as attributes or columns. The source repository IDs and
 * the parameters are nested XML (SourceRepositoryIDs/SourceRepository and Parameters/Parameter),
 * stored as child elements in the element form and as XML strings in the row form. Both paths
 * share the Load and Get*XmlElement pairs, and each Load call replaces its table. Clone copies by
 * writing XML through the base class and reading it back.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	//
	// Clase que almacena todos los datos de un datamart
	//
	public class SgDataMartModel : SgModel
	{
		protected int mFolderID;
		protected int mTargetRepositoryID;
		/// <summary>
		/// Set of source repository IDs, each stored as both key and value; only the keys are
		/// written out and compared.
		/// </summary>
		protected Hashtable mSourceRepositoryIDs;
		protected SgDataMartType mType;
		protected bool mCanBeModified;
		/// <summary>
		/// Last update date and time are kept as plain ints and written and read back as decimal
		/// strings, with no date parsing.
		/// </summary>
		protected int mLastDataMartUpdateDate;
		protected int mLastDataMartUpdateTime;
		/// <summary>
		/// Parameter names mapped to values; values read from XML are strings, and Equals compares
		/// them as strings.
		/// </summary>
		protected Hashtable mParameters;
		protected string mCode;

		/// <summary>
		/// Starts with empty tables and an empty code so that Serialize, GetAttributes, Equals and
		/// GetToolTip can run on a new model without first loading anything; the other fields keep
		/// their default values.
		/// </summary>
		public SgDataMartModel( int aID )
			: base( aID )
		{
			this.mSourceRepositoryIDs = new Hashtable();
			this.mParameters = new Hashtable();
			this.mCode = "";
		}

		/// <summary>
		/// A new model with ID 0.
		/// </summary>
		public SgDataMartModel() : this(0)
		{
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgDataMartModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// GetAttribute yields an empty string for a missing attribute, so int.Parse throws if any
		/// numeric attribute is absent. Enum.Parse is case-sensitive here, so "type" must match the
		/// name that Serialize writes with ToString. For canBeModified only "1" gives true; "0" or
		/// any other integer gives false.
		/// </summary>
		public SgDataMartModel( XmlElement aElement, SgXmlInstantiator aInstantiator ) : base( aElement, aInstantiator )
		{
			this.mFolderID = int.Parse( aElement.GetAttribute( "folderID" ) );
			this.mTargetRepositoryID = int.Parse( aElement.GetAttribute( "targetRepositoryID" ) );
			this.mType = ( SgDataMartType )Enum.Parse( typeof( SgDataMartType ), aElement.GetAttribute( "type" ), false );
			this.mCanBeModified = ( ( int.Parse( aElement.GetAttribute( "canBeModified" ) ) == 1 ) ? true : false );
			this.mLastDataMartUpdateDate = int.Parse( aElement.GetAttribute( "lastDataMartUpdateDate" ) );
			this.mLastDataMartUpdateTime = int.Parse( aElement.GetAttribute( "lastDataMartUpdateTime" ) );
			this.mCode = aElement.GetAttribute( "code" );

			// This constructor does not run the ID constructor, so if no SourceRepositoryIDs child
			// is present the field stays null. If the child appears more than once, the last one
			// wins because each load replaces the table.
			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( lNode.NodeType == XmlNodeType.Element ) {
					if ( lNode.Name == "SourceRepositoryIDs" ) {
						LoadSourceRepositoryIDs( ( XmlElement )lNode );
					}
				}
			}

			// Same rule for Parameters: with no such child the table stays null, and with several
			// children the last one wins.
			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( lNode.NodeType == XmlNodeType.Element ) {
					if ( lNode.Name == "Parameters" ) {
						LoadParameters( ( XmlElement )lNode );
					}
				}
			}
		}

		/// <summary>
		/// Direct casts need the columns to hold int and string values; a DBNull in any of these
		/// columns makes the cast throw InvalidCastException.
		/// </summary>
		public SgDataMartModel( DataRow aRow ) : base( aRow )
		{
			this.mFolderID = ( int )aRow[ "folderID" ];
			this.mTargetRepositoryID = ( int )aRow[ "targetRepositoryID" ];
			this.mType = ( SgDataMartType )Enum.Parse( typeof( SgDataMartType ), ( string )aRow[ "type" ], false );
			this.mCanBeModified = ( ( int )aRow[ "canBeModified" ] == 1 ) ? true : false;
			this.mLastDataMartUpdateDate = ( int )aRow[ "lastDataMartUpdateDate" ];
			this.mLastDataMartUpdateTime = ( int )aRow[ "lastDataMartUpdateTime" ];
			this.mCode = ( string )aRow[ "code" ];

			// These columns must hold whole XML documents rooted at SourceRepositoryIDs and
			// Parameters; any other root element throws ArgumentException.
			LoadSourceRepositoryIDs( ( string )aRow[ "sourceRepositoryIDs" ] );
			LoadParameters( ( string )aRow[ "parameters" ] );
		}

		/// <summary>
		/// Adds the datamart columns to the base set. "type" goes in as the enum value itself,
		/// canBeModified as 1 or 0, and the two nested collections as XML text.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();

			lAttributes.Add( "folderID", mFolderID );
			lAttributes.Add( "targetRepositoryID", mTargetRepositoryID );
			lAttributes.Add( "type", mType );
			lAttributes.Add( "canBeModified", ( mCanBeModified ? 1 : 0 ) );
			lAttributes.Add( "lastDataMartUpdateDate", mLastDataMartUpdateDate );
			lAttributes.Add( "lastDataMartUpdateTime", mLastDataMartUpdateTime );
			lAttributes.Add( "code", mCode );
			// The nested element is created only to read its OuterXml and is never attached. For
			// example, IDs 3 and 7 give <SourceRepositoryIDs><SourceRepository id="3"
			// /><SourceRepository id="7" /></SourceRepositoryIDs>, in the order the Hashtable
			// enumerates.
			XmlDocument lDocument = new XmlDocument();
			lAttributes.Add( "sourceRepositoryIDs", GetSourceRepositoryIDsXmlElement( lDocument ).OuterXml );
			lDocument = new XmlDocument();
			lAttributes.Add( "parameters", GetParameterXmlElement( lDocument ).OuterXml );
			return lAttributes;
		}

		public override string DbTableName
		{
			get
			{
				return "datamart";
			}
		}

		/// <summary>
		/// Compares the base model, name, description, every scalar field (last update date and
		/// time included), the ID sets without regard to order, and then the parameters by count
		/// and by each key's string value. The first difference returns false.
		/// </summary>
		public bool Equals( SgDataMartModel aModel )
		{
			if ( !base.Equals( aModel ) ) {
				return false;
			}
			if ( !this.mName.Equals( aModel.Name ) ) {
				return false;
			}
			if ( !this.mDescription.Equals( aModel.Description ) ) {
				return false;
			}
			if ( ( this.mFolderID != aModel.mFolderID ) ) {
				return false;
			}
			if ( ( this.mTargetRepositoryID != aModel.mTargetRepositoryID ) ) {
				return false;
			}
			if ( ( this.mType != aModel.mType ) ) {
				return false;
			}
			if ( ( this.mCanBeModified != aModel.mCanBeModified ) ) {
				return false;
			}
			if ( ( this.mLastDataMartUpdateDate != aModel.mLastDataMartUpdateDate ) ) {
				return false;
			}
			if ( ( this.mLastDataMartUpdateTime != aModel.mLastDataMartUpdateTime ) ) {
				return false;
			}
			if ( !this.mCode.Equals( aModel.mCode ) ) {
				return false;
			}
			if ( !CompareSourceRepositoryIDs( this.mSourceRepositoryIDs, aModel.mSourceRepositoryIDs ) ) {
				return false;
			}
			// The equal counts together with every key of this model being found in the other mean
			// that both tables have the same key set.
			if ( this.mParameters.Count != aModel.mParameters.Count ) {
				return false;
			}
			foreach ( string lKey in this.mParameters.Keys ) {
				if ( !aModel.Parameters.ContainsKey( lKey ) ) {
					return false;
				}
				if ( !( ( ( string )( aModel.Parameters[ lKey ] ) ).Equals( this.mParameters[ lKey ] ) ) ) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sorts both key lists so that enumeration order does not matter. For example, {7,3}
		/// against {3,7} gives [3,7] on both sides and is equal, while {3,7} against {3,8} fails at
		/// position 1. The keys must be ints or the cast throws.
		/// </summary>
		private bool CompareSourceRepositoryIDs( Hashtable aSource1, Hashtable aSource2 )
		{
			if ( ( aSource1.Count != aSource2.Count ) ) {
				return false;
			}
			ArrayList lSource1Ids = new ArrayList( aSource1.Keys );
			ArrayList lSource2Ids = new ArrayList( aSource2.Keys );
			lSource1Ids.Sort();
			lSource2Ids.Sort();
			for ( int lPos = 0; ( lPos < lSource1Ids.Count ); lPos = ( lPos + 1 ) ) {
				if ( ( ( int )( lSource1Ids[ lPos ] ) != ( int )( lSource2Ids[ lPos ] ) ) ) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Parses a stored XML string and passes its root element to the element overload.
		/// </summary>
		protected void LoadParameters( string aParameters )
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml( aParameters );
			LoadParameters( lDocument.DocumentElement );
		}

		/// <summary>
		/// Replaces the whole table on each call. Non-element nodes and elements not named
		/// Parameter are skipped. A repeated name makes Hashtable.Add throw ArgumentException.
		/// </summary>
		protected void LoadParameters( XmlElement aElement )
		{
			if ( ( aElement.Name != "Parameters" ) ) {
				throw new ArgumentException( "Invalid XML document element name", aElement.Name );
			}
			this.mParameters = new Hashtable();
			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( ( lNode.NodeType == XmlNodeType.Element ) ) {
					XmlElement lParameter = ( ( XmlElement )( lNode ) );
					if ( ( lParameter.Name == "Parameter" ) ) {
						this.mParameters.Add( lParameter.GetAttribute( "name" ), lParameter.GetAttribute( "value" ) );
					}
				}
			}
		}

		/// <summary>
		/// Writes one Parameter element per entry, calling ToString on the value so non-string
		/// values put in through the Parameters property still become text. The result is created
		/// in aDocument but left for the caller to attach.
		/// </summary>
		protected XmlElement GetParameterXmlElement( XmlDocument aDocument )
		{
			XmlElement lElement = aDocument.CreateElement( "Parameters" );
			foreach ( string lKey in this.mParameters.Keys ) {
				XmlElement lChild = aDocument.CreateElement( "Parameter" );
				lChild.SetAttribute( "name", lKey );
				lChild.SetAttribute( "value", this.mParameters[ lKey ].ToString() );
				lElement.AppendChild( lChild );
			}
			return lElement;
		}

		protected void LoadSourceRepositoryIDs( string aSourceRepositoryIDs )
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml( aSourceRepositoryIDs );
			LoadSourceRepositoryIDs( lDocument.DocumentElement );
		}

		/// <summary>
		/// Replaces the table. A non-integer id throws FormatException, and a repeated id makes Add
		/// throw ArgumentException.
		/// </summary>
		protected void LoadSourceRepositoryIDs( XmlElement aElement )
		{
			if ( ( aElement.Name != "SourceRepositoryIDs" ) ) {
				throw new ArgumentException( "Invalid XML document element name", aElement.Name );
			}
			this.mSourceRepositoryIDs = new Hashtable();
			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( ( lNode.NodeType == XmlNodeType.Element ) ) {
					XmlElement lSourceElement = ( ( XmlElement )( lNode ) );
					if ( ( lSourceElement.Name == "SourceRepository" ) ) {
						int lSourceRepositoryId = int.Parse( lSourceElement.GetAttribute( "id" ) );
						this.mSourceRepositoryIDs.Add( lSourceRepositoryId, lSourceRepositoryId );
					}
				}
			}
		}

		/// <summary>
		/// Writes only the keys, which the loader also stores as values, so a round trip gives back
		/// the same set.
		/// </summary>
		protected XmlElement GetSourceRepositoryIDsXmlElement( XmlDocument aDocument )
		{
			XmlElement lElement = aDocument.CreateElement( "SourceRepositoryIDs" );
			foreach ( int lId in this.mSourceRepositoryIDs.Keys ) {
				XmlElement lChild = aDocument.CreateElement( "SourceRepository" );
				lChild.SetAttribute( "id", lId.ToString() );
				lElement.AppendChild( lChild );
			}
			return lElement;
		}

		/// <summary>
		/// The copy gets new tables rebuilt from XML, so changing its collections leaves this model
		/// untouched. Any field added here has to be both written by Serialize and read by the XML
		/// constructor, or Clone will not carry it.
		/// </summary>
		public override object Clone()
		{
			XmlDocument lDocument = base.Serialize();
			SgDataMartModel lModel = new SgDataMartModel( lDocument.DocumentElement, null );
			return lModel;
		}

		public int FolderID
		{
			get
			{
				return this.mFolderID;
			}
			set
			{
				this.mFolderID = value;
			}
		}

		public int TargetRepositoryID
		{
			get
			{
				return this.mTargetRepositoryID;
			}
			set
			{
				this.mTargetRepositoryID = value;
			}
		}

		/// <summary>
		/// The getter returns the live table, so changes a caller makes to it change the model
		/// directly; the setter swaps the reference without copying.
		/// </summary>
		public Hashtable Parameters
		{
			get
			{
				return this.mParameters;
			}
			set
			{
				this.mParameters = value;
			}
		}

		/// <summary>
		/// Same as Parameters: the live table is returned and the setter keeps the reference it is
		/// given.
		/// </summary>
		public Hashtable SourceRepositoryIDs
		{
			get
			{
				return this.mSourceRepositoryIDs;
			}
			set
			{
				this.mSourceRepositoryIDs = value;
			}
		}

		public SgDataMartType Type
		{
			get
			{
				return this.mType;
			}
			set
			{
				this.mType = value;
			}
		}

		public bool CanBeModified
		{
			get
			{
				return this.mCanBeModified;
			}
			set
			{
				this.mCanBeModified = value;
			}
		}

		public int LastDataMartUpdateDate
		{
			get
			{
				return mLastDataMartUpdateDate;
			}
			set
			{
				mLastDataMartUpdateDate = value;
			}
		}

		public int LastDataMartUpdateTime
		{
			get
			{
				return mLastDataMartUpdateTime;
			}
			set
			{
				mLastDataMartUpdateTime = value;
			}
		}

		public string Code
		{
			get
			{
				return mCode;
			}
			set
			{
				mCode = value;
			}
		}

		#region ISgXmlSerializable Members

		/// <summary>
		/// Adds the datamart attributes and then appends the two nested elements in the order
		/// SourceRepositoryIDs, Parameters.
		/// </summary>
		public override XmlElement Serialize( XmlNode aNode )
		{
			XmlElement lElement = base.Serialize( aNode );

			lElement.SetAttribute( "folderID", mFolderID.ToString() );
			lElement.SetAttribute( "targetRepositoryID", mTargetRepositoryID.ToString() );
			lElement.SetAttribute( "type", mType.ToString() );
			lElement.SetAttribute( "canBeModified", ( mCanBeModified ? "1" : "0" ) );
			lElement.SetAttribute( "lastDataMartUpdateDate", mLastDataMartUpdateDate.ToString() );
			lElement.SetAttribute( "lastDataMartUpdateTime", mLastDataMartUpdateTime.ToString() );
			lElement.SetAttribute( "code", mCode );

			// OwnerDocument is null only when aNode is itself an XmlDocument. The children must be
			// created by the document that owns lElement, because AppendChild rejects nodes from
			// another document.
			XmlDocument lDocument = ( aNode.OwnerDocument == null ? ( XmlDocument )aNode : aNode.OwnerDocument );
			XmlElement lSourceRepositoryIDs = GetSourceRepositoryIDsXmlElement( lDocument );
			lElement.AppendChild( lSourceRepositoryIDs );

			lDocument = ( aNode.OwnerDocument == null ? ( XmlDocument )aNode : aNode.OwnerDocument );
			XmlElement lParameters = GetParameterXmlElement( lDocument );
			lElement.AppendChild( lParameters );

			return lElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "DataMart";
			}
		}

		#endregion

		#region ISgToolTip Members

		/// <summary>
		/// Puts a label line before the base tooltip and then adds one "name: value" line per
		/// parameter; for example, a parameter Region with value North adds "\nRegion: North".
		/// </summary>
		public override string GetToolTip()
		{
			string lToolTip = "Módulo de Información\n" + base.GetToolTip();

			if ( mParameters.Count > 0 ) {
				foreach ( object lKey in this.Parameters.Keys ) {
					lToolTip += "\n" + lKey + ": " + mParameters[ lKey ];
				}
			}

			return lToolTip;
		}

		#endregion
	}
}
