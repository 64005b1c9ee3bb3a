using System;
using System.IO;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data {
	/// <summary>
	/// Binary content of a tool file, serializable to XML.
	/// </summary>
	public class SgToolFileContent: IDxXmlSerializable {

		#region Private data

		/// <summary>
		/// The model's binary content.
		/// </summary>
		private Byte[] fileContent;
		/// <summary>
		/// Path of the file.
		/// </summary>
		private string filePath;
		/// <summary>
		/// Model's ID.
		/// </summary>
		private Int32 id;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aFilePath">Reads the file contents from this file.</param>
		public SgToolFileContent(string aFilePath) {
			DxApplication.Application.Log.Write(this,"SgToolFileContent. Reading from FilePath:" + aFilePath,DxLogLevel.Debug);

			// FileMode.Open throws when the file does not exist and never creates one. The whole
			// file is read into memory in one call.
			FileStream lUploadStream = File.Open(aFilePath, FileMode.Open);
			BinaryReader lBinaryReader = new BinaryReader(lUploadStream);
			Byte[] lContent = lBinaryReader.ReadBytes((int) lUploadStream.Length);
			this.fileContent = lContent;
			lUploadStream.Close();
			this.filePath = aFilePath;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aElement">Deserializes the content from this element in a XML document.</param>
		/// <param name="aInstantiator">The instantiator used to deserialize the object.</param>
		public SgToolFileContent(XmlElement aElement, DxXmlInstantiator aInstantiator) {
			XmlNodeList lChildList = aElement.ChildNodes;
			// GetAttribute returns an empty string for a missing attribute, so a missing length or
			// ID makes Int32.Parse throw a FormatException.
			Int32 lModelLength = Int32.Parse(aElement.GetAttribute("length"));
			this.id = Int32.Parse(aElement.GetAttribute("ID"));
			this.filePath = aElement.GetAttribute("filePath");
			{
				// Only text children are decoded. If there are several, the last one wins. If
				// there are none, fileContent stays null.
				for (int i = 0; i < lChildList.Count; i++) {
					XmlNode lNode = lChildList[i];
					if (lNode.NodeType == XmlNodeType.Text) {
						XmlText lTextNode = (XmlText)lNode;
						String lTextContent = lTextNode.Value;
						this.fileContent = Convert.FromBase64String(lTextContent);
					}
				}
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the model's binary content.
		/// </summary>
		public Byte[] FileContent {
			get { return fileContent; }
			set { fileContent = value; }
		}


		/// <summary>
		/// Gets or sets the model's ID.
		/// </summary>
		public int ID {
			get {
				return id;
			}
			set {
				id = value;
			}
		}

		/// <summary>
		/// Path to file.
		/// </summary>
		public string FilePath {
			get{
				return filePath;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Creates a standalone XML document and <see cref="Serialize(XmlNode)">serialize</see> the model in it.
		/// </summary>
		/// <returns>The XML document containing the serialized object.</returns>
		public XmlDocument Serialize() {
			XmlDocument lDocument = new XmlDocument();
			this.Serialize(lDocument);
			return lDocument;
		}


		/// <summary>
		/// Creates a "ToolFileContent" element in the XML document of the parent node, containing the serialized content.
		/// </summary>
		/// <param name="aNode">Parent node in which to serialize the content, or XML document to create a
		/// standalone document.</param>
		/// <returns>The XML element corresponding to the serialized model.</returns>
		public XmlElement Serialize(XmlNode aNode) {
			// An XmlDocument has no OwnerDocument, so a null owner means aNode is the document
			// itself and the element becomes its root.
			XmlDocument lDocument = ( aNode.OwnerDocument == null ? (XmlDocument) aNode : aNode.OwnerDocument );
			XmlElement lModelElement = lDocument.CreateElement( this.XmlElementName );
			aNode.AppendChild( lModelElement );

			// The length is the decoded byte count, not the text length: 3 bytes give length "3"
			// and 4 base64 characters. fileContent must be set before this call.
			lModelElement.SetAttribute("length",""+fileContent.Length);
			lModelElement.SetAttribute("ID",""+id);
			lModelElement.SetAttribute("filePath",filePath);

			string lTextContent = Convert.ToBase64String(this.fileContent, 0, this.fileContent.Length);
			XmlText lTextNode = lDocument.CreateTextNode(lTextContent);
			lModelElement.AppendChild(lTextNode);

			return lModelElement;
		}

		#endregion

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		public string XmlElementName {
			get {
				return "ToolFileContent";
			}
		}
	}
}
