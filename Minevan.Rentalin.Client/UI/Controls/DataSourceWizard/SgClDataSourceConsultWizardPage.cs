/*
 * A wizard step where the user enters an SQL query, runs it over the connection string from the
 * parameters page and sees up to ten rows as a preview. The page adds itself to the wizard, or
 * removes itself, when the user leaves the connection-type page, based on whether the chosen type
 * is "Relacional". A mandatory text box placed at top 1024 holds "OK" only after a query has run.
 * Editing the query, leaving the parameters page or any failure clears that mark together with the
 * preview columns and rows.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

using ADODB;

using Minevan.Core.UI;
using Minevan.Core.App;
using Minevan.Core.Actions;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard
{
	public class SgClDataSourceConsultWizardPage : DxWizardPage
	{
		#region Private properties

		/// <summary>
		/// Typed reference to the owning wizard. It is used to read the parameters page and to add
		/// or remove this page.
		/// </summary>
		protected SgClDataSourceWizardControl aWizardControl	= null;
		protected DxLabel 					mSqlLabel        	= null;
		protected DxTextArea				mSqlTextArea		= null;
		protected DxButton					mSqlButton			= null;
		protected DxLabel					mSqlPreviewLabel	= null;
		protected DxListView				mSqlPreviewListView	= null;
		/// <summary>
		/// Holds "OK" after a query runs and is empty otherwise. It is mandatory, so it stays
		/// unfilled until a run succeeds.
		/// </summary>
		protected DxTextBox					mSqlQueryOK			= null;
		/// <summary>
		/// Tracks whether this page is in the wizard's page list, so repeated visits to the
		/// connection-type page call AddPage or RemovePage at most once per change.
		/// </summary>
		protected bool						mPageAdded			= false;

		#endregion

		#region Private methods

		public SgClDataSourceConsultWizardPage(SgClDataSourceWizardControl aControl) : base(aControl)
		{
			aWizardControl = aControl;
			InitControl();
            // The handler is attached here so the page can react to page changes even while it is
            // not itself in the wizard.
            aWizardControl.SelectedPageChanging += new DxWizardControlCancelEventHandler(WizardControl_SelectedPageChanging);
		}

		private void InitControl()
		{
			mSqlLabel 				= new DxLabel(mContainerForm);
			mSqlLabel.Text 			= "Consulta SQL:";
			mSqlLabel.Left 			= 8;
			mSqlLabel.Top 			= 18;
			mSqlLabel.Width 		= 80;
			Controls.Add(mSqlLabel);

			mSqlTextArea			= new DxTextArea(mContainerForm);
			mSqlTextArea.Left		= 128;
			mSqlTextArea.Top		= mSqlLabel.Top;
			mSqlTextArea.Height     = 50;
			mSqlTextArea.Width		= 300;
			// Strips the trailing colon, so "Consulta SQL:" becomes the name "Consulta SQL".
			mSqlTextArea.Name 		= mSqlLabel.Text.Substring(0, mSqlLabel.Text.Length - 1);
			mSqlTextArea.Mandatory  = true;
            mSqlTextArea.TextChanged += new EventHandler(mSqlTextArea_TextChanged);
			Controls.Add(mSqlTextArea);

			mSqlButton				= new DxButton(mContainerForm);
			mSqlButton.Text 		= "Conectarse";
			mSqlButton.Top 			= mSqlTextArea.Top + mSqlTextArea.Height + 5;
			// Right-aligns the button under the text area: its left edge is 128 + 300 minus the
			// button's own width.
			mSqlButton.Left 		= mSqlTextArea.Left + mSqlTextArea.Width - mSqlButton.Width;
			mSqlButton.Click 		+= new EventHandler(RunSqlConsult);
			Controls.Add(mSqlButton);

			mSqlPreviewLabel		= new DxLabel(mContainerForm);
			mSqlPreviewLabel.Text	= "Vista preliminar:";
			mSqlPreviewLabel.Left	= 8;
			mSqlPreviewLabel.Top	= mSqlButton.Top + 30;
			mSqlPreviewLabel.Width	= 110;
			Controls.Add(mSqlPreviewLabel);

			mSqlPreviewListView				= new DxListView(mContainerForm);
			mSqlPreviewListView.Top 		= mSqlPreviewLabel.Top;
			mSqlPreviewListView.Left 		= 128;
			mSqlPreviewListView.Width		= 300;
			mSqlPreviewListView.Height		= 200;
			mSqlPreviewListView.View 		= System.Windows.Forms.View.Details;
			mSqlPreviewListView.AllowColumnReorder	= false;
			mSqlPreviewListView.HeaderStyle	= ColumnHeaderStyle.Nonclickable;
			Controls.Add(mSqlPreviewListView);

			mSqlQueryOK			= new DxTextBox(mContainerForm);
			mSqlQueryOK.Text	= "";
			mSqlQueryOK.Name	= mSqlPreviewLabel.Text;
			mSqlQueryOK.Mandatory = true;
			mSqlQueryOK.AllowCertainChars = false;
			mSqlQueryOK.Top		= 1024;
			Controls.Add(mSqlQueryOK);
		}

        /// <summary>
        /// Any edit to the query invalidates the earlier preview and the OK mark, so the user must
        /// run the query again.
        /// </summary>
        private void mSqlTextArea_TextChanged(object sender, EventArgs e)
        {
            mSqlPreviewListView.Columns.Clear();
            mSqlPreviewListView.Items.Clear();
            mSqlQueryOK.Text = "";
        }

        /// <summary>
        /// Inspects the page that is still selected as the change begins, which is the page being
        /// left.
        /// </summary>
        protected void WizardControl_SelectedPageChanging(object aSource, DxWizardControlCancelEventArgs aEvent)
        {
            DxPanel tPage	= ((SgClDataSourceWizardControl)aSource).SelectedPage;
            if (tPage is SgClDataSourceConnectionTypeWizardPage)
            {
                // A relational type inserts this page and any other type drops it. The flag
                // prevents a second insert or a remove of a page that was never added.
                if (((SgClDataSourceConnectionTypeWizardPage)tPage).DataSourceDbType == "Relacional")
                {
                    if (mPageAdded == false)
                    {
                        aWizardControl.AddPage(this);
                    }
                    mPageAdded = true;
                }
                else
                {
                    if (mPageAdded == true)
                    {
                        aWizardControl.RemovePage(this);
                    }
                    mPageAdded = false;
                }
            }
            // Leaving the parameters page may change the connection, so the old preview and OK
            // mark are discarded.
            if (tPage is SgClDataSourceParametersWizardPage)
            {
		        mSqlPreviewListView.Columns.Clear();
		        mSqlPreviewListView.Items.Clear();
                mSqlQueryOK.Text 	= "";
            }
        }

		/// <summary>
		/// Opens an ADODB connection, picks the SQL to run, lets the parameters page veto it, and
		/// then fills the preview or clears it with an error message.
		/// </summary>
		protected void RunSqlConsult(object aSource, EventArgs aEvent)
		{
			string tCs 		= aWizardControl.DataSourceParametersWizardPage.CsConnectionString;
			Connection tConn		= new ConnectionClass();
			tConn.ConnectionString	= tCs;
			tConn.ConnectionTimeout	= 60;

            try
            {
                // User and password are passed empty, so any credentials must come from the
                // connection string.
                tConn.Open(tCs, "", "", -1);
                string tSql = "";
                string tMessage = "";
                // A blank query falls back to the parameters page's data member: "clientes" gives
                // "SELECT * FROM clientes;". If both are empty, tSql stays "" and the else branch
                // below clears the preview.
                if (! mSqlTextArea.Text.Trim().Equals(""))
                {
                    tSql    = mSqlTextArea.Text.Trim();
                }
                else
                {
                    string tAuxSql = aWizardControl.DataSourceParametersWizardPage.CsDataMember;
                    if (! tAuxSql.Equals(""))
                    {
                        tSql	= "SELECT * FROM " + tAuxSql + ";";
                    }
                }
                // The parameters page can reject the SQL and fill tMessage, which is then shown to
                // the user.
                if (aWizardControl.DataSourceParametersWizardPage.ExtraCheckSqlQuery(tSql, ref tMessage))
                {
                    if (!tSql.Equals(""))
                    {
                        // Only queries starting with SELECT and having no LIMIT after position 0
                        // are changed, and only for MySQL or DB2. "SELECT a FROM t;" becomes
                        // "SELECT a FROM t LIMIT 10;". Every ";" in the text is replaced. Other
                        // DBMSs run unchanged, and FillPreview still caps them at ten rows.
                        if (tSql.Trim().ToUpper().IndexOf("SELECT") == 0 && tSql.ToUpper().IndexOf("LIMIT") <= 0)
                        {
                            if (((SgClDataSourceWizardControl)mWizardControl).DataSourceParametersWizardPage.DbDbms.Equals(SgDataSourceDbDbms.MYSQL) ||
                                ((SgClDataSourceWizardControl)mWizardControl).DataSourceParametersWizardPage.DbDbms.Equals(SgDataSourceDbDbms.DB2))
                            {
                                if (tSql.IndexOf(";") > 0)
                                {
                                    tSql = tSql.Replace(";", " LIMIT 10;");
                                }
                                else
                                {
                                    tSql += " LIMIT 10;";
                                }
                            }
                        }

                        // The OK mark is set even when the result has no fields and so no preview
                        // is drawn.
                        ADODB.Recordset tRecordset	= new RecordsetClass();
                        try
                        {
                            tRecordset.Open(tSql, tConn, CursorTypeEnum.adOpenKeyset, LockTypeEnum.adLockOptimistic, -1);
                            if (tRecordset.Fields.Count > 0)
                            {
                                FillPreview(tRecordset);
                            }
                            this.mSqlQueryOK.Text   = "OK";
                            tRecordset.Close();
                            tRecordset              = null;
                        }
                        catch (Exception ex)
                        {
                            // A failing query is logged and reported as "Consulta incorrecta", and
                            // the preview and mark are cleared. The connection stays open until
                            // the close below.
                            DxApplication.Application.Log.Write(this, "Exception: " + ex, DxLogLevel.ERROR);
                            this.mSqlQueryOK.Text   = "";

                            MessageBox.Show(this.ContainerForm, "Consulta incorrecta", "Error", MessageBoxButtons.OK,MessageBoxIcon.Hand);
                            mSqlPreviewListView.Items.Clear();
                            mSqlPreviewListView.Columns.Clear();
                        }
                    }
                    else
                    {
                        this.mSqlQueryOK.Text           = "";
                        this.mSqlPreviewListView.Items.Clear();
                        this.mSqlPreviewListView.Columns.Clear();
                    }
                }
                else
                {
                    MessageBox.Show(this.ContainerForm, tMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    mSqlPreviewListView.Items.Clear();
                    mSqlPreviewListView.Columns.Clear();
                    mSqlQueryOK.Text 	= "";
                }
                // Errors thrown outside the inner try, such as a failed Open, skip this close and
                // reach the outer catch, which reports bad source data.
                tConn.Close();
                tConn                           = null;
            }
            catch (Exception ex)
            {
                this.mSqlQueryOK.Text   = "";
                SgClApplication.Application.Log.Write("this", "" + ex, DxLogLevel.ERROR);
                MessageBox.Show(this.ContainerForm, "Datos de la fuente incorrectos", "Error", MessageBoxButtons.OK,MessageBoxIcon.Hand);
            }
		}

		#endregion

		#region Public methods

        /// <summary>
        /// Returns the text area itself, so callers read or change the query through its Text.
        /// </summary>
        public DxTextArea QueryText
        {
			get { return mSqlTextArea; }
		}

		/// <summary>
		/// Forwards to the text area's Mandatory flag.
		/// </summary>
		public bool Mandatory
		{
			get { return mSqlTextArea.Mandatory; }
			set { mSqlTextArea.Mandatory = value; }
		}

		#endregion

		/// <summary>
		/// Rebuilds the columns from the recordset's fields, each 50 pixels wide, then adds rows
		/// starting at the recordset's current position. The caller's recordset is left advanced.
		/// </summary>
		public void FillPreview(Recordset aRecordset)
		{
			if ( mSqlPreviewListView.Columns.Count > 0 )
			{
				mSqlPreviewListView.Items.Clear();
				mSqlPreviewListView.Columns.Clear();
			}
			foreach(ADODB.Field tField in aRecordset.Fields)
			{
				mSqlPreviewListView.Columns.Add(tField.Name, 50, System.Windows.Forms.HorizontalAlignment.Left);
			}

			// Stops at EOF or after ten rows, whichever comes first.
			for(int i = 0; !aRecordset.EOF && i < 10; i++)
			{
				ArrayList tItems = new ArrayList();

				foreach(ADODB.Field tField in aRecordset.Fields)
				{
					// Null and DBNull values both show as empty cells.
					if (tField.Value == null)
						tItems.Add("");
					else if (tField.Value is System.DBNull)
						tItems.Add("");
					else 
						tItems.Add(tField.Value.ToString());
				}

				this.mSqlPreviewListView.AddItem(new ListViewItem((string[])tItems.ToArray(typeof(string))));
				aRecordset.MoveNext();
			}
		}
    }
}
