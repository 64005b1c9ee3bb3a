/*
 * Shows a tool project file's current owner and its modification history on a tab page. The
 * constructor casts the given model, looks up the owning user when CurrentUserID is above zero,
 * and then calls Initialize. Initialize places labels, a read-only grid and a description area at
 * fixed pixel positions. RetrieveModificationsTable loads the file's modification records into a
 * DataTable with ID, date, time, user and description columns. The grid shows the first four
 * columns, and the description area is bound to the Descripcion column of the same table, so its
 * text can follow the grid's current row.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClFileChangeHistoryTabPage : DxIDETabPage
	{
		/// <summary>
		/// Cast from the constructor argument. Its ID selects the modification records, and its
		/// CurrentUserID selects the owner.
		/// </summary>
		private SgToolProjectFileModel mToolProjectFileModel;
		/// <summary>
		/// Stays null when CurrentUserID is zero or less; Initialize tests the same condition
		/// before reading it.
		/// </summary>
		private SgUserModel mCurrentOwnerUserModel;
		protected DxLabel mCurrentOwnerLabel;
		protected DxLabel mCurrentOwnerNameLabel;
		protected DxLabel mModificationsLabel;
		private DataGrid mChangesDataGrid;
		protected DxTextArea mDescriptionTextArea;
		protected DxLabel mDescriptionLabel;
		/// <summary>
		/// One table shared by the grid and the description binding.
		/// </summary>
		protected DataTable mDataTable;

		public SgClFileChangeHistoryTabPage(DxIDETabControl aTabControl, SgModel aModel): base(aTabControl)
		{
			// The cast throws InvalidCastException if aModel is not a SgToolProjectFileModel.
			mToolProjectFileModel = (SgToolProjectFileModel) aModel;
			
			if ( mToolProjectFileModel.CurrentUserID>0 )
			{
				mCurrentOwnerUserModel = (SgUserModel) SgMainModel.MainModel.UserModelManager.GetModelByID(mToolProjectFileModel.CurrentUserID);
			}
			

			Title = "Histórico";

			// Must come after both model fields are set, because Initialize reads them.
			Initialize();
		}


		protected void Initialize()
		{
			mCurrentOwnerLabel = new DxLabel( ContainerForm );
			mCurrentOwnerLabel.Top = 18;
			mCurrentOwnerLabel.Left = 8;
			mCurrentOwnerLabel.Text = "Propietario actual:";
			Controls.Add( mCurrentOwnerLabel );

			mCurrentOwnerNameLabel = new DxLabel( ContainerForm );
			mCurrentOwnerNameLabel.Top = 18;
			mCurrentOwnerNameLabel.Left = 125;
			// The width is taken from the tab page's Width at the moment of construction.
			mCurrentOwnerNameLabel.Width = Width - 50;
			
			if ( mToolProjectFileModel.CurrentUserID>0 )
			{
				// A null or blank first name shows only LastName; otherwise the label reads
				// "LastName, FirstName".
				if ( (mCurrentOwnerUserModel.FirstName == null) || (mCurrentOwnerUserModel.FirstName.Trim().Equals("")))
				{
					mCurrentOwnerNameLabel.Text = mCurrentOwnerUserModel.LastName;
				}
				else
				{
					mCurrentOwnerNameLabel.Text = mCurrentOwnerUserModel.LastName + ", " + mCurrentOwnerUserModel.FirstName;
				}
			}
			else
			{
                mCurrentOwnerNameLabel.Text = "Ninguno";
			}
			Controls.Add( mCurrentOwnerNameLabel );

			mModificationsLabel = new DxLabel( ContainerForm );
			mModificationsLabel.Left = 8;
			mModificationsLabel.Top = 50;
			mModificationsLabel.Width = 300;
			mModificationsLabel.Text = "Modificaciones del archivo:";
			Controls.Add( mModificationsLabel );

			mChangesDataGrid = new DataGrid();
			mChangesDataGrid.Left = 8;
			mChangesDataGrid.Width = 380;
			mChangesDataGrid.Top = 76;
			mChangesDataGrid.Height = 200;

			// The table must exist before both the grid data source and the description binding
			// below use it.
			mDataTable = RetrieveModificationsTable();
			mChangesDataGrid.DataSource = mDataTable;
			mChangesDataGrid.ReadOnly = true;
			

			//Colocando estilo
				DataGridTableStyle lTableStyle = new DataGridTableStyle();

					// Each column style is matched to a table column through MappingName.
					// Descripcion gets no style, so it appears only in the text area.
					DataGridTextBoxColumn lColumn = new DataGridTextBoxColumn();
					lColumn.MappingName = "ID";
					lColumn.HeaderText = "Nº";
					lColumn.Width = 40;
					lTableStyle.GridColumnStyles.Add(lColumn);

					lColumn = new DataGridTextBoxColumn();
					lColumn.MappingName = "Fecha";
					lColumn.HeaderText = "Fecha";
					lColumn.Width = 90;
					lTableStyle.GridColumnStyles.Add(lColumn);

					lColumn = new DataGridTextBoxColumn();
					lColumn.MappingName = "Hora";
					lColumn.HeaderText = "Hora";
					lColumn.Width = 60;
					lTableStyle.GridColumnStyles.Add( lColumn );

					lColumn = new DataGridTextBoxColumn();
					lColumn.MappingName = "Usuario";
					lColumn.HeaderText = "Usuario";
					lColumn.Width = 150;
					lTableStyle.GridColumnStyles.Add(lColumn);

				// The style's MappingName is left empty, which matches the unnamed table built in
				// RetrieveModificationsTable. Giving the table a name would stop this style from
				// applying.
				mChangesDataGrid.TableStyles.Add(lTableStyle);

			Controls.Add( mChangesDataGrid );


			mDescriptionLabel = new DxLabel( ContainerForm );
			mDescriptionLabel.Top = 290;
			mDescriptionLabel.Left = 8;
			mDescriptionLabel.Width = 150;
			mDescriptionLabel.Text = "Descripción del cambio:";
			Controls.Add( mDescriptionLabel );

			mDescriptionTextArea = new DxTextArea( ContainerForm );
			mDescriptionTextArea.Top = 320;
			mDescriptionTextArea.Left = 8;
			mDescriptionTextArea.Width = 380;
			mDescriptionTextArea.Height = 80;
			// The binding added next fills Text from the Descripcion value of the table's current
			// row.
			mDescriptionTextArea.ReadOnly = true;
			//binding..
				mDescriptionTextArea.DataBindings.Add( new Binding( "Text", mDataTable, "Descripcion") );

			Controls.Add( mDescriptionTextArea );
				
		}		

		/// <summary>
		/// Builds a fresh, unnamed table with one row per modification record of this file, in the
		/// order the manager returns them.
		/// </summary>
		protected DataTable RetrieveModificationsTable()
		{
			DataTable lTable = new DataTable();
			DataRow lRow;
			DataColumn lColumn;

			//Recuperar los datos de modificación de la BD
			SgUserModel lUserModel ;
			// Records are fetched by the project file's ID.
			System.Collections.IList lProjectFileModificationModelList = SgMainModel.MainModel.ToolProjectFileModificationModelManager.GetProjectFileModificationModelsByProjectFileID(mToolProjectFileModel.ID);
			
			//Crear Columnas
				lColumn = new DataColumn("ID");
				lColumn.DataType = Type.GetType("System.Int32");
				lTable.Columns.Add(lColumn);

				lColumn = new DataColumn("Fecha");
				lColumn.DataType = Type.GetType("System.DateTime");
				lTable.Columns.Add( lColumn );

				lColumn = new DataColumn("Hora");
				lColumn.DataType = Type.GetType("System.String");
				lTable.Columns.Add( lColumn );

				lColumn = new DataColumn("Usuario");
				lColumn.DataType = Type.GetType("System.String");
				lTable.Columns.Add( lColumn );

				lColumn = new DataColumn("Descripcion");
				lColumn.DataType = Type.GetType("System.String");
				lTable.Columns.Add( lColumn );

			//Llenar filas
				DateTime lDateTime;
                foreach (SgToolProjectFileModificationModel lModificationModel in lProjectFileModificationModelList)
                {
					lRow = lTable.NewRow();

					lRow["ID"] = lModificationModel.ID;

					// Creation date and time are combined into one DateTime, then split into short
					// date and short time strings using the current culture.
					lDateTime = SgDateTimeTools.ToDateTime(lModificationModel.CreationDate, lModificationModel.CreationTime);
					lRow["Fecha"] = lDateTime.ToShortDateString();
					lRow["Hora"] = lDateTime.ToShortTimeString().ToString();

					// One user lookup per row, with the same name format as the owner label.
					lUserModel = (SgUserModel) SgMainModel.MainModel.UserModelManager.GetModelByID(lModificationModel.UserID);
					if ( (lUserModel.FirstName == null) || (lUserModel.FirstName.Trim().Equals("")))
					{
						lRow["Usuario"] = lUserModel.LastName;
					}
					else
					{
						lRow["Usuario"] = lUserModel.LastName + ", " + lUserModel.FirstName;
					}

					lRow["Descripcion"] = lModificationModel.Description;

					lTable.Rows.Add( lRow );
				}

			return lTable;
		}

		private void SgClFileChangeHistoryTabPage_PositionChanged(object sender, EventArgs e)
		{
			MessageBox.Show("Bind changed");
		}

		/// <summary>
		/// Reads the grid's current row index, returns when it is negative (no current row), and
		/// otherwise copies that row's Descripcion into the text area.
		/// </summary>
		protected void UpdateDescription()
		{		
			int lRowIndex = mChangesDataGrid.CurrentRowIndex;
			MessageBox.Show("Selected row:" + lRowIndex);
			MessageBox.Show("Datatable rows count:" + mDataTable.Rows.Count);

			if ( lRowIndex < 0 )
			{
				return;
			}

			if (lRowIndex > mDataTable.Rows.Count )
			{
				return;
			}

			mDescriptionTextArea.Text = mDataTable.Rows[lRowIndex]["Descripcion"].ToString();
		}

		private void mChangesDataGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			UpdateDescription();
		}

		/// <summary>
		/// This would run on every repaint of the grid.
		/// </summary>
		private void mChangesDataGrid_Paint(object sender, PaintEventArgs e)
		{
			UpdateDescription();
		}
		
	}
}
