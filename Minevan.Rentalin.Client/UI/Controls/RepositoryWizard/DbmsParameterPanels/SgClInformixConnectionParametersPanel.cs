/*
 * Collects the Informix connection settings for a repository wizard page and hands them out
 * through the ISgClRepositoryConnectionParameters properties. The constructor builds every label
 * and input, then fills them with fixed starting values. LoadInfo can later overwrite those values
 * from a saved model. The port and service radio buttons decide whether DbPort reports the numeric
 * port or the service name, and the Mandatary and PanelType setters change required flags and
 * widths across the inputs.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels
{
	public class SgClInformixConnectionParametersPanel : DxPanel, ISgClRepositoryConnectionParameters
	{
		#region Members

		/// <summary>
		/// Wizard that created this panel, kept from the constructor.
		/// </summary>
		protected SgClRepositoryWizardControl mParentWizardControl;

		protected DxLabel mHostLabel;
		protected DxTextBox mHostTextBox;
		
		protected DxLabel mServerLabel;
		protected DxTextBox mServerTextBox;

		protected DxRadioButton mPortRadioButton;
		protected DxRadioButton mServiceRadioButton;

		protected DxTextBox mServiceTextBox;
		protected DxNumericUpDown mPortNumericUpDown;

		protected DxLabel mTimeoutLabel;
		protected DxNumericUpDown mTimeoutNumericUpDown;

		protected DxLabel mProtocolLabel;
		protected DxTextBox mProtocolTextBox;

		protected DxLabel mDataBaseLabel;
		protected DxTextBox mDataBaseTextBox;

		protected DxLabel mUserLabel;
		protected DxTextBox mUserTextBox;

		protected DxLabel mPasswordLabel;
		protected DxTextBox mPasswordTextBox;

		/// <summary>
		/// Starting state of the panel's mode flags; the two setters below also change the inputs
		/// when these values change.
		/// </summary>
		protected bool mSelected=false;
		private bool mMandatory=true;
		private DxPanelType mPanelType=DxPanelType.Wizard;

		#endregion Members

        public SgClInformixConnectionParametersPanel(SgClRepositoryWizardControl aControl, DxForm aContainerForm) : base(aContainerForm)
		{
			mParentWizardControl=aControl;

			//Control init
			InitControl();

			// Must run after InitControl, because it writes into the controls that InitControl
			// creates.
			LoadTestInfo();
			
		}//Constructor

		#region Methodos

		/// <summary>
		/// Lays out one row per setting, each at least 5 pixels below the row above it (previous
		/// Top plus Height plus 5), with labels at Left 8 and inputs at Left 128.
		/// </summary>
		private void InitControl()
		{
			//Host
			mHostLabel=new DxLabel(mContainerForm);
			mHostLabel.Text="IP del Servidor:";
			mHostLabel.Left=8;
			mHostLabel.Top=18;
            mHostLabel.Width = 80;
			// Label made 2 pixels taller than its default, which also widens the gap to the next
			// row.
			mHostLabel.Height=mHostLabel.Height+2;
			this.Controls.Add(mHostLabel);

			mHostTextBox=new DxTextBox(mContainerForm);
			mHostTextBox.Top=mHostLabel.Top;
			mHostTextBox.Left=128;
			mHostTextBox.Width=300;
			mHostTextBox.MaxLength=100;
			mHostTextBox.Mandatory=true;
			mHostTextBox.AllowCertainChars=false;
			// The input's Name is the label text with its last character, the colon, removed, so
			// "Puerto:" gives "Puerto"; the same pattern is used for every named input below.
			mHostTextBox.Name=mHostLabel.Text.Remove(mHostLabel.Text.Length-1,1);
			
			this.Controls.Add(mHostTextBox);

			//Server
			mServerLabel=new DxLabel(mContainerForm);
			mServerLabel.Text="Instancia del Servidor:";
			mServerLabel.Top=mHostLabel.Top+mHostLabel.Height+5;
			mServerLabel.Left=8;
			mServerLabel.Width=70;
			mServerLabel.Height=mServerLabel.Height+2;
			this.Controls.Add(mServerLabel);

			mServerTextBox=new DxTextBox(mContainerForm);
			mServerTextBox.Top=mServerLabel.Top;
			mServerTextBox.Left=128;
			mServerTextBox.Width=300;
			mServerTextBox.MaxLength=100;
			mServerTextBox.Mandatory=true;
			mServerTextBox.AllowCertainChars=false;			
			mServerTextBox.Name=mServerLabel.Text.Remove(mServerLabel.Text.Length-1,1);
			
			this.Controls.Add(mServerTextBox);

			//Service

			mServiceRadioButton=new DxRadioButton(mContainerForm);
			mServiceRadioButton.Text="Servicio:";
			mServiceRadioButton.Top=mServerLabel.Top+mServerLabel.Height+5;
			mServiceRadioButton.Left=8;
			mServiceRadioButton.Width=70;
			// Service mode is checked at start while the port input stays disabled, which matches
			// the else branch of ServicePortChanged without that handler having run.
			mServiceRadioButton.Checked=true;
			// Both radio buttons share this handler, so a change to either one re-applies the
			// enabled and required state of the service and port inputs.
			mServiceRadioButton.CheckedChanged+=new EventHandler(ServicePortChanged);
			this.Controls.Add(mServiceRadioButton);

			mServiceTextBox=new DxTextBox(mContainerForm);
			mServiceTextBox.Top=mServiceRadioButton.Top;
			mServiceTextBox.Left=128;
			mServiceTextBox.Width=300;
			mServiceTextBox.MaxLength=100;
			mServiceTextBox.Name=mServiceRadioButton.Text.Remove(mServiceRadioButton.Text.Length-1,1);
			mServiceTextBox.Mandatory=true;
			mServiceTextBox.AllowCertainChars=false;
			this.Controls.Add(mServiceTextBox);

			//Port

			mPortRadioButton=new DxRadioButton(mContainerForm);
			mPortRadioButton.Text="Puerto:";
			mPortRadioButton.Top=mServiceTextBox.Top+mServiceTextBox.Height+5;
			mPortRadioButton.Left=8;
			mPortRadioButton.Width=70;
			mPortRadioButton.CheckedChanged+=new EventHandler(ServicePortChanged);
			this.Controls.Add(mPortRadioButton);

			mPortNumericUpDown=new DxNumericUpDown(mContainerForm);
			mPortNumericUpDown.Top=mPortRadioButton.Top;
			mPortNumericUpDown.Left=128;
			// Limits the port to 1..9999; LoadInfo relies on this range when it assigns a parsed
			// port.
			mPortNumericUpDown.Minimum=1;
			mPortNumericUpDown.Maximum=9999;
			mPortNumericUpDown.Width=75;
			mPortNumericUpDown.Enabled=false;
			this.Controls.Add(mPortNumericUpDown);

			//Protocol
			mProtocolLabel=new DxLabel(mContainerForm);
			mProtocolLabel.Text="Protocolo:";
			mProtocolLabel.Top=mPortRadioButton.Top+mPortRadioButton.Height+5;
			mProtocolLabel.Left=8;
			mProtocolLabel.Width=70;
			this.Controls.Add(mProtocolLabel);

			mProtocolTextBox=new DxTextBox(mContainerForm);
			mProtocolTextBox.Top=mProtocolLabel.Top;
			mProtocolTextBox.Left=128;
			mProtocolTextBox.Width=300;
			mProtocolTextBox.MaxLength=100;
			mProtocolTextBox.Mandatory=true;
			mProtocolTextBox.AllowCertainChars=false;
			mProtocolTextBox.Name=mProtocolLabel.Text.Remove(mProtocolLabel.Text.Length-1,1);
			
			this.Controls.Add(mProtocolTextBox);

			//Data Base
			mDataBaseLabel=new DxLabel(mContainerForm);
			mDataBaseLabel.Text="Base de Datos:";
			mDataBaseLabel.Top=mProtocolLabel.Top+mProtocolLabel.Height+5;
			mDataBaseLabel.Left=8;
			mDataBaseLabel.Width=70;
			// Final width is 70 + 20 = 90.
			mDataBaseLabel.Width=mDataBaseLabel.Width+20;
			this.Controls.Add(mDataBaseLabel);

			mDataBaseTextBox=new DxTextBox(mContainerForm);
			mDataBaseTextBox.Top=mDataBaseLabel.Top;
			mDataBaseTextBox.Left=128;
			mDataBaseTextBox.Width=300;
			mDataBaseTextBox.MaxLength=100;
			mDataBaseTextBox.Mandatory=true;
			mDataBaseTextBox.AllowCertainChars=false;
			mDataBaseTextBox.Name=mDataBaseLabel.Text.Remove(mDataBaseLabel.Text.Length-1,1);
			
			this.Controls.Add(mDataBaseTextBox);

			//User Label
			mUserLabel=new DxLabel(mContainerForm);
			mUserLabel.Text="Usuario:";
			mUserLabel.Left=8;
			mUserLabel.Top=mDataBaseLabel.Top+mDataBaseLabel.Height+5;
			mUserLabel.Width=80;
			this.Controls.Add(mUserLabel);
			
			mUserTextBox=new DxTextBox(mContainerForm);
			mUserTextBox.Top=mUserLabel.Top;
			mUserTextBox.Left=128;
			mUserTextBox.Width=300;
			mUserTextBox.MaxLength=100;
			mUserTextBox.AllowCertainChars=false;
			mUserTextBox.Name=mUserLabel.Text.Remove(mUserLabel.Text.Length-1,1);
			
			this.Controls.Add(mUserTextBox);

			//Password
			mPasswordLabel=new DxLabel(mContainerForm);
			mPasswordLabel.Text="Contraseña:";
			mPasswordLabel.Top=mUserLabel.Top+mUserLabel.Height+5;
			mPasswordLabel.Width=70;
			mPasswordLabel.Left=8;
			this.Controls.Add(mPasswordLabel);
			mPasswordTextBox=new DxTextBox(mContainerForm);
			mPasswordTextBox.Top=mPasswordLabel.Top;
			mPasswordTextBox.Left=128;
			mPasswordTextBox.Width=300;
			mPasswordTextBox.MaxLength=100;
			// Masks the typed characters; the Text property still returns the plain value.
			mPasswordTextBox.PasswordChar='*';
			mPasswordTextBox.Name=mPasswordLabel.Text.Remove(mPasswordLabel.Text.Length-1,1);
			
			this.Controls.Add(mPasswordTextBox);

			//Timeout Label
			mTimeoutLabel=new DxLabel(mContainerForm);
			mTimeoutLabel.Top=mPasswordLabel.Top+mPasswordLabel.Height+5;
			mTimeoutLabel.Left=8;
			mTimeoutLabel.Text="Timeout:";
			this.Controls.Add(mTimeoutLabel);
			mTimeoutNumericUpDown=new DxNumericUpDown(mContainerForm);
			mTimeoutNumericUpDown.Top=mTimeoutLabel.Top;
			mTimeoutNumericUpDown.Left=128;
			// Timeout range is 1..100 seconds with 30 as the default, so LoadInfo needs
			// aModel.Timeout to fall in this range.
			mTimeoutNumericUpDown.Minimum=1;
			mTimeoutNumericUpDown.Maximum=100;
			mTimeoutNumericUpDown.Value=30;
			mTimeoutNumericUpDown.Width=75;
			this.Controls.Add(mTimeoutNumericUpDown);

			DxLabel tTimeoutTextLabel=new DxLabel(ContainerForm);
			// Unit label sits 10 pixels right of the numeric box: 128 + 75 + 10 = 213.
			tTimeoutTextLabel.Left=mTimeoutNumericUpDown.Left+mTimeoutNumericUpDown.Width+10;
			tTimeoutTextLabel.AutoSize=true;
			tTimeoutTextLabel.Text="segundos";	
			tTimeoutTextLabel.Top=mTimeoutLabel.Top;
			this.Controls.Add(tTimeoutTextLabel);

			//Windows
			this.Width=450;
			this.Height=400;

		}//InitControl
		
		/// <summary>
		/// Clears only the database name; host, server, port, user and password keep their values.
		/// </summary>
		public void Reboot()
		{
			if(!mDataBaseTextBox.Text.Equals(""))
			{
				mDataBaseTextBox.Text="";
			}
		}

		public void LoadInfo(SgRepositoryModel aModel)
		{
			// A model for any other DBMS is ignored and leaves the fields unchanged.
			if(aModel.Type != SgDataSourceDbDbms.Informix)
			{
				return;
			}
				//Host;Server Name
			char[] tSeparated={';'};
			// Server is stored as "server;host", the format DbIPAddress produces, so index 0 is
			// the instance and index 1 is the host; a value without ';' leaves tServer with one
			// element, and reading index 1 throws.
			string[] tServer=aModel.Server.Split(tSeparated);
			mHostTextBox.Text=tServer[1];
			mServerTextBox.Text=tServer[0];
			try
			{
				// A numeric Port such as "1526" selects port mode. A non-numeric one such as "svc"
				// makes Parse throw, and the catch switches to service mode with the text. A
				// number above 9999, such as "12000", parses, but setting Value throws, so it also
				// ends in service mode with "12000" in the service box.
				int tPort=int.Parse(aModel.Port);
				mPortRadioButton.Checked=true;
				mPortNumericUpDown.Value=tPort;
			}
			catch(Exception)
			{
				mServiceRadioButton.Checked=true;
				mServiceTextBox.Text=aModel.Port;
			}
			// This assignment is outside the try, so a timeout outside 1..100 is not caught here.
			mTimeoutNumericUpDown.Value=aModel.Timeout;
			// The protocol is always reset to this fixed value instead of being read from the
			// model.
			mProtocolTextBox.Text="onsoctcp";
			mDataBaseTextBox.Text=aModel.DbName;
			mUserTextBox.Text=aModel.UserName;
			mPasswordTextBox.Text=aModel.UserPassword;

		}

		#endregion Methodos
		#region Properties

		public bool Mandatary
		{
			get
			{
				return mMandatory;
			}

			set
			{
				// Switches the required flag on host, server, service, protocol and database
				// together; user and password are never required, because blank credentials have a
				// meaning in CsIsWinAuth.
				mMandatory=value;
				if(mMandatory)
				{
					mHostTextBox.Mandatory=true;
					mServerTextBox.Mandatory=true;
					mServiceTextBox.Mandatory=true;
					mProtocolTextBox.Mandatory=true;
					mDataBaseTextBox.Mandatory=true;
				}
				else
				{
					mHostTextBox.Mandatory=false;
					mServerTextBox.Mandatory=false;
					mServiceTextBox.Mandatory=false;
					mProtocolTextBox.Mandatory=false;
					mDataBaseTextBox.Mandatory=false;
				}
				
			}
		}
		
		
		public DxPanelType PanelType
		{
			get
			{
				return mPanelType;
			}

			set
			{
				mPanelType=value;
				
				// Property panels use 250-pixel text inputs and every other panel type uses 300;
				// the numeric inputs keep their width of 75.
				int nWidth=300;
				if(value==DxPanelType.Property)
				{
					nWidth=250;
				}
				mHostTextBox.Width=nWidth;
				mServerTextBox.Width=nWidth;
				mServiceTextBox.Width=nWidth;
				mProtocolTextBox.Width=nWidth;
				mDataBaseTextBox.Width=nWidth;
				mUserTextBox.Width=nWidth;
				mPasswordTextBox.Width=nWidth;

			}
		}

		#region ISgClRepositoryConnectionParameters Members

		public string DbName
		{
			get
			{
				return mDataBaseTextBox.Text;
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
				return mUserTextBox.Text;
			}
		}

		public string DbUserPassword
		{
			get
			{
				return mPasswordTextBox.Text;
			}
		}

		public string DbPassword
		{
			get
			{
				return "";
			}
		}

		public string DbIPAddress
		{
			get
			{
				// Joins instance and host with ';', which is the order LoadInfo splits back.
				return mServerTextBox.Text+";"+mHostTextBox.Text;
			}
		}

		public string DbPort
		{
			get
			{
				// Port mode returns the whole number as text, such as 1526 giving "1526";
				// otherwise the service name is returned as typed.
				if(mPortRadioButton.Checked)
				{
					return ((int)mPortNumericUpDown.Value).ToString();
				}
				return mServiceTextBox.Text;
			}
		}

		public int DbTimeout
		{
			get
			{
				return (int) mTimeoutNumericUpDown.Value;
			}
		}

		public SgDataSourceDbType DbType
		{
			get
			{
				return SgDataSourceDbType.Database;
			}
		}

		public SgDataSourceDbDbms DbDbms
		{
			get
			{
				return SgDataSourceDbDbms.Informix;
			}
		}

		public int CsIsWinAuth
		{
			get
			{
				// Returns 1 only when both user and password are blank after trimming. A user of "
				// " with an empty password gives 1, and any non-blank value in either field gives
				// 0.
				if(mUserTextBox.Text.Trim().Equals("") && mPasswordTextBox.Text.Trim().Equals(""))
				{
					return 1;
				}
				return 0;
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

		#endregion Properties

		#region Private methods
		/// <summary>
		/// Builds an OLE DB string whose ODBC keys sit inside one quoted Extended Properties value,
		/// so the closing quote is added after PWD. The field values are inserted as typed, without
		/// escaping.
		/// </summary>
		private string BuildInformixConnectionString()
		{
			string tProvider="Provider=MSDASQL.1;Extended Properties=\"DRIVER={IBM INFORMIX 3.82 32 BIT}";					
			tProvider+=";DB=" + mDataBaseTextBox.Text;					
			tProvider+=";HOST=" + mHostTextBox.Text;

			if(mPortRadioButton.Checked)
			{
				tProvider+=";SRVR=" + ((int)mPortNumericUpDown.Value).ToString();			
			}
			else
			{
				tProvider+=";SRVR=" + mServerTextBox.Text;
			}

			
			tProvider+=";SERV=" + mServiceTextBox.Text;
			tProvider+=";PRO=" + mProtocolTextBox.Text;
			tProvider+=";UID=" + mUserTextBox.Text;
			tProvider+=";PWD=" + mPasswordTextBox.Text + "\"";							

			return tProvider;
		}
		
		/// <summary>
		/// Fills every text and port field with fixed starting values; the timeout keeps the 30 set
		/// in InitControl.
		/// </summary>
		private void LoadTestInfo()
		{
			mHostTextBox.Text="192.168.0.2";
			mServerTextBox.Text="IDS";
			mServiceTextBox.Text="turbo";
			mPortNumericUpDown.Value=1526;
			mProtocolTextBox.Text="onsoctcp";
			mDataBaseTextBox.Text="minevan";
			mUserTextBox.Text="informix";
			mPasswordTextBox.Text="informix";
		}

		#endregion Private methods

		#region Event Handlers

		/// <summary>
		/// In port mode the service box is disabled and no longer required, and the port input is
		/// enabled. The else branch restores the opposite state, including making the service box
		/// required again whatever the Mandatary setting is.
		/// </summary>
		private void ServicePortChanged(object sender, EventArgs e)
		{
			if(mPortRadioButton.Checked)
			{
				mServiceTextBox.Mandatory=false;
				mServiceTextBox.Enabled=false;
				mPortNumericUpDown.Enabled=true;
				
			}
			else
			{
				mServiceTextBox.Mandatory=true;
				mServiceTextBox.Enabled=true;
				mPortNumericUpDown.Enabled=false;
				
			}

		}
		
		#endregion Event Handlers


	}//SgClInformixConnectionParametersPanel
}//Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels
