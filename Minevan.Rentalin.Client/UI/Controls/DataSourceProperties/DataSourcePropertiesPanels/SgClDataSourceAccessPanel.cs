using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels
{
	/// <summary>
	/// Panel para el manejo de los datos de conexion para una Fuente de datos
	/// de tipo Access.
	/// El panel manejara los eventos y operaciones derivadas de dicho proceso.
	/// </summary>
	public class SgClDataSourceAccessPanel : DxPanel, ISgClDataSourceParameters
	{
		#region Miembros de datos protegidos
		/// <summary>
		/// Tab Control en donde estan las paginas de propiedades de la fuente de datos.
		/// </summary>
		protected DxIDETabControl mParentTabControl;
		/// <summary>
		/// Model de la fuente de datos.
		/// </summary>
		protected SgDataSourceModel mDataSourceModel;
		/// <summary>
		/// Label para archivo de la base de datos.
		/// </summary>
		protected DxLabel mAccessFileLabel;
		/// <summary>
		/// TextBox para archivo de la base de datos.
		/// </summary>
		protected DxTextBox mAccessFileTextBox;
		/// <summary>
		/// Boton de la pagina para buscar un archivo Access.
		/// </summary>
		protected DxButton mBrowseAccessButton;
		/// <summary>
		/// Label para ingresar la clave de la base de datos.
		/// </summary>
		protected DxLabel mPasswordLabel;
		/// <summary>
		/// TextBox para ingresar la clave de la base de datos.
		/// </summary>
		protected DxTextBox mPasswordTextBox;
        /// <summary>
        /// TabPage de consulta
        /// </summary>
        protected SgClDataSourceConsultTabPage mConsultTabPage;
		#endregion
		#region Constructores
		/// <summary>
		/// Constructor para la clase SgClDataSourceAccessPanel
		/// </summary>
		/// <param name="aContainerForm">Form donde estara el <c>SgClDataSourceAccessPanel</c>.</param>
		/// <param name="aModel">Model de la fuente de datos</param>
		public SgClDataSourceAccessPanel(DxForm aContainerForm, SgDataSourceModel aModel)
			:base(aContainerForm)
		{
			// Set before InitControl, which reads the stored path and password from it.
			mDataSourceModel = aModel;
			InitControl();
		}
		#endregion
		#region Metodos privados
		/// <summary>
		/// Inicializa los controles de la pagina.
		/// </summary>
		private void InitControl()
		{
			// Crea y agrega la pagina al TabControl
			mParentTabControl = ((SgClPropertiesForm)ContainerForm).TabControl;
        
			// Crea controles de la pagina de "General Propiedades de la Fuente de datos"
			// Boton para buscar el path del archivo Access
			mBrowseAccessButton = new DxButton(mContainerForm);
			mBrowseAccessButton.Text = "Buscar";
			mBrowseAccessButton.Top = 18;
			// Right-aligns the button with the text boxes, whose right edge is 128 + 250 = 378.
			mBrowseAccessButton.Left = 378 - mBrowseAccessButton.Width;
			mBrowseAccessButton.Click += new EventHandler(this.LookForAccessFile);
			this.Controls.Add(mBrowseAccessButton);
			// Label para archivo de la base de datos
			mAccessFileLabel = new DxLabel(mContainerForm);
			mAccessFileLabel.Text = "Archivo de la Base de Datos:";
			mAccessFileLabel.Left = 8;
			mAccessFileLabel.Top   = (mBrowseAccessButton.Top + mBrowseAccessButton.Height) + 5;
			// Eight extra pixels of height for the long label text in a 100-pixel width.
			mAccessFileLabel.Height += 8;
			mAccessFileLabel.Width = 100;
			this.Controls.Add(mAccessFileLabel);
			// TextBox para archivo de la base de datos
			mAccessFileTextBox = new DxTextBox(mContainerForm);
			mAccessFileTextBox.Top   = mAccessFileLabel.Top;
			mAccessFileTextBox.Left  = 128;
			mAccessFileTextBox.Width = 250;
			// The model holds the path with doubled backslashes (see DbIPAddress); this collapses
			// them for display, e.g. C:\\db\\a.mdb shows as C:\db\a.mdb.
			mAccessFileTextBox.Text = mDataSourceModel.DbIPAddress.Replace(@"\\","\\");
			// Control name is the label text without its trailing colon: "Archivo de la Base de
			// Datos".
			mAccessFileTextBox.Name = mAccessFileLabel.Text.Remove(mAccessFileLabel.Text.Length-1,1);
			mAccessFileTextBox.Mandatory = true;
			mAccessFileTextBox.AllowCertainChars = false; 
			// Backslash is taken out of the validation characters, since file paths need it.
			mAccessFileTextBox.RemoveValidationChars('\\');
			mAccessFileTextBox.MaxLength = 100;
			// Attached after the initial Text is set, so loading the model raises no ChanceText
			// call; any later edit does.
			mAccessFileTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mAccessFileTextBox);
			// Label para la clave de la base de datos
			mPasswordLabel = new DxLabel(mContainerForm);
			mPasswordLabel.Text = "Contraseña:";
			mPasswordLabel.Left = 8;
			mPasswordLabel.Top   = (mAccessFileLabel.Top + mAccessFileLabel.Height) + 10;
			mPasswordLabel.Width = 80;
			this.Controls.Add(mPasswordLabel);
        
			// TextBox para la clave de la base de datos
			mPasswordTextBox = new DxTextBox(mContainerForm);
			mPasswordTextBox.Top   = mPasswordLabel.Top;
			mPasswordTextBox.Left  = 128;
			mPasswordTextBox.Width = 250;
			mPasswordTextBox.Text = mDataSourceModel.DbPassword;
			((TextBox)mPasswordTextBox).PasswordChar = '*';
			mPasswordTextBox.MaxLength = 100;
			// Same order as the path box: the stored password is loaded before the handler is
			// attached.
			mPasswordTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mPasswordTextBox);

			// Establece las propiedades de la pagina
			this.Width = 450;
			this.Height = 450;
		}
		#endregion
		#region Propiedades
		/// <summary>
		/// Establece el TabPage de consulta de la fuente de datos
		/// </summary>
		public SgClDataSourceConsultTabPage ConsultTabPage
		{
			// Must be assigned before the user edits any field, because ChanceText calls
			// mConsultTabPage without a null check.
			set { mConsultTabPage = value;}
		}
		#endregion
		#region Metodos del los manejadores de los eventos de la pagina
		/// <summary>
		/// Manejador del evento Click del boton del examinador de archivos.
		/// </summary>
		/// <param name="aSource"></param>
		/// <param name="aEvent"></param>
		protected void LookForAccessFile(Object aSource, EventArgs aEvent)
		{
			// Examinador de Archivos del Client/Server
			OpenFileDialog lDialog = new OpenFileDialog();
			lDialog.Filter = "Base de datos Access (*.mdb)|*.mdb";
			lDialog.Multiselect = false;
			lDialog.ReadOnlyChecked = true;
			lDialog.RestoreDirectory = true;
			lDialog.Title = "Escoja un archivo Access";
			lDialog.CheckFileExists = true;
			if (lDialog.ShowDialog() == DialogResult.OK)
			{
				mAccessFileTextBox.Text = lDialog.FileName;
			}
        
		}

		private void ChanceText(object sender, System.EventArgs e)
		{
            mConsultTabPage.ChanceDataSourceModel();
		}
		#endregion
		#region Implementacion de la interface ISgClDataSourceParameters

        public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
        {
            // Access adds no query checks of its own; every query passes and aMessage is left
            // untouched.
            return true;
        }
		/// <summary>
		/// Nombre de la Base de Datos.
		/// Utilizado para crear conexiones al RD de tipo MySQL
		/// </summary>
        public string DbName
        {
            get
            {
                // Access uses only the file path and DbPassword; the MySQL and SQL Server fields
                // return empty strings.
                return "";
            }
        }
		/// <summary>
		/// Propiedad Catalog de la Base de Datos.
		/// Utilizado para crear conexiones al RD de tipo Sql Server
		/// </summary>
        public string DbCatalog
        {
            get
            {
                return "";
            }
        }
		/// <summary>
		/// Nombre del Usuario de Acceso de la Base de Datos.
		/// Utilizado para crear conexiones al RD de tipo MySQL
		/// </summary>
        public string DbUserName
        {
            get
            {
                return "";
            }
        }
		/// <summary>
		/// Clave de Acceso del Usuario de la Base de Datos.
		/// Utilizado para crear conexiones al RD de tipo MySQL
		/// </summary>
        public string DbUserPassword
        {
            get
            {
                return "";
            }
        }
		/// <summary>
		/// Clave de Acceso de la Base de Datos.
		/// Utilizado para crear conexiones al RD de tipo Access
		/// </summary>
        public string DbPassword
        {
            get
            {
                string lRes;
                // Returns the box text unchanged; an empty box gives an empty string.
                lRes = (mPasswordTextBox.Text == "" ? "" : mPasswordTextBox.Text);
                return lRes;
            }
        }
		/// <summary>
		/// Direccion IP del servidor.
		/// En el caso del Access se refiere a la ruta de acceso completa del archivo
		/// que contiene la informacion
		/// </summary>
        public string DbIPAddress
        {
            get
            {
                string lRes;
                // Para el Access la IPAddres es el filelocation
				lRes = mAccessFileTextBox.Text.Trim().Replace(@"\",@"\\");
                return lRes;
            }
        }
		/// <summary>
		/// Puerto del servidor.
		/// </summary>
        public int DbPort
        {
            get
            {
                return -1;
            }
        }
		/// <summary>
		/// TimeOut para la conexion.
		/// </summary>
        public int DbTimeout
        {
            get
            {
                return -1;
            }
        }
		/// <summary>
		/// Tipo de la fuente de datos.
		/// Los tipos manejados por la aplicacion son Cursor a los sistemas de archivo,
		/// Cursor a los sistemas Relacionales o Archivo XML. 
		/// </summary>
        public SgDataSourceDbType DbType
        {
            get
            {
                return SgDataSourceDbType.RelationalDB;
            }
        }
		/// <summary>
		/// Propiedad que indica el tipo de DBMS del Base de Datos Relacional
		/// </summary>
        public SgDataSourceDbDbms DbDbms
        {
            get
            {
                return SgDataSourceDbDbms.Access;
            }
        }

		/// <summary>
		/// CommandText de la conexion.
		/// </summary>
        public string CsCommandText
        {
            get
            {
                // Reads the query from the first consult tab page in the parent tab control; empty
                // when there is none.
                foreach (DxIDETabPage lPage in mParentTabControl.TabPages)
                {
                    if (lPage is SgClDataSourceConsultTabPage)
                    {
                        return ((SgClDataSourceConsultTabPage)lPage).QueryTextArea.Text;
                    }
                }
                return "";
            }
        }

		/// <summary>
		/// Propiedad DataMember de la conexion
		/// </summary>
        public string CsDataMember
        {
            get
            {
                return "";
            }
        }
		/// <summary>
		/// ConnectionString del origen de datos
		/// </summary>
        public string CsConnectionString
        {
            get
            {
                // Same trimming and doubling as DbIPAddress, so the Data Source value matches the
                // stored path.
                return BuildConnectionString(mAccessFileTextBox.Text.Trim().Replace(@"\",@"\\"), mPasswordTextBox.Text);
            }
        }
		/// <summary>
		/// Proiveedor de la conexion
		/// </summary>
        public string CsProvider
        {
            get
            {
				// Must match the provider written by BuildConnectionString.
				return ("Microsoft.Jet.OLEDB.4.0");
            }
        }
		/// <summary>
		/// Propiedad que indica la forma en que se accedera a la base de datos relacional
		/// Para el caso opcion 1 el acceso sera con la cuenta del usuario que corre el Minevan
		/// Para el caso opcion 0 el acceso sera con la cuenta y clave especificadas por el modelador
		/// </summary>
        public int CsIsWinAuth
        {
            get
            {
                // Always 0: access uses the file password, never the Windows account.
                return (0);
            }
        }

		/// <summary>
		/// Propiedad que indica si el atributo ConnectinString o los atributos individuales
		/// se utilizaran para crear la conexion.
		/// Para el caso opcion 1 usar el atributo ConnectionString
		/// Para el caso opcion 0 usar los atributos individuales
		/// </summary>
        public int CsIsUseConnectionString
        {
            get
            {
                // Always 0: the individual attributes are used, not CsConnectionString.
                return (0);
            }
        }
        #endregion
        #region Metodos privados
		/// <summary>
		/// Metodo que construye el Connection String para los origenes de datos Work Files 
		/// </summary>
		/// <param name="fileLocation">Ubicacion fisica del Work File</param>
		/// <param name="dbPassword">password para abrir el archivo</param>
		/// <returns>Cadena que contiene el ConnectionString</returns>
		private string BuildConnectionString(string fileLocation, string dbPassword)
		{
            // Example: path C:\\a.mdb with password pw gives
            // "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\a.mdb;Jet OLEDB:Database
            // Password=pw;". An empty password leaves "Database Password=;".
            return "Provider=" + "Microsoft.Jet.OLEDB.4.0" +
				";Data Source=" + fileLocation +
				";Jet OLEDB:Database Password=" + dbPassword +
				";";
        }
		#endregion
    }
}
