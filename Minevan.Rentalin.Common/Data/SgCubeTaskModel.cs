using System;
using System.Data;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	//
	// Clase que sirve para almacenar los datos correspondientes a una tarea
	// dentro del data warehouse.
	//
	// La Tarea es una unidad mínima de ejecución y su función es realizar una actualización
	// de información dentro del data warehouse. Por ejemplo: Descarga de archivos, creación
	// de estructuras de base de datos, carga de información a tablas, donwload de cubos y
	// carga de información a cubos.
	//
	public class SgCubeTaskModel : SgTaskModel
	{
		protected int mCubeID;

		/// <summary>
		/// CubeID stays 0 until it is set, and nothing is added to the parameters until then.
		/// </summary>
		public SgCubeTaskModel( int aID ) : base( aID )
		{
		}

		public SgCubeTaskModel( XmlElement aElement, SgXmlInstantiator aInstantiator ) : base( aElement, aInstantiator )
		{
			XmlNode lParameters  = null;
			// If several Parameters children exist, the last one is loaded.
			foreach ( XmlNode lNode in aElement ) {
				if ( lNode.Name == "Parameters" ){
					lParameters = lNode;
				}
			}
			LoadParameters( ( XmlElement )lParameters );
		}

		/// <summary>
		/// The parameters column must hold an XML string whose root element is Parameters.
		/// </summary>
		public SgCubeTaskModel( DataRow aRow ) : base( aRow )
		{
			LoadParameters( ( string )aRow[ "parameters" ] );
		}

		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();
			return lAttributes;
		}

		public int CubeID
		{
			get
			{
				return mCubeID;
			}
			set
			{
				mCubeID = value;

				// Mirrors the value into the parameter table, so a later load of those parameters
				// gives back the same CubeID.
				if ( !mParameters.ContainsKey( "CubeID" ) ) {
					mParameters.Add( "CubeID", mCubeID.ToString() );
				} else {
					mParameters[ "CubeID" ] = mCubeID.ToString();
				}
			}
		}

		public override XmlElement Serialize( XmlNode aNode )
		{
			XmlElement lElement = base.Serialize( aNode );
			return lElement;
		}


		public override string XmlElementName
		{
			get
			{
				return "CubeTask";
			}
		}

		protected override void LoadParameters( XmlElement aElement )
		{
			// The base loads mParameters first, so CubeID can only be read after this call.
			base.LoadParameters( aElement );
			if ( aElement.Name != "Parameters" )
				throw( new ArgumentException( "Invalid XML document element name, Incorrect name is: " + aElement.Name + "\n" + aElement.OuterXml, aElement.Name ) );
			// A cube task without CubeID cannot load; a non-integer value fails in int.Parse.
			if ( mParameters.ContainsKey( "CubeID" ) ) {
				mCubeID = int.Parse( ( string ) mParameters[ "CubeID" ] );
			} else {
				throw( new Exception( "Not defined a cube for this cube creattion task" ) );
			}
		}

		protected override void LoadParameters( string aParameters )
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml( aParameters );

			LoadParameters( lDocument.DocumentElement );
		}
	}
}
