using System;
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
	/// de tipo Informix.
	/// El panel manejara los eventos y operaciones derivadas de dicho proceso.
	/// </summary>
	public class SgClDataSourceInformixPanel : DxPanel, ISgClDataSourceParameters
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
		/// Label para el «Host».
		/// </summary>
		protected DxLabel mHostLabel;
		/// <summary>
		/// TextBox para el «Host».
		/// </summary>
		protected DxTextBox mHostTextBox;
		/// <summary>
		/// Label para el «Server».
		/// </summary>
		protected DxLabel mServerLabel;
		/// <summary>
		/// TextBox para el «Server».
		/// </summary>
		protected DxTextBox mServerTextBox;
		/// <summary>
		/// Label para el «Service».
		/// </summary>
		protected DxLabel mServiceLabel;
		/// <summary>
		/// TextBox para el «Service».
		/// </summary>
		protected DxTextBox mServiceTextBox;
		/// <summary>
		/// Label para el «Protocol».
		/// </summary>
		protected DxLabel mProtocolLabel;
		/// <summary>
		/// TextBox para el «Protocol».
		/// </summary>
		protected DxTextBox mProtocolTextBox;
		/// <summary>
		/// Label para el «DataBase».
		/// </summary>
		protected DxLabel mDataBaseLabel;
		/// <summary>
		/// TextBox para el «DataBase».
		/// </summary>
		protected DxTextBox mDataBaseTextBox;
		/// <summary>
		/// Label para el «UserName».
		/// </summary>
		protected DxLabel mUserLabel;
		/// <summary>
		/// TextBox para el «UserName».
		/// </summary>
		protected DxTextBox mUserTextBox;
		/// <summary>
		/// Label para el «Password».
		/// </summary>
		protected DxLabel mPasswordLabel;
		/// <summary>
		/// TextBox para el «Password».
		/// </summary>
		protected DxTextBox mPasswordTextBox;
        /// <summary>
        /// TabPage de consulta
        /// </summary>
        protected SgClDataSourceConsultTabPage mConsultTabPage;
		#endregion
		#region Constructores
		/// <summary>
		/// Constructor para la clase SgClDataSourceInformixPanel
		/// </summary>
		/// <param name="aContainerForm">Form donde estara el <c>SgClDataSourceInformixPanel</c>.</param>
		/// <param name="aModel">Model de la fuente de datos</param>
		public SgClDataSourceInformixPanel(DxForm aContainerForm, SgDataSourceModel aModel)
			:base(aContainerForm)
		{
			// Must be set before InitControl, whose last step LoadModelInfo reads the model.
			mDataSourceModel = aModel;
			InitControl();
		}
		#endregion
		#region Initiator
		/// <summary>
		/// Inicializa los controles de la pagina.
		/// </summary>
		private void InitControl()
		{
			// Crea y agrega la pagina al TabControl
			mParentTabControl = ((SgClPropertiesForm)ContainerForm).TabControl;

			// Crea controles de la pagina de "Propiedades de la Fuente de datos"
			// Label para el Host
			mHostLabel = new DxLabel(mContainerForm);
			mHostLabel.Text = "IP del Servidor:";
			mHostLabel.Left = 8;
			mHostLabel.Top = 18;
			mHostLabel.Width = 80;
			// Two extra pixels of height; the server label gets the same.
			mHostLabel.Height += 2;
			this.Controls.Add(mHostLabel);
        
			// TextBox para el Host
			mHostTextBox = new DxTextBox(mContainerForm);
			mHostTextBox.Top = mHostLabel.Top;
			mHostTextBox.Left = 128;
			mHostTextBox.Width = 250;
			mHostTextBox.MaxLength = 100;
			mHostTextBox.Mandatory = true;
			mHostTextBox.AllowCertainChars = false;
			// Control name is the label text without its trailing colon, e.g. "IP del Servidor";
			// the other boxes follow the same rule.
			mHostTextBox.Name = mHostLabel.Text.Remove(mHostLabel.Text.Length-1,1);
			mHostTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mHostTextBox);

			// Label para el Server
			mServerLabel = new DxLabel(mContainerForm);
			mServerLabel.Text = "Instancia del Servidor:";
			mServerLabel.Top   = (mHostLabel.Top + mHostLabel.Height) + 5;
			mServerLabel.Left = 8;
			mServerLabel.Width = 70;
			mServerLabel.Height += 2;
			this.Controls.Add(mServerLabel);
        
			// TextBox para el Server
			mServerTextBox = new DxTextBox(mContainerForm);
			mServerTextBox.Top   = mServerLabel.Top;
			mServerTextBox.Left = 128;
			mServerTextBox.Width = 250;
			mServerTextBox.MaxLength = 100;
			mServerTextBox.Mandatory = true;
			mServerTextBox.AllowCertainChars = false;
			mServerTextBox.Name = mServerLabel.Text.Remove(mServerLabel.Text.Length-1,1);
			mServerTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mServerTextBox);
        
			// Label para el Service
			mServiceLabel = new DxLabel(mContainerForm);
			mServiceLabel.Text = "Servicio:";
			mServiceLabel.Top   = (mServerLabel.Top + mServerLabel.Height) + 5;
            mServiceLabel.Left = 8;
			mServiceLabel.Width = 70;
			this.Controls.Add(mServiceLabel);
        
			// TextBox para el Service
			mServiceTextBox = new DxTextBox(mContainerForm);
			mServiceTextBox.Top   = mServiceLabel.Top;
			mServiceTextBox.Left = 128;
			mServiceTextBox.Width = 250;
			mServiceTextBox.MaxLength = 100;
			mServiceTextBox.Mandatory = true;
			mServiceTextBox.AllowCertainChars = false;
			mServiceTextBox.Name = mServiceLabel.Text.Remove(mServiceLabel.Text.Length-1,1);
			mServiceTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mServiceTextBox);
        
			// Label para el Protocol
			mProtocolLabel = new DxLabel(mContainerForm);
			mProtocolLabel.Text = "Protocolo:";
			mProtocolLabel.Top   = (mServiceLabel.Top + mServiceLabel.Height) + 5;
			mProtocolLabel.Left = 8;
			mProtocolLabel.Width = 70;
			this.Controls.Add(mProtocolLabel);
        
			// TextBox para el Protocol
			mProtocolTextBox = new DxTextBox(mContainerForm);
			mProtocolTextBox.Top   = mProtocolLabel.Top;
			mProtocolTextBox.Left = 128;
			mProtocolTextBox.Width = 250;
			mProtocolTextBox.MaxLength = 100;
			mProtocolTextBox.Mandatory = true;
			mProtocolTextBox.AllowCertainChars = false;
			mProtocolTextBox.Name = mProtocolLabel.Text.Remove(mProtocolLabel.Text.Length-1,1);
			mProtocolTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mProtocolTextBox);
			
			// Label para el DataBase
			mDataBaseLabel = new DxLabel(mContainerForm);
			mDataBaseLabel.Text = "Base de Datos:";
			mDataBaseLabel.Top   = (mProtocolLabel.Top + mProtocolLabel.Height) + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Width = 70;
			// Net label width is 70 + 20 = 90.
			mDataBaseLabel.Width += 20;
			this.Controls.Add(mDataBaseLabel);
        
			// TextBox para el DataBase
			mDataBaseTextBox = new DxTextBox(mContainerForm);
			mDataBaseTextBox.Top   = mDataBaseLabel.Top;
			mDataBaseTextBox.Left = 128;
			mDataBaseTextBox.Width = 250;
			mDataBaseTextBox.MaxLength = 100;
			mDataBaseTextBox.Mandatory = true;
			mDataBaseTextBox.AllowCertainChars = false;
			mDataBaseTextBox.Name = mDataBaseLabel.Text.Remove(mDataBaseLabel.Text.Length-1,1);
			mDataBaseTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mDataBaseTextBox);
			
			// Label para el Nombre de Usuario
			mUserLabel = new DxLabel(mContainerForm);
			mUserLabel.Text = "Usuario:";
			mUserLabel.Left = 8;
			mUserLabel.Top   = (mDataBaseLabel.Top + mDataBaseLabel.Height) + 5;
			mUserLabel.Width = 80;
			this.Controls.Add(mUserLabel);
        
			// TextBox para el Nombre de Usuario
			mUserTextBox = new DxTextBox(mContainerForm);
			mUserTextBox.Top   = mUserLabel.Top;
			mUserTextBox.Left = 128;

			mUserTextBox.Width = 250;
			mUserTextBox.MaxLength = 100;
			// User is not mandatory; leaving it and the password empty switches CsIsWinAuth to 1.
			mUserTextBox.AllowCertainChars = false;
			mUserTextBox.Name = mUserLabel.Text.Remove(mUserLabel.Text.Length-1,1);
			mUserTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mUserTextBox);

			// Label para la Clave de Acceso 
			mPasswordLabel = new DxLabel(mContainerForm);
			mPasswordLabel.Text = "Contraseña:";
			mPasswordLabel.Top = (mUserLabel.Top + mUserLabel.Height) + 5;
			mPasswordLabel.Left = 8;
			mPasswordLabel.Width = 70;
			this.Controls.Add(mPasswordLabel);
        
			// TextBox para la Clave de Acceso
			mPasswordTextBox = new DxTextBox(mContainerForm);
			mPasswordTextBox.Top   = mPasswordLabel.Top;
			mPasswordTextBox.Left = 128;
			mPasswordTextBox.Width = 250;
			mPasswordTextBox.MaxLength = 100;
			mPasswordTextBox.Name = mPasswordLabel.Text.Remove(mPasswordLabel.Text.Length-1,1);
			((TextBox)mPasswordTextBox).PasswordChar = '*';
			mPasswordTextBox.TextChanged += new System.EventHandler(ChanceText);
			this.Controls.Add(mPasswordTextBox);

			// Establece las propiedades de la pagina
			this.Width = 450;
			this.Height = 400;
			// Runs last, once every box exists and has its TextChanged handler, so each value it
			// sets raises ChanceText while mConsultTabPage is still null.
			LoadModelInfo();
		}
		#endregion
		#region Propiedades
		/// <summary>
		/// Establece el TabPage de consulta de la fuente de datos
		/// </summary>
		public SgClDataSourceConsultTabPage ConsultTabPage
		{
			set { mConsultTabPage = value;}
		}
		#endregion
		#region Metodos
		/// <summary>
		/// Manejador del evento TextChanged de los campos de la pagina.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChanceText(object sender, System.EventArgs e)
		{
            // Required because LoadModelInfo raises TextChanged from the constructor, before
            // ConsultTabPage can be assigned.
            if (mConsultTabPage == null)
            {
                return;
            }
            mConsultTabPage.ChanceDataSourceModel();
		}
		#endregion
		#region Implementacion de la interface ISgClDataSourceParameters

        public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
        {
            // Informix adds no query checks of its own; every query passes and aMessage is left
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
                // Returned untrimmed, as are the user and password below.
                return mDataBaseTextBox.Text;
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
                return mUserTextBox.Text;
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
                return mPasswordTextBox.Text;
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
                // Informix uses DbUserPassword; this Access-only field is always empty.
                return "";
            }
        }
		/// <summary>
		/// Direccion IP del servidor.
		/// En el caso del Informix contiene el servicio, la instancia y el host
		/// separados por ';'
		/// </summary>
        public string DbIPAddress
        {
            get
            {
                // Joined as service;server;host, e.g. "svc;inst;h1". LoadModelInfo splits in this
                // same order, so a ';' inside a field would shift the parts on reload.
                return mServiceTextBox.Text + ";"
                            + mServerTextBox.Text + ";"
                            + mHostTextBox.Text;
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
                return SgDataSourceDbDbms.Informix;
            }
        }

		/// <summary>
		/// CommandText de la conexion.
		/// </summary>
        public string CsCommandText
        {
            get
            {
                foreach (DxIDETabPage lPage in mParentTabControl.TabPages)
                {
                    if (lPage is SgClDataSourceConsultTabPage)
                    {
                        // The query comes from the first consult tab page found; empty when there
                        // is none.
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
                return BuildInformixConnectionString();
            }
        }

		/// <summary>
		/// Proiveedor de la conexion
		/// </summary>
        public string CsProvider
        {
            get
            {
                // DbDbms is fixed at Informix in this panel, so only that branch is reached.
                switch (DbDbms)
                {
                    case SgDataSourceDbDbms.MySqlServer:
                        return "SQLOLEDB.1";
                    case SgDataSourceDbDbms.Informix:
                        // Must match the DRIVER name written by BuildInformixConnectionString.
                        return "IBM INFORMIX 3.82 32 BIT";
                    case SgDataSourceDbDbms.Mysql:
                        return "MySQL ODBC 3.51 Driver";
                    case SgDataSourceDbDbms.PostgreSql:
                    default:
                        return "";
                }
            }
        }

		/// <summary>
		/// Propiedad que indica la forma en que se accedera a la base de datos relacional
		/// Para el caso opcion 1 el acceso sera con la cuenta del usuario que corre el Minevan
		/// Para el caso opcion 0 el acceso sera con la cuenta y clave especificadas por el modelador
		/// </summary>
        public int CsIsWinAuth
        {
            // Fields are trimmed first, so whitespace-only user and password also count as empty
            // and give 1.
            get
            {
                //Si no se tiene el Usuario ni la clave => Windows Authentication 
                if (mUserTextBox.Text.Trim().Equals("") &&
                    mPasswordTextBox.Text.Trim().Equals(""))
                {
                    return 1;
                }
                else
                {
                    // 0 as soon as either field has text.
                    return 0;
                }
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
		/// Metodo que construye el Connection String para los origenes de datos Informix 
		/// </summary>
		/// <returns>Cadena que contiene el ConnectionString</returns>
		private string BuildInformixConnectionString()
		{
            // The ODBC attributes go quoted inside Extended Properties of the MSDASQL provider.
            string lConnectionString = "Provider=MSDASQL.1;Extended Properties=\"";

			string lDbInfo;
			lDbInfo  = "DRIVER={IBM INFORMIX 3.82 32 BIT}";
			// Values are inserted as typed, without trimming or escaping; an empty user or
			// password leaves UID= or PWD= with nothing after it.
			lDbInfo += ";DB="   + mDataBaseTextBox.Text;
			lDbInfo += ";HOST=" + mHostTextBox.Text;
			lDbInfo += ";SRVR=" + mServerTextBox.Text;
			lDbInfo += ";SERV=" + mServiceTextBox.Text;
			lDbInfo += ";PRO="  + mProtocolTextBox.Text;
			lDbInfo += ";UID="  + mUserTextBox.Text;
			lDbInfo += ";PWD="  + mPasswordTextBox.Text;
			// Example: DB d, host h, server s, service v, protocol onsoctcp, user u, password p
			// give Provider=MSDASQL.1;Extended Properties="DRIVER={IBM INFORMIX 3.82 32
			// BIT};DB=d;HOST=h;SRVR=s;SERV=v;PRO=onsoctcp;UID=u;PWD=p".
			lConnectionString += lDbInfo + "\"";
			return lConnectionString;
		}

        private void LoadModelInfo()
        {
            // Expects at least three ';'-separated parts, as DbIPAddress writes them; fewer parts
            // make the indexing below throw IndexOutOfRangeException.
            string[] lIpAddressArray = mDataSourceModel.DbIPAddress.Split(';');
            // Index 2 is the host, 1 the server instance and 0 the service, matching the order
            // DbIPAddress joins them.
            mHostTextBox.Text = lIpAddressArray[2];
            mServerTextBox.Text = lIpAddressArray[1];
            mServiceTextBox.Text = lIpAddressArray[0];
            // None of the interface properties carry the protocol, so it is reset to onsoctcp on
            // every load rather than read from the model.
            mProtocolTextBox.Text = "onsoctcp";
            mDataBaseTextBox.Text = mDataSourceModel.DbName;
            mUserTextBox.Text = mDataSourceModel.DbUserName;
            // The model's user password fills the password box; DbPassword is not used for
            // Informix.
            mPasswordTextBox.Text = mDataSourceModel.DbUserPassword;
        }
		#endregion
    }
}
