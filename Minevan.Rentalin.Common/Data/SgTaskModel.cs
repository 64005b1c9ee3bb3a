/*
 * Holds a data warehouse task: its job, type, execution order and state, a table of named
 * parameters, and a set of IDs of tasks it depends on. The task can be read from an XML element or
 * a database row and written back through Serialize or GetAttributes, with the parameters and
 * dependencies nested as Parameters and DependsOn XML. LoadParameters and LoadDependsOn are
 * virtual and are called from the constructors, so a subclass override such as the cube task's
 * runs before that subclass's own constructor body. Clone copies field by field, and Equals
 * compares directly and again through GetAttributes while ignoring the last-change stamps.
 */
using System;
using System.Data;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	//
	// Clase que sirve para almacenar los datos correspondientes a una
	// tarea dentro del data warehouse.
	//
	// La Tarea es una unidad mínima de ejecución y su función es realizar una actualización
	// de información dentro del data warehouse. Por ejemplo: Descarga de archivos, creación
	// de estructuras de base de datos, carga de información a tablas, donwload de cubos y
	// carga de información a cubos.
	//

	public class SgTaskModel : SgModel
	{
		protected int mJobID;
		protected SgTaskType mType;
		protected int mExecutionOrder;
		protected Hashtable mParameters;
		protected SgTaskState mState;
		/// <summary>
		/// IDs of the tasks this one depends on, each stored as both key and value.
		/// </summary>
		protected Hashtable mDependsOn;

		/// <summary>
		/// Starts with empty tables so a new task serializes with empty Parameters and DependsOn
		/// elements.
		/// </summary>
		public SgTaskModel( int aID ) : base( aID )
		{
			mParameters = new Hashtable();
			mDependsOn  = new Hashtable();
		}

		/// <summary>
		/// Reads the model back from the XML its Serialize writes.
		/// </summary>
		public SgTaskModel(XmlElement aElement) : this(aElement, null)
		{
		}

		/// <summary>
		/// mDependsOn is created before the loop because LoadDependsOn adds to the existing table
		/// rather than replacing it. mParameters is not created here, so it stays null if there is
		/// no Parameters child. Enum attributes must match the enum names exactly, since the
		/// comparison is case-sensitive.
		/// </summary>
		public SgTaskModel( XmlElement aElement, SgXmlInstantiator aInstantiator ) : base( aElement, aInstantiator )
		{
			mJobID = int.Parse( aElement.GetAttribute( "jobID" ) );
			mType = ( SgTaskType )Enum.Parse( typeof( SgTaskType ), aElement.GetAttribute( "type" ), false );
			mExecutionOrder = int.Parse( aElement.GetAttribute( "executionOrder" ) );
			mState = ( SgTaskState )Enum.Parse( typeof( SgTaskState ), aElement.GetAttribute( "state" ), false );

			mDependsOn = new Hashtable();

			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( lNode.NodeType == XmlNodeType.Element ) {
					if ( lNode.Name == "Parameters" )	{
						LoadParameters( ( XmlElement )lNode );
					} else
						if ( lNode.Name == "DependsOn" ) {
						LoadDependsOn( ( XmlElement )lNode );
					}
				}
			}
		}

		/// <summary>
		/// Both XML columns must hold documents rooted at Parameters and DependsOn; anything else
		/// throws ArgumentException. A DBNull in any column fails the casts.
		/// </summary>
		public SgTaskModel( DataRow aRow ) : base( aRow )
		{
			mJobID = ( int )aRow[ "jobID" ];
			mType = ( SgTaskType )Enum.Parse( typeof( SgTaskType ), ( string )aRow[ "type" ], false );
			mExecutionOrder = ( int )aRow[ "executionOrder" ];
			mState = ( SgTaskState )Enum.Parse( typeof( SgTaskState ), ( string )aRow[ "state" ], false );

			mDependsOn = new Hashtable();

			LoadParameters( ( string )aRow[ "parameters" ] );
			LoadDependsOn( ( string )aRow[ "dependson" ] );
		}


		/// <summary>
		/// "type" and "state" are stored as enum values, and the two nested collections as XML
		/// text. One scratch document serves both because neither element is attached to it.
		/// </summary>
		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();

			lAttributes.Add( "jobID", mJobID );
			lAttributes.Add( "type", mType );
			lAttributes.Add( "executionOrder", mExecutionOrder );
			lAttributes.Add( "state", mState );
			XmlDocument lDocument = new XmlDocument();
			lAttributes.Add( "parameters", GetParameterXmlElement( lDocument ).OuterXml );
			lAttributes.Add( "dependsOn", GetDependsOnXmlElement( lDocument ).OuterXml );

			return lAttributes;
		}

		public override string DbTableName
		{
			get
			{
				return "task";
			}
		}

		public int JobID
		{
			get
			{
				return mJobID;
			}

			set
			{
				mJobID = value;
			}
		}

		public SgTaskType Type
		{
			get
			{
				return mType;
			}

			set
			{
				mType = value;
			}
		}

		public SgTaskState State
		{
			get
			{
				return mState;
			}

			set
			{
				mState = value;
			}
		}

		/// <summary>
		/// Read-only reference, but callers can still change the returned table in place.
		/// </summary>
		public Hashtable Parameters
		{
			get
			{
				return mParameters;
			}
		}

		public int ExecutionOrder
		{
			get
			{
				return mExecutionOrder;
			}

			set
			{
				mExecutionOrder = value;
			}
		}

		public Hashtable DependsOn
		{
			get
			{
				return mDependsOn;
			}

			set
			{
				mDependsOn = value;
			}
		}

		public bool HasDependency
		{
			get
			{
				return ( mDependsOn.Count != 0 );
			}
		}

		public int DependencyCount
		{
			get
			{
				return mDependsOn.Count;
			}
		}

		/// <summary>
		/// The order of the nested elements is Parameters and then DependsOn. Both are built from
		/// aNode's owning document (or from aNode itself if it is the document) so that AppendChild
		/// accepts them.
		/// </summary>
		public override XmlElement Serialize( XmlNode aNode )
		{
			XmlElement lElement = base.Serialize( aNode );

			lElement.SetAttribute( "jobID", mJobID.ToString() );
			lElement.SetAttribute( "type", mType.ToString() );
			lElement.SetAttribute( "executionOrder", mExecutionOrder.ToString() );
			lElement.SetAttribute( "state", mState.ToString() );

			XmlDocument lDocument = ( aNode.OwnerDocument == null ? ( XmlDocument )aNode : aNode.OwnerDocument );
			XmlElement lParameters = GetParameterXmlElement( lDocument );
			lElement.AppendChild( lParameters );

			XmlElement lDependsOn = GetDependsOnXmlElement( lDocument );
			lElement.AppendChild( lDependsOn );

			return lElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "Task";
			}
		}


		/// <summary>
		/// Parses a stored XML string and passes its root element to the element overload.
		/// </summary>
		protected virtual void LoadDependsOn( string aParameters )
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml( aParameters );

			LoadDependsOn( lDocument.DocumentElement );
		}

		/// <summary>
		/// Adds to the existing table instead of replacing it, so loading twice merges the two
		/// sets, and an ID already present makes Add throw ArgumentException. Only Task children
		/// count, and a non-integer id throws FormatException.
		/// </summary>
		protected virtual void LoadDependsOn( XmlElement aElement )
		{
			if ( aElement.Name != "DependsOn" )
				throw( new ArgumentException( "Invalid XML document element name", aElement.Name ) );

			// The early return only saves work, since the loop would add nothing when there are no
			// children.
			if ( aElement.ChildNodes.Count == 0 )
				return ;

			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( lNode.NodeType == XmlNodeType.Element ) {
					XmlElement lParameter = ( XmlElement )lNode;
					if ( lParameter.Name == "Task" ) {
						mDependsOn.Add( int.Parse( lParameter.GetAttribute( "id" ) ), int.Parse( lParameter.GetAttribute( "id" ) ) );
					}
				}
			}
		}

		/// <summary>
		/// Writes the stored value of each entry as the id; the loader stores the same number as
		/// key and value.
		/// </summary>
		protected XmlElement GetDependsOnXmlElement( XmlDocument aDocument )
		{
			XmlElement lElement = aDocument.CreateElement( "DependsOn" );

			if ( mDependsOn.Keys.Count == 0 )
				return lElement;

			foreach ( int lID in mDependsOn.Keys ) {
				XmlElement lChild = aDocument.CreateElement( "Task" );
				lChild.SetAttribute( "id", mDependsOn[ lID ].ToString() );
				lElement.AppendChild( lChild );
			}

			return lElement;
		}

		protected virtual void LoadParameters( string aParameters )
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml( aParameters );

			LoadParameters( lDocument.DocumentElement );
		}

		/// <summary>
		/// Unlike LoadDependsOn, this replaces the table on each call. A repeated parameter name
		/// makes Add throw ArgumentException.
		/// </summary>
		protected virtual void LoadParameters( XmlElement aElement )
		{
			if ( aElement.Name != "Parameters" )
				throw( new ArgumentException( "Invalid XML document element name", aElement.Name ) );

			mParameters = new Hashtable();

			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( lNode.NodeType == XmlNodeType.Element ) {
					XmlElement lParameter = ( XmlElement )lNode;
					if ( lParameter.Name == "Parameter" ) {
						mParameters.Add( lParameter.GetAttribute( "name" ), lParameter.GetAttribute( "value" ) );
					}
				}
			}
		}

		protected XmlElement GetParameterXmlElement( XmlDocument aDocument )
		{
			XmlElement lElement = aDocument.CreateElement( "Parameters" );

			foreach ( string lKey in mParameters.Keys ) {
				XmlElement lChild = aDocument.CreateElement( "Parameter" );
				lChild.SetAttribute( "name", lKey );
				lChild.SetAttribute( "value", mParameters[ lKey ].ToString() );
				lElement.AppendChild( lChild );
			}

			return lElement;
		}

		/// <summary>
		/// Builds the copy field by field into new tables, so changing the copy's collections does
		/// not affect this task. The result is always a plain SgTaskModel, whatever the runtime
		/// type of this instance.
		/// </summary>
		public override object Clone()
		{
			// The ID constructor supplies the empty tables that the copy loops below fill; ID 0 is
			// overwritten at once.
			SgTaskModel lModel = new SgTaskModel( 0 );

			lModel.ID = this.ID;
			lModel.Name = this.Name;
			lModel.Description = this.Description;
			lModel.CreationUserID = this.CreationUserID;
			lModel.CreationDate = this.CreationDate;
			lModel.CreationTime = this.CreationTime;
			lModel.LastChangeDate = this.LastChangeDate;
			lModel.LastChangeTime = this.LastChangeTime;
			lModel.JobID = this.JobID;
			lModel.Type = this.Type;
			lModel.State = this.State;
			lModel.ExecutionOrder = this.ExecutionOrder;

			lModel.mParameters = new Hashtable();
			foreach ( string lKey in this.Parameters.Keys ) {
				lModel.mParameters.Add( lKey, this.Parameters[ lKey ] );
			}

			if ( this.DependsOn.Keys.Count > 0 ) {
				foreach ( int lKey in this.DependsOn.Keys ) {
					lModel.mDependsOn.Add( lKey, this.DependsOn[ lKey ] );
				}
			}

			return lModel;
		}

		public override string GetToolTip()
		{
			return "Tarea\n" + base.GetToolTip();
		}

		//
		// Comparar si el modelo es el mismo. Lo más importante es que la base de datos y el XML
		// sean idénticos.
		//
		public bool Equals( SgTaskModel aModel )
		{
			// Compares base, name, description and the parameter tables first, then every
			// attribute that GetAttributes gives for this model.
			if ( !base.Equals( aModel ) )
				return false;

			if ( !mName.Equals( aModel.Name ) )
				return false;

			if ( !mDescription.Equals( aModel.Description ) )
				return false;

			if ( mParameters.Count != aModel.Parameters.Count )
				return false;

			foreach ( string lKey in mParameters.Keys ) {
				if ( !aModel.Parameters.ContainsKey( lKey ) )
					return false;

				if ( !( ( string )aModel.Parameters[ lKey ] ).Equals( mParameters[ lKey ] ) )
					return false;

			}

			// Only keys from this model are looked up in the other. For lastChangeDate and
			// lastChangeTime the key must exist but the value is not compared, so two tasks that
			// differ only in those stamps, say 1200 and 1315, are still equal. The other values,
			// including the nested XML strings, are compared with Equals.
			Hashtable lSource = GetAttributes();
			Hashtable lTarget = aModel.GetAttributes();
			foreach ( string lKey in lSource.Keys ) {
				if ( !lTarget.ContainsKey( lKey ) )
					return false;
				if ( !lKey.Equals( "lastChangeDate" ) && !lKey.Equals( "lastChangeTime" ) )
					if ( !lTarget[ lKey ].Equals( lSource[ lKey ] ) )
						return false;
			}

			return true;
		}
	}
}
