/*
 * Runs the data source's SQL query through ADODB and previews up to ten rows, taking the
 * connection string and related settings from the SgClDataSourceParametersTabPage in the same tab
 * control. A hidden mandatory text box holds "OK" after a successful run or when the source type
 * is not SQL, and is cleared whenever the query text or source settings change. Construction loads
 * the model and, for SQL sources, runs the query at once, so the parameters page must already be
 * in the tab control. ReloadModelInfo repeats that load for a new model.
 */
using System;
using System.Windows.Forms;
using Crownwood.Magic.Controls;
using System.Collections;
using Minevan.Core.UI;
using Minevan.Core.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.DataSourceProperties.DataSourcePropertiesPanels;
using ADODB;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties
{
	/// <summary>
	/// Summary description for SgClDataSourceConsultTabPage.
	/// </summary>
	public class SgClDataSourceConsultTabPage : DxIDETabPage
	{
		protected SgDataSourceModel mDataSourceModel = null;

		protected DxLabel mSqlLabel = null;
		protected DxTextArea mSqlTextArea = null;
		protected DxButton mSqlButton = null;
		protected DxLabel mSqlPreviewLabel = null;
		protected DxListView mSqlPreviewListView = null;
		/// <summary>
		/// Holds "OK" while the current query has run successfully or is not needed, and is empty
		/// otherwise.
		/// </summary>
		protected DxTextBox mSqlQueryOK = null;

		protected bool mPageAdded = false;

		public SgClDataSourceConsultTabPage(DxIDETabControl aTabControl, SgDataSourceModel aModel): base(aTabControl)
		{			
			mDataSourceModel = aModel;			
			InitControl();
		}

		private void InitControl()
		{
			this.Title = "Consulta SQL";

			mSqlLabel = new DxLabel(ContainerForm);
			mSqlLabel.Text = "Consulta SQL:";
			mSqlLabel.Left = 8;
			mSqlLabel.Top = 18;
			mSqlLabel.Width = 80;
			this.Controls.Add(mSqlLabel);

			mSqlTextArea = new DxTextArea(ContainerForm);
			mSqlTextArea.Left = 128;
			mSqlTextArea.Top = mSqlLabel.Top;
			mSqlTextArea.Height = 50;
			mSqlTextArea.Width = 250;
			// Named from the label without its trailing colon, e.g. Consulta SQL.
			mSqlTextArea.Name = mSqlLabel.Text.Substring(0, mSqlLabel.Text.Length - 1);
			mSqlTextArea.Mandatory = true;
			mSqlTextArea.TextChanged +=new EventHandler(mSqlTextArea_TextChanged);
			this.Controls.Add(mSqlTextArea);

			mSqlButton = new DxButton(ContainerForm);
			mSqlButton.Text = "Conectarse";
			mSqlButton.Top = mSqlTextArea.Top + mSqlTextArea.Height + 5;
			mSqlButton.Left = mSqlTextArea.Left + mSqlTextArea.Width - mSqlButton.Width;
			mSqlButton.Click +=new EventHandler(RunSqlConsult);
			this.Controls.Add(mSqlButton);

			mSqlPreviewLabel = new DxLabel(ContainerForm);
			mSqlPreviewLabel.Text = "Vista preliminar:";
			mSqlPreviewLabel.Left = 8;
			mSqlPreviewLabel.Top = mSqlButton.Top + 30;
			mSqlPreviewLabel.Width = 110;
			this.Controls.Add(mSqlPreviewLabel);

			mSqlPreviewListView = new DxListView(ContainerForm);
			mSqlPreviewListView.Top = mSqlPreviewLabel.Top;
			mSqlPreviewListView.Left = 128;
			mSqlPreviewListView.Width = 250;
			mSqlPreviewListView.Height = 200;
			mSqlPreviewListView.View = View.Details;
			mSqlPreviewListView.AllowColumnReorder = false;
			mSqlPreviewListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			this.Controls.Add(mSqlPreviewListView);

			mSqlQueryOK = new DxTextBox(ContainerForm);
			mSqlQueryOK.Text = "";
			mSqlQueryOK.Name = mSqlPreviewLabel.Text;
			mSqlQueryOK.Mandatory = true;
			// Placed far below the visible controls; only its Text and Mandatory flag are used.
			mSqlQueryOK.Top = 1024;
			
			Controls.Add(mSqlQueryOK);

			LoadModelInfo();
		}

		/// <summary>
		/// Any edit invalidates the last run, so the preview and OK marker stay cleared until
		/// Conectarse is pressed again.
		/// </summary>
		private void mSqlTextArea_TextChanged(object sender, System.EventArgs e)
		{
			this.mSqlPreviewListView.Columns.Clear();
			this.mSqlPreviewListView.Items.Clear();

			this.mSqlQueryOK.Text = "";
		}

		protected void RunSqlConsult(object aSource, EventArgs aEvent)
		{	
			ExecuteSql();
		}

		public DxTextArea QueryTextArea
		{
			get {return mSqlTextArea;}
		}

		public void ReloadModelInfo(SgDataSourceModel aDataSourceModel)
		{
			mDataSourceModel = aDataSourceModel;			
			LoadModelInfo();
		}

		/// <summary>
		/// Called by the text panel when its path or delimiter changes, and clears the same state
		/// as a query edit.
		/// </summary>
		public void ChanceDataSourceModel()
		{
			this.mSqlPreviewListView.Columns.Clear();
			this.mSqlPreviewListView.Items.Clear();

			this.mSqlQueryOK.Text = "";
		}

		/// <summary>
		/// For non-SQL types the query is not used, so the controls are disabled and the marker is
		/// set to OK at once; for SQL types the stored query is shown and executed immediately.
		/// </summary>
		private void LoadModelInfo()
		{			
			this.mSqlTextArea.Text = this.mDataSourceModel.CsCommandText;

			if (this.mDataSourceModel.DbType != SgDataSourceDbType.DbTypeSql)
			{
				mSqlQueryOK.Enabled = true;
				mSqlQueryOK.Text = "OK";
				
				mSqlTextArea.Mandatory = false;
				mSqlTextArea.Enabled = false;
				mSqlTextArea.Text = "";
				mSqlQueryOK.Text = "OK";
				mSqlButton.Enabled = false;
				mSqlPreviewListView.Enabled = false;

				mSqlPreviewListView.Items.Clear();
				mSqlPreviewListView.Columns.Clear();
			}
			else
			{
				mSqlQueryOK.Enabled = true;
				mSqlQueryOK.Text = "";

				mSqlTextArea.Mandatory = true;
				mSqlTextArea.Enabled = true;
				mSqlButton.Enabled = true;
				mSqlPreviewListView.Enabled = true;

                // This opens a connection during construction too, so any error message box
                // appears while the page is being built.
                ExecuteSql();
			}
		}

		private void ExecuteSql()
		{
			SgClDataSourceParametersTabPage dataSourceDefinitionTabPage = null;

			// Uses the first parameters page; if there is none, the variable stays null and
			// reading CsConnectionString throws NullReferenceException outside the try.
			foreach (DxIDETabPage aPage in mTabControl.TabPages)
				if (aPage is SgClDataSourceParametersTabPage)
				{
					dataSourceDefinitionTabPage = (SgClDataSourceParametersTabPage) aPage;
					break;
				}

			string csConnectionString = dataSourceDefinitionTabPage.CsConnectionString;
			ADODB.Connection conn = new ADODB.Connection();
			conn.ConnectionString = csConnectionString;
			conn.ConnectionTimeout = 60;
			
			try
			{
				// Failures opening the connection, and exceptions not caught inside, land in the
				// outer catch with the generic data-source message.
				conn.Open(csConnectionString, "", "", -1);

				string strQuery  = "";
				string queryMessage = "";

				// A typed query takes precedence; otherwise CsDataMember becomes SELECT * FROM it,
				// and if both are empty strQuery stays empty.
				if (!mSqlTextArea.Text.Trim().Equals(""))
					strQuery = mSqlTextArea.Text.Trim();
				else
				{
					string csDataMember = (string) dataSourceDefinitionTabPage.CsDataMember;
					if (!csDataMember.Equals(""))
						strQuery = "SELECT * FROM " + csDataMember + ";";
				}

				//Aqui le agrego un filtro especial que comprueba que el nombre de archivo introducido en el panel coincida con la consulta
				//Asi evito ventanas de tipo "no se encuentra el archivo" y este tipo de mensajes de error ilogicos.
				if (dataSourceDefinitionTabPage.ExtraCheckSqlQuery(strQuery, ref queryMessage))
				{
					if (!strQuery.Equals(""))
					{
						//Agregar el limit me ayuda a poder hacer preguntas a mis bases de datos
						//sin tener que usar un select * from que me traiga todos los datos
						if (strQuery.Trim().ToUpper().IndexOf("SELECT") == 0 && strQuery.ToUpper().IndexOf("LIMIT") <= 0)
						{
							// For MySQL or SQL Server, a SELECT without LIMIT gets one. Each ';'
							// becomes ' LIMIT 10;', e.g. SELECT * FROM t; becomes SELECT * FROM t
							// LIMIT 10;, and a query without ';' gets ' LIMIT 10;' appended. Other
							// engines run the query unchanged.
							if (dataSourceDefinitionTabPage.DbDbms.Equals(SgDataSourceDbDbms.DbDmsMySql) ||
								dataSourceDefinitionTabPage.DbDbms.Equals(SgDataSourceDbDbms.DbDmsSQLServer))
							{
								if (strQuery.IndexOf(";") > 0)
									strQuery = strQuery.Replace(";", " LIMIT 10;");
								else
									strQuery += " LIMIT 10;";					
							}
						}

						ADODB.Recordset rs = new ADODB.Recordset();
	
						try
						{
							// Opens a static cursor; only results with fields fill the preview,
							// but any query that runs without error sets OK.
							rs.Open(strQuery, conn, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);

							if (rs.Fields.Count > 0)
								FillPreview(rs);

							mSqlQueryOK.Text = "OK";
					
							rs.Close();
							rs = null;
						}
						catch (Exception ex)
						{
							// Failures of the query itself are logged at Information level and
							// leave the marker empty.
							DxApplication.Application.Log.Write(this, "Exception: " + ex, DxLogLevel.Information);
							mSqlQueryOK.Text = "";
							MessageBox.Show(ContainerForm, "Consulta incorrecta", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							mSqlPreviewListView.Items.Clear();
							mSqlPreviewListView.Columns.Clear();
						}
					}
					else
					{
						// There is no query to run, so the marker and preview are cleared.
						mSqlQueryOK.Text = "";
						mSqlPreviewListView.Items.Clear();
						mSqlPreviewListView.Columns.Clear();
					}
				}
				else
				{
					// queryMessage was filled in by ExtraCheckSqlQuery.
					MessageBox.Show(ContainerForm, queryMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					mSqlPreviewListView.Items.Clear();
					mSqlPreviewListView.Columns.Clear();
					mSqlQueryOK.Text = "";
				}

				conn.Close();
				conn = null;
			}
			catch(Exception)
			{
				mSqlQueryOK.Text = "";
				MessageBox.Show(ContainerForm, "Datos de la fuente incorrectos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				mSqlPreviewListView.Items.Clear();
				mSqlPreviewListView.Columns.Clear();				
			}		
		}

		/// <summary>
		/// Rebuilds the columns from the recordset's fields, 50 pixels each, then reads at most ten
		/// rows from the current position, turning null and DBNull into empty strings. The
		/// recordset is left advanced past the rows read.
		/// </summary>
		public void FillPreview(Recordset aRecordset)
		{
			if (mSqlPreviewListView.Columns.Count > 0)
			{
				mSqlPreviewListView.Items.Clear();
				mSqlPreviewListView.Columns.Clear();
			}

			foreach (ADODB.Field field in aRecordset.Fields)
				mSqlPreviewListView.Columns.Add(field.Name, 50, HorizontalAlignment.Left);

			int i = 0; 
			while ((!aRecordset.EOF) && (i < 10))
			{
				ArrayList list = new ArrayList();

				foreach (ADODB.Field field in aRecordset.Fields)
				{
					if (field.Value == null)
						list.Add("");
					else if (field.Value is System.DBNull)
						list.Add("");
					else
						list.Add(field.Value.ToString());
				}

				// ToArray with the string type yields a string[] for the ListViewItem constructor,
				// one entry per column.
				mSqlPreviewListView.AddItem(new ListViewItem((string[])list.ToArray("hola".GetType())));

				aRecordset.MoveNext();
				i++;
			}
		}
	}
}
