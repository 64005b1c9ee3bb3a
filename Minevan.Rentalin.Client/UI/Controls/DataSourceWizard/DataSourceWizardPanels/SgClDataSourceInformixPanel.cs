/*
 * Shows a column of labelled text boxes for the details of an Informix connection and reports them
 * to the data source wizard through the interface properties it reads. The connection string puts
 * an ODBC driver string, built from every box, inside the Extended Properties of an MSDASQL
 * provider string. The command text is not held here but read from the parent wizard's query page.
 * The constructor must run InitControl before LoadTestInfo, because the second writes into boxes
 * the first creates.
 */
using System;
using System.Windows.Forms;
using ADODB;

using Minevan.Core.UI; 

using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
	/// <summary>
	/// Wizard panel with the connection parameters of an Informix data source.
	/// </summary>
	public class SgClDataSourceInformixPanel : DxPanel, ISgClDataSourceParameters
	{
		/// <summary>
		/// Parent wizard; only CsCommandText uses it, to reach the query page.
		/// </summary>
		protected SgClDataSourceWizardControl mParentWizardControl;

		protected DxLabel mHostLabel;
		protected DxTextBox mHostTextBox;

		protected DxLabel mServerLabel;
		protected DxTextBox mServerTextBox;

		protected DxLabel mServiceLabel;
		protected DxTextBox mServiceTextBox;


		protected DxLabel mProtocolLabel;
		protected DxTextBox mProtocolTextBox;

		
		protected DxLabel mDataBaseLabel;
		protected DxTextBox mDataBaseTextBox;

		protected DxLabel mUserLabel;
		protected DxTextBox mUserTextBox;

		protected DxLabel mPasswordLabel;
		protected DxTextBox mPasswordTextBox;

		/// <summary>
		/// Stored through Selected and not read anywhere else in this class.
		/// </summary>
		protected bool mSelected = false;

		public SgClDataSourceInformixPanel(SgClDataSourceWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			mParentWizardControl = aControl;
			
			InitControl();
			LoadTestInfo();
		}

		

		/// <summary>
		/// Each row puts a label at left 8 and a box at left 128, 300 wide, on the same top. Each
		/// row's top is the previous label's top plus its height plus 5. With a label height of H,
		/// the server row therefore sits at 18 + H + 5.
		/// </summary>
		private void InitControl()
		{
			//Host
			mHostLabel = new DxLabel(mContainerForm);
			mHostLabel.Text = "IP del Servidor:";
			
			mHostLabel.Left = 8;
			mHostLabel.Top  = 18;
			mHostLabel.Width = 80;
			// Growing the label by 2 pixels also moves every later row down, since the next row's
			// top is computed from this height.
			mHostLabel.Height += 2; 
			Controls.Add(mHostLabel);

			mHostTextBox = new DxTextBox(mContainerForm);
			mHostTextBox.Top = mHostLabel.Top;
			mHostTextBox.Left = 128;
			mHostTextBox.Width = 300;
			mHostTextBox.MaxLength = 100;
			// Host, server, service, protocol and database are marked mandatory; user and password
			// are not, so both may stay empty, which CsIsWinAuth checks for.
			mHostTextBox.Mandatory = true;
			mHostTextBox.AllowCertainChars = false;
			
			// The box's Name is the label text without its last character, so "Servicio:" gives
			// "Servicio".
			mHostTextBox.Name = mHostLabel.Text.Remove(mHostLabel.Text.Length-1,1);
			Controls.Add(mHostTextBox);

			//Server
			mServerLabel = new DxLabel(mContainerForm);
			mServerLabel.Text = "Instancia del Servidor:";

			mServerLabel.Top = mHostLabel.Top + mHostLabel.Height + 5;
			mServerLabel.Left = 8;
			mServerLabel.Width = 70;
			mServerLabel.Height += 2; 
			Controls.Add(mServerLabel);


			mServerTextBox = new DxTextBox(mContainerForm);
			mServerTextBox.Top = mServerLabel.Top;
			mServerTextBox.Left = 128;
			mServerTextBox.Width = 300;
			mServerTextBox.MaxLength = 100;
			mServerTextBox.Mandatory = true;
			mServerTextBox.AllowCertainChars = false;
			
			mServerTextBox.Name = mServerLabel.Text.Remove(mServerLabel.Text.Length-1,1);
			Controls.Add(mServerTextBox);

			//Service
			mServiceLabel = new DxLabel(mContainerForm);
			mServiceLabel.Text = "Servicio:";

			mServiceLabel.Top = mServerLabel.Top + mServerLabel.Height + 5;
			mServiceLabel.Left = 8;
			mServiceLabel.Width = 70;
			Controls.Add(mServiceLabel);


			mServiceTextBox = new DxTextBox(mContainerForm);
			mServiceTextBox.Top = mServiceLabel.Top;
			mServiceTextBox.Left = 128;
			mServiceTextBox.Width = 300;
			mServiceTextBox.MaxLength = 100;
			mServiceTextBox.Mandatory = true;
			mServiceTextBox.AllowCertainChars = false;
			
			mServiceTextBox.Name = mServiceLabel.Text.Remove(mServiceLabel.Text.Length-1,1);
			Controls.Add(mServiceTextBox);

			//Protocol
			mProtocolLabel = new DxLabel(mContainerForm);
			mProtocolLabel.Text = "Protocolo:";

			mProtocolLabel.Top = mServiceLabel.Top + mServiceLabel.Height + 5;
			mProtocolLabel.Left = 8;
			mProtocolLabel.Width = 70;
			Controls.Add(mProtocolLabel);


			mProtocolTextBox = new DxTextBox(mContainerForm);
			mProtocolTextBox.Top = mProtocolLabel.Top;
			mProtocolTextBox.Left = 128;
			mProtocolTextBox.Width = 300;
			mProtocolTextBox.MaxLength = 100;
			mProtocolTextBox.Mandatory = true;
			mProtocolTextBox.AllowCertainChars = false;
			
			
			mProtocolTextBox.Name = mProtocolLabel.Text.Remove(mProtocolLabel.Text.Length-1,1);
			Controls.Add(mProtocolTextBox);

			//DataBase
			mDataBaseLabel = new DxLabel(mContainerForm);
			mDataBaseLabel.Text = "Base de Datos:";

			mDataBaseLabel.Top = mProtocolLabel.Top + mProtocolLabel.Height + 5;
			mDataBaseLabel.Left = 8;
			mDataBaseLabel.Width = 70;
			// The final width is 70 + 20 = 90.
			mDataBaseLabel.Width +=20;
			Controls.Add(mDataBaseLabel);


			mDataBaseTextBox = new DxTextBox(mContainerForm);
			mDataBaseTextBox.Top = mDataBaseLabel.Top;
			mDataBaseTextBox.Left = 128;
			mDataBaseTextBox.Width = 300;
			mDataBaseTextBox.MaxLength = 100;
			mDataBaseTextBox.Mandatory = true;
			mDataBaseTextBox.AllowCertainChars = false;
			
			mDataBaseTextBox.Name = mDataBaseLabel.Text.Remove(mDataBaseLabel.Text.Length-1,1);
			Controls.Add(mDataBaseTextBox);

			//User
			mUserLabel = new DxLabel(mContainerForm);
			mUserLabel.Text = "Usuario:";

			mUserLabel.Left = 8;
			mUserLabel.Top  = mDataBaseLabel.Top + mDataBaseLabel.Height + 5;
			mUserLabel.Width = 80;
			Controls.Add(mUserLabel);

			mUserTextBox = new DxTextBox(mContainerForm);
			mUserTextBox.Top = mUserLabel.Top;
			mUserTextBox.Left = 128;
			mUserTextBox.Width = 300;
			mUserTextBox.MaxLength = 100;
			mUserTextBox.AllowCertainChars = false;
			
			mUserTextBox.Name = mUserLabel.Text.Remove(mUserLabel.Text.Length-1,1);
			Controls.Add(mUserTextBox);
			
			//Password
			mPasswordLabel = new DxLabel(mContainerForm);
			mPasswordLabel.Text = "Contraseña:";

			mPasswordLabel.Top = mUserLabel.Top + mUserLabel.Height + 5;
			mPasswordLabel.Left = 8;
			mPasswordLabel.Width = 70;
			Controls.Add(mPasswordLabel);

			mPasswordTextBox = new DxTextBox(mContainerForm);
			mPasswordTextBox.Top = mPasswordLabel.Top;
			mPasswordTextBox.Left = 128;
			mPasswordTextBox.Width = 300;
			mPasswordTextBox.MaxLength = 100;
			// Typed characters are shown as '*'.
			mPasswordTextBox.PasswordChar = '*';
			
			mPasswordTextBox.Name = mPasswordLabel.Text.Remove(mPasswordLabel.Text.Length-1,1);
			Controls.Add(mPasswordTextBox);

			this.Width = 450;			
			this.Height = 400;
		}


		/// <summary>
		/// Clears only the database box; every other field keeps its value. The check only skips
		/// the assignment when the box is already empty.
		/// </summary>
		public void Reboot()
		{
			if(!mDataBaseTextBox.Text.Equals(""))
			{
				mDataBaseTextBox.Text = "";
			}

		}

		/// <summary>
		/// Accepts every query; this panel adds no check of its own.
		/// </summary>
		public bool ExtraCheckSqlQuery(string aQuery, ref string aMessage)
		{
			return true; 
		}

		#region ISgClDataSourceWizardPanel Members

		public string DbName
		{
			get
			{
				return  mDataBaseTextBox.Text;
			}
		}

		public string DbCatalog  
		{
			get
			{
				return "";
			}
		}

		public string DbUserName 
		{
			get
			{
				return  mUserTextBox.Text;
			}
		}

		/// <summary>
		/// The entered password is exposed here; DbPassword below is always empty.
		/// </summary>
		public string DbUserPassword
		{
			get
			{
				return mPasswordTextBox.Text ;
			}
		}

		public string DbPassword
		{
			get
			{
				return "";
			}
		}


		/// <summary>
		/// Joins service, server and host in that order, which differs from their order on screen;
		/// for service "svc", server "srv" and host "h" the result is "svc;srv;h".
		/// </summary>
		public string DbIPAddress
		{
			get
			{
				return mServiceTextBox.Text + ";" + mServerTextBox.Text + ";" + mHostTextBox.Text;
			}
		}

		/// <summary>
		/// Fixed -1, since this panel has no port field; DbTimeout below does the same.
		/// </summary>
		public int DbPort
		{
			get
			{
				return -1;
			}
		}


		public int DbTimeout
		{
			get
			{
				return -1;
			}

		}

		/// <summary>
		/// The type stays Unknown while DbDbms reports Informix.
		/// </summary>
		public SgDataSourceDbType DbType
		{
			get
			{
				return SgDataSourceDbType.Unknown;
			}
		}

		public SgDataSourceDbDbms DbDbms
		{
			get
			{
				return SgDataSourceDbDbms.Informix;
			}
		}


		/// <summary>
		/// Trimmed text of the wizard's query page, so the parent and its query page must exist
		/// before this is read.
		/// </summary>
		public string CsCommandText
		{
			get
			{
				return mParentWizardControl.DataSourceConsultWizardPage.QueryText.Text.Trim();
			}
		}

		public string CsDataMember
		{
			get
			{
				return "";
			}
		}

		public string CsConnectionString
		{
			get
			{
				return BuildInformixConnectionString();				
			}
		}


		public string CsProvider 
		{
			
			get
			{
				// DbDbms is fixed to Informix in this class, so the result is the Informix driver
				// name.
				switch(DbDbms)
				{
						
					case SgDataSourceDbDbms.SqlServer:
						return "SQLOLEDB.1";
					
					case SgDataSourceDbDbms.Informix:
						return "IBM INFORMIX 3.82 32 BIT";
			
					case SgDataSourceDbDbms.MySql:
						return "MySQL ODBC 3.51 Driver";
			
					default:
						return "";
				}

			}
		}


		public int CsIsWinAuth 
		{
			get
			{
				// Both fields are trimmed first, so a user of "  " and an empty password give 1;
				// any non-blank user or password gives 0.
				if(mUserTextBox.Text.Trim().Equals("") && mPasswordTextBox.Text.Trim().Equals(""))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}

		public int CsIsUseConnectionString 
		{
			get
			{
				return 0;
			}
		}
		#endregion

		#region ISgClDataSourceParameters Members
		public bool Selected 
		{
			get
			{
				return this.mSelected;
			}
			set
			{
				this.mSelected = value;
			}
		}

		public string DataSourceName 
		{
			get
			{
				// This panel supplies no data source name.
				return null;
			}
		}

		#endregion

		#region ISgClDataSourceParameters Members

		/// <summary>
		/// Builds a new combo box on every read, holding the database name as its only item and
		/// selecting it. An empty name still gives one selected empty item.
		/// </summary>
		public DxComboBox DataBaseComboBox 
		{
			get
			{
				DxComboBox cmb = new DxComboBox(mContainerForm);
				cmb.Items.Add(mDataBaseTextBox.Text);
				cmb.SelectedIndex = 0;
				return cmb;
			}
		}

		#endregion
		
		
		/// <summary>
		/// For database d, host h, server s, service v, protocol p, user u and password w the
		/// result is Provider=MSDASQL.1;Extended Properties="DRIVER={IBM INFORMIX 3.82 32
		/// BIT};DB=d;HOST=h;SRVR=s;SERV=v;PRO=p;UID=u;PWD=w".
		/// </summary>
		private string BuildInformixConnectionString()
		{
			string aCadena = "Provider=MSDASQL.1;Extended Properties=\"";
			
			string aConnectionString = "DRIVER={IBM INFORMIX 3.82 32 BIT}";
			
			aConnectionString += ";DB=" + mDataBaseTextBox.Text;
			aConnectionString += ";HOST=" + mHostTextBox.Text;
			aConnectionString += ";SRVR=" + mServerTextBox.Text;
			aConnectionString += ";SERV=" + mServiceTextBox.Text;
			aConnectionString += ";PRO=" + mProtocolTextBox.Text;
			aConnectionString += ";UID=" + mUserTextBox.Text;
			aConnectionString += ";PWD=" + mPasswordTextBox.Text;
			
			// The closing quote makes the whole driver string a single Extended Properties value.
			aCadena +=aConnectionString + "\"";
			
			return aCadena;
		
		}

		/// <summary>
		/// Overwrites every box with fixed values, so a new panel opens already filled in.
		/// </summary>
		private void LoadTestInfo()
		{
			mHostTextBox.Text = "192.168.0.2";
			mServerTextBox.Text = "IDS";
			mServiceTextBox.Text = "turbo";
			mProtocolTextBox.Text = "onsoctcp";
			mDataBaseTextBox.Text = "minevan";
			mUserTextBox.Text = "informix";
			mPasswordTextBox.Text = "<password>";

			
		}
		
	}
}
