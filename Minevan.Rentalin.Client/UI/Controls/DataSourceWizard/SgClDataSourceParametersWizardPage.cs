/*
 * Keeps one DBMS-specific parameters panel on this wizard page and swaps it for another each time
 * the wizard shows the page, choosing by the DBMS string held by the wizard's type page. The
 * constructor adds an Access panel and subscribes to the wizard's page-change event, and the
 * handler removes the current panel and adds a new one of the matching kind. Every
 * ISgClDataSourceParameters member except DataSourceName forwards to whichever panel is current,
 * so the answers depend on the last DBMS chosen when the page was shown.
 */
using System;
using System.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard
{
	public class SgClDataSourceParametersWizardPage : DxWizardPage, ISgClDataSourceParameters
	{
		/// <summary>
		/// Wizard that owns this page; kept so the handler can read TypeWizardPage and
		/// DataSourceName can read NamePage, and passed to every panel created here.
		/// </summary>
		protected SgClDataSourceWizardControl aWizardControl;
		/// <summary>
		/// The single panel currently in Controls and the target of all forwarded members; set in
		/// the constructor and replaced only by the page-change handler.
		/// </summary>
		protected ISgClDataSourceParameters mSelected = null;

		/// <summary>
		/// The Access panel created here is the one that answers the forwarded members until the
		/// page is first shown with another DBMS selected.
		/// </summary>
		public SgClDataSourceParametersWizardPage( SgClDataSourceWizardControl aControl ): base(aControl)
		{
			aWizardControl = aControl;
			mSelected = new SgClDataSourceAccessPanel(aWizardControl, mContainerForm);
			// The cast is needed because Controls.Add takes a control, while the field is typed as
			// the interface.
			this.Controls.Add((SgClDataSourceAccessPanel)mSelected);
			//  Evento que permite redefinir os paineis
			aControl.SelectedPageChanged += new EventHandler(aControl_SelectedPageChanged);
		}

		/// <summary>
		/// Runs on every page change of the wizard, not only when this page is entered, so the type
		/// test below filters out the other pages.
		/// </summary>
		protected void aControl_SelectedPageChanged(object aSource, EventArgs aEvent)
		{
			// Matches on the exact runtime type of the selected page. The casts throw
			// InvalidCastException if the sender is not the wizard control or its selected page is
			// not a DxPanel.
			if(((DxPanel)((SgClDataSourceWizardControl)aSource).SelectedPage).GetType()==this.GetType())
			{
				// Case-sensitive string switch. A value matching no case leaves the current panel,
				// and any values typed into it, unchanged.
				switch(aWizardControl.TypeWizardPage.DataSourceDbms)
				{
					// SqlServer and MySql share the relational panel type, so moving between them
					// keeps the same panel instance.
					case "SqlServer":
						// The relational panel is kept rather than rebuilt, but its database list
						// is emptied and the combo disabled on every visit. A list loaded for one
						// server is therefore not offered again after the user goes back and
						// returns.
						if(this.mSelected is SgClDataSourceRelationalPanel)
						{
							((SgClDataSourceRelationalPanel)this.mSelected).DataBaseComboBox.Items.Clear();
							((SgClDataSourceRelationalPanel)this.mSelected).DataBaseComboBox.Enabled = false;
							return;
						}

						// At most one of these type tests can be true for the current panel. The
						// relational type is left out because that case already returned above.
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}

						// A new panel starts empty, so values typed into the panel that was
						// removed are not carried over.
						this.mSelected = new SgClDataSourceRelationalPanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceRelationalPanel)mSelected);
						break;
					// Same steps as the SqlServer case: reset and keep an existing relational
					// panel, otherwise swap in a new one.
					case "MySql":
						if(this.mSelected is SgClDataSourceRelationalPanel)
						{
							((SgClDataSourceRelationalPanel)this.mSelected).DataBaseComboBox.Items.Clear();
							((SgClDataSourceRelationalPanel)this.mSelected).DataBaseComboBox.Enabled = false;
							return;
						}
						
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}

						this.mSelected = new SgClDataSourceRelationalPanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceRelationalPanel)mSelected);
						break;
					// From here on, each case returns early only when the current panel already
					// has the target type. In that case the panel, and everything typed into it,
					// stays as it is.
					case "Informix":
						if(this.mSelected is SgClDataSourceInformixPanel)
							return;

						// Every other panel type is tested for removal, including the relational
						// one.
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceRelationalPanel) )
						{
							this.Controls.Remove((SgClDataSourceRelationalPanel)this.mSelected);
						}
						
						// Example: after SqlServer was chosen, picking Informix and returning to
						// this page removes the relational panel and adds a new Informix panel in
						// its place.
						this.mSelected = new SgClDataSourceInformixPanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceInformixPanel)mSelected);
						break;
					// The label must match exactly, including case, or no swap happens.
					case "PostgreSql":
						if(this.mSelected is SgClDataSourcePostgresqlPanel)
							return;

						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceRelationalPanel) )
						{
							this.Controls.Remove((SgClDataSourceRelationalPanel)this.mSelected);
						}
						
						this.mSelected = new SgClDataSourcePostgresqlPanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourcePostgresqlPanel)mSelected);
						break;
					// Choosing Access creates a new Access panel, unless the current panel is
					// already one, in which case it is kept.
					case "Access":
						if(this.mSelected is SgClDataSourceAccessPanel)
							return;
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceRelationalPanel) )
						{
							this.Controls.Remove((SgClDataSourceRelationalPanel)this.mSelected);
						}
						
						this.mSelected = new SgClDataSourceAccessPanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceAccessPanel)mSelected);
						break;
					// These labels, including the space, must equal the DBMS string exactly.
					case "Cubo OLAP":
						if(this.mSelected is SgClDataSourceOlapCubePanel)
							return;
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceRelationalPanel) )
						{
							this.Controls.Remove((SgClDataSourceRelationalPanel)this.mSelected);
						}
						
						// Like every other branch, the new panel is added only after the old one
						// has been removed, so Controls holds one parameters panel at a time.
						this.mSelected = new SgClDataSourceOlapCubePanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceOlapCubePanel)mSelected);
						break;
					case "Cubo Offline":
						if(this.mSelected is SgClDataSourceOfflineCubePanel)
							return;
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceTextPanel) )
						{
							this.Controls.Remove((SgClDataSourceTextPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceRelationalPanel) )
						{
							this.Controls.Remove((SgClDataSourceRelationalPanel)this.mSelected);
						}
						
						this.mSelected = new SgClDataSourceOfflineCubePanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceOfflineCubePanel)mSelected);
						break;
					// Text sources get their own panel type; the branch follows the same
					// remove-then-add order as the others.
					case "Texto":
						if(this.mSelected is SgClDataSourceTextPanel)
							return;
						if( (this.mSelected is SgClDataSourceOfflineCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOfflineCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourcePostgresqlPanel) )
						{
							this.Controls.Remove((SgClDataSourcePostgresqlPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceAccessPanel) )
						{
							this.Controls.Remove((SgClDataSourceAccessPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceInformixPanel) )
						{
							this.Controls.Remove((SgClDataSourceInformixPanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceOlapCubePanel) )
						{
							this.Controls.Remove((SgClDataSourceOlapCubePanel)this.mSelected);
						}
						if( (this.mSelected is SgClDataSourceRelationalPanel) )
						{
							this.Controls.Remove((SgClDataSourceRelationalPanel)this.mSelected);
						}
						
						this.mSelected = new SgClDataSourceTextPanel(aWizardControl, mContainerForm);
						this.Controls.Add((SgClDataSourceTextPanel)mSelected);
						break;
				}
			}
		}

		#region Novidades v2.2.2.1

		/// <summary>
		/// Passes the check to the current panel, so the result and any message written into
		/// aMessage come from the DBMS chosen when the page was last shown.
		/// </summary>
		public Boolean ExtraCheckSqlQuery(String aQuery, ref String aMessage)
		{
			return this.mSelected.ExtraCheckSqlQuery(aQuery, ref aMessage);
		}

		#endregion

		#region ISgClDataSourceParameters Members

		/// <summary>
		/// This and the getters below read straight from the current panel and cache nothing. A
		/// DBMS switch therefore changes every value at once, and a read before the first visit
		/// returns the Access panel's values.
		/// </summary>
		public string DbName
		{
			get
			{
				return this.mSelected.DbName;
			}
		}

		public string DbCatalog
		{
			get
			{
				return this.mSelected.DbCatalog;
			}
		}

		public string DbUserName
		{
			get
			{
				return this.mSelected.DbUserName;
			}
		}

		public string DbUserPassword
		{
			get
			{
				return this.mSelected.DbUserPassword;
			}
		}

		public string DbPassword
		{
			get
			{
				return this.mSelected.DbPassword;
			}
		}

		public string DbIPAddress
		{
			get
			{
				return this.mSelected.DbIPAddress;
			}
		}

		/// <summary>
		/// Port and timeout come back as integers parsed or held by the panel; this page does no
		/// range check.
		/// </summary>
		public int DbPort
		{
			get
			{
				return this.mSelected.DbPort;
			}
		}

		public int DbTimeout
		{
			get
			{
				return this.mSelected.DbTimeout;
			}
		}

		/// <summary>
		/// The type and DBMS enums are reported by the panel itself, not derived here from the type
		/// page's string.
		/// </summary>
		public SgDataSourceDbType DbType
		{
			get
			{
				return this.mSelected.DbType;
			}
		}

		public SgDataSourceDbDbms DbDbms
		{
			get
			{
				return this.mSelected.DbDbms;
			}
		}

		#region Novidades v2.2.2.5

		public string CsCommandText
		{
			get
			{
				return this.mSelected.CsCommandText;
			}
		}

		public string CsDataMember
		{
			get
			{
				return this.mSelected.CsDataMember;
			}
		}

        /// <summary>
        /// Connection-string data is read through the current panel, like the other forwarded
        /// members.
        /// </summary>
        public string CsConnectionString
        {
            get
            {
                return this.mSelected.CsConnectionString;
            }
        }

        #region Novidades v2.2.2.6

        public string CsProvider
        {
            get
            {
                return this.mSelected.CsProvider;
            }
        }

        #region Novidades v2.2.2.8

        /// <summary>
        /// Flag values are returned as integers exactly as the panel gives them.
        /// </summary>
        public int CsIsWinAuth
        {
            get
            {
                return this.mSelected.CsIsWinAuth;
            }
        }

        /// <summary>
        /// Like the other forwarded members, the value changes when the handler swaps panels.
        /// </summary>
        public int CsIsUseConnectionString
        {
            get
            {
                return this.mSelected.CsIsUseConnectionString;
            }
        }

        #endregion

        #endregion

		#endregion

		/// <summary>
		/// The one member that does not go through the current panel. It reads the name page's text
		/// box directly, so panel swaps never affect it.
		/// </summary>
		public string DataSourceName
		{
			get
			{
				return this.aWizardControl.NamePage.NameTextBox.Text;
			}
		}

		#endregion
	}
}
