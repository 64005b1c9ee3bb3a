using System;
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	//
	// Clase para almacenar un area de memoria, esto con el fin de almacenar los
	// archivos de repositorio y que no se almacenen únicamente en el sistema del
	// archivo del DataWarehouse
	//
	public class SgDataBufferModel : SgModel
	{
		private char[ ] mData;

		public SgDataBufferModel( int aID ) : base( aID )
		{
			mData = null;
		}

		public SgDataBufferModel( XmlElement aElement, SgXmlInstantiator aInstantiator ) : base( aElement, aInstantiator )
		{
			// Only the last DataBuffer child is kept, and its first child must be a text node.
			// With no DataBuffer child, mData stays null.
			foreach ( XmlNode lNode in aElement.ChildNodes ) {
				if ( lNode.NodeType == XmlNodeType.Element ) {
					XmlElement lDataElement = ( XmlElement )lNode;
					if ( lDataElement.Name == "DataBuffer" ) {
						XmlText lText = ( XmlText )lDataElement.FirstChild;
						mData = lText.Value.ToCharArray();
					}
				}
			}
		}

		public override Hashtable GetAttributes()
		{
			Hashtable lAttributes = base.GetAttributes();
			// The value is the base 64 character array, not the decoded bytes.
			lAttributes.Add( "data", mData );
			return lAttributes;
		}

		public override string DbTableName
		{
			get
			{
				return "DataBuffer";
			}
		}

		public override XmlElement Serialize( XmlNode aNode )
		{
			XmlElement lElement = base.Serialize( aNode );
			// aNode may be the XmlDocument itself, whose OwnerDocument is null.
			XmlDocument lDocument = ( aNode.OwnerDocument == null ? ( XmlDocument )aNode : aNode.OwnerDocument );
			XmlElement lTextElement = lDocument.CreateElement( "DataBuffer" );

			XmlText lText = lDocument.CreateTextNode( new string( mData ) );
			lTextElement.AppendChild( lText );
			lElement.AppendChild( lTextElement );
			return lElement;
		}

		public override string XmlElementName
		{
			get
			{
				return "DataBuffer";
			}
		}

		public void SetData( byte[ ] aData )
		{
			// Base 64 needs whole groups of 4 characters: 10 bytes give 13, rounded up to 16.
			long lComputedLength = ( long )( aData.Length * 4.0 / 3.0 ); // Al ser base 64 encoding (convertir de 8 bits en 6 bits) entonces se incrementa el tamaño en 1/3.
			if ( lComputedLength % 4 != 0 ) {
				lComputedLength += 4 - ( lComputedLength % 4 ); // La longitud debe ser multiplo de 4
			}

			mData = new char[ lComputedLength ];
			Convert.ToBase64CharArray( aData, 0, aData.Length, mData, 0 );		// Convertir los datos en base 64 para almacenar como caracteres y no tener problemas de encodeo.
		}

		public void SetData( char[ ] aBase64Data )
		{
			// Stores the caller's array as is; it must be valid base 64 for GetBytes to work.
			mData = aBase64Data;
		}

		public char[] GetData() {
			return mData;
		}

		//
		// Convertir los datos de un formato base 64 de regreso a un arreglo de bytes.
		//
		public byte[ ] GetBytes()
		{
			// Requires data set by SetData or loaded from XML.
			return Convert.FromBase64CharArray( mData, 0, mData.Length );
		}
	}
}
