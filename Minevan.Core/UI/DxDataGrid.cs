/*
 * Read-only grid backed by a private single-table DataSet, in which each row is tied to a
 * caller-supplied tag object. Columns are declared with AddColumn, which adds both a DataColumn
 * and a matching column style; Apply must then be called to register the style and bind the table.
 * Rows are added, updated and removed by tag through two hashtables, so selections can be returned
 * as tags. Double-clicking runs the attached action on the first selected tag.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.App;

namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxDataGrid.
	/// </summary>
	public class DxDataGrid :	DataGrid,
								IDxControl
	{
		#region Minevan Fields
		protected DxForm mContainerForm;
		protected IDxAction mAction;
		#endregion
		
		#region Fields
		protected DataSet				mDataSet;
		protected DataTable				mDataTable;
		/// <summary>
		/// The tag-to-row and row-to-tag maps are updated together by AddRow, UpdateRowByTag,
		/// RemoveRowByTag and Clear.
		/// </summary>
		protected Hashtable				mRowsByTagHashtable;
		protected Hashtable				mTagsByRowsHashtable;
		protected DataGridTableStyle	mDataGridTableStyle;
		#endregion
		
		#region Constructor
		public DxDataGrid(DxForm aContainerForm)
		{
			mContainerForm	= aContainerForm;
			mAction			= null;
			
			mDataSet				= new DataSet();
			mDataTable				= new DataTable("mDataTable");
			mDataGridTableStyle		= new DataGridTableStyle();
			
			// A table style applies only to the table whose name matches its MappingName, so both
			// use the same name.
			mDataGridTableStyle.MappingName = mDataTable.TableName;
			
			mRowsByTagHashtable		= new Hashtable();
			mTagsByRowsHashtable	= new Hashtable();
			
			mDataSet.Tables.Add(mDataTable);
			
			Init();
		}
		#endregion
		
		#region Other methods
		protected virtual void Init()
		{
			ReadOnly				= true;
			AllowNavigation			= false;
			
			ColumnHeadersVisible	= true;
			RowHeadersVisible		= true;
			CaptionVisible			= false;
			RowHeaderWidth			= 5;
			AllowDrop				= false;
		}
		#endregion
		
		#region Methods
		public virtual void Apply()
		{
			// Call this after the columns are declared; Clear drops the table style, so Apply is
			// needed again before the grid is reused.
			TableStyles.Add(mDataGridTableStyle);
			DataSource				= mDataSet.Tables[0];
		}
		#endregion
		
		#region IDxControl members
		
		public DxForm ContainerForm
		{
			get
			{
				return mContainerForm;
			}
		}
		
		public IDxAction Action
		{
			get
			{
				return mAction;
			}
			set
			{
				mAction = value;
			}
		}
		
		public void Populate()
		{
		}
		
		public void ValidateControl(ArrayList aErrorControls)
		{
		}
		
		public event DxControlValidateEventHandler	ControlValidating;
		public event EventHandler						ControlValidated;
		
		public bool AllowControlValidation
		{
			get
			{
				return false;
			}
		}
				
		public virtual void OnControlValidating(	DxControlValidateEventArgs aEvent)
		{
		}
		
		public virtual void OnControlValidated(		EventArgs aEvent)
		{
		}
		
		
		#endregion
		
		#region Column Members
		public void AddColumn(	string aColumnName, Type aType, int aColumnWidth)
		{
			AddColumn(mDataTable, mDataGridTableStyle, aColumnName, aType, aColumnWidth);
		}
		
		protected virtual void AddColumn(	 DataTable aDataTable
										,DataGridTableStyle aDataGridTableStyle
										, string aColumnName
										, Type aType
										, int aColumnWidth
										)
		{
            aDataTable.Columns.Add(aColumnName, aType);


            DataGridColumnStyle		columnStyle;
            int						defaultColumnWidth;
            // Defaults apply when aColumnWidth is 0 or less: bool gets 100, DateTime gets 120 with
            // the "g" short date and time format, int gets 60, Image gets 16 with an empty header
            // and a DxImageColumn, and anything else gets 250. Example: AddColumn("Nombre") passes
            // string and 0, so it gets a text column 250 pixels wide.
            if (aType == typeof(bool))
            {
                columnStyle = new DataGridBoolColumn();
                columnStyle.HeaderText = aColumnName;
                defaultColumnWidth = 100;
            }
            else if (aType == typeof(DateTime))
            {
                columnStyle = new DataGridTextBoxColumn();
                columnStyle.HeaderText = aColumnName;
                ((DataGridTextBoxColumn)columnStyle).Format = "g";
                columnStyle.Alignment = HorizontalAlignment.Left;
                defaultColumnWidth = 120;
            }
            else if (aType == typeof(int))
            {
                columnStyle = new DataGridTextBoxColumn();
                columnStyle.HeaderText = aColumnName;
                columnStyle.Alignment = HorizontalAlignment.Left;
                defaultColumnWidth = 60;
            }
            else if (aType == typeof(System.Drawing.Image))
            {
                columnStyle = new DxImageColumn();
                columnStyle.HeaderText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                defaultColumnWidth = 16;
            }
            else
            {
                columnStyle = new DataGridTextBoxColumn();
                columnStyle.MappingName = aColumnName;
                columnStyle.HeaderText = aColumnName;
                defaultColumnWidth = 250;
            }

            columnStyle.MappingName = aColumnName;
            columnStyle.Width = (aColumnWidth <= 0) ? defaultColumnWidth : aColumnWidth;
			aDataGridTableStyle.GridColumnStyles.Add(columnStyle);
		}
		
		public void AddColumn(	string aColumnName)
		{
			AddColumn(aColumnName, typeof(string), 0);
		}
		
		public DataColumnCollection Columns
		{
			get
			{
				return mDataTable.Columns;
			}
		}
		
		public int ColumnsCount
		{
			get
			{
				return mDataTable.Columns.Count;
			}
		}
		#endregion
		
		#region DataRow Members
		public virtual void AddRow(	 object aTag
									,object[] aValues
								  )
		{
			// Values fill the columns in order. A null or duplicate tag makes the first
			// Hashtable.Add throw after the row is already in the table.
			DataRow dataRow = mDataTable.Rows.Add(aValues);
			
			mRowsByTagHashtable.Add(aTag, dataRow);
			mTagsByRowsHashtable.Add(dataRow, aTag);
		}
		
		public virtual void UpdateRowByTag(		object aTag
												,object[] aValues
												)
		{
			// An unknown tag yields null here, and the Remove below then throws. Values are
			// written by position from column 0, so fewer values leave the later columns as they
			// were, and more values than columns throw.
			DataRow dataRow = (DataRow)mRowsByTagHashtable[aTag];
			
			mTagsByRowsHashtable.Remove(dataRow);
			int columnsCount = aValues.Length;
			
			for(int columnIndex = 0; columnIndex < columnsCount; columnIndex++)
			{
				dataRow[columnIndex] = aValues[columnIndex];
			}
			
			mTagsByRowsHashtable.Add(dataRow, aTag);
		}
		
		public virtual void RemoveRowByTag(		object aTag)
		{
			DataRow dataRow = (DataRow)mRowsByTagHashtable[aTag];
			
			mRowsByTagHashtable.Remove(aTag);
			mTagsByRowsHashtable.Remove(dataRow);
			
			mDataTable.Rows.Remove(dataRow);
		}
				
		public DataRowCollection Rows
		{
			get
			{
				return mDataTable.Rows;
			}
		}
		
		public int RowsCount
		{
			get
			{
				return mDataTable.Rows.Count;
			}
		}
		#endregion
		
		#region Remove members
		public virtual void Clear()
		{
			mRowsByTagHashtable.Clear();
			mTagsByRowsHashtable.Clear();
			
			// DataTable.Clear removes rows only, so the DataColumns stay and adding a column with
			// an existing name afterwards throws; column and table styles are dropped, so Apply
			// must run again.
			mDataTable.Clear();
			mDataGridTableStyle.GridColumnStyles.Clear();
			
			TableStyles.Clear();
		}
		#endregion
		
		#region Other methods
		public virtual ArrayList GetSelectedData()
		{
			ArrayList list = new ArrayList();
			// Walks the bound view rather than the table, so positions follow the grid's sort
			// order and match IsSelected(i); Apply must already have bound the table so the list
			// is a DataView.
			CurrencyManager currency = (CurrencyManager)this.BindingContext[DataSource, DataMember];
			DataView view = (DataView) currency.List;
			for (int i=0; i< view.Count; i++)
			{
				if(IsSelected(i))
				{
					DataRow row = view[i].Row;
					// Rows that were not added through AddRow have no tag and contribute null.
					object identifier = mTagsByRowsHashtable[row];
					list.Add(identifier);
				}
			}
			return list;
		}
		
		public virtual ArrayList GetSelectedRows()
		{
			ArrayList list = new ArrayList();
			CurrencyManager currency = (CurrencyManager)this.BindingContext[DataSource, DataMember];
			DataView view = (DataView) currency.List;
			for (int i=0; i<view.Count; i++)
			{
				if(IsSelected(i))
				{
					DataRow row = view[i].Row;
					list.Add(row);
				}
			}
			return list;
		}
		
		protected override void OnDoubleClick(EventArgs aEvent)
		{
			base.OnDoubleClick (aEvent);
			
			ArrayList dataList = GetSelectedData();
			
			if(dataList != null && dataList.Count > 0 && mAction != null)
			{
				mAction.Execute(this, dataList[0]);
			}
		}
		
		protected override void OnMouseUp(MouseEventArgs aEvent)
		{
			// Right clicks return without calling base, so MouseUp handlers are not raised for
			// them; the click point is in grid coordinates, which DxContextMenu.Show converts to
			// screen ones.
			if(aEvent.Button == MouseButtons.Right)
			{
				DxContextMenu menu = GetContextMenu();
				if(menu != null)
				{
					menu.Show(	this
								,new Point(	 aEvent.X
											,aEvent.Y
										  )
							 );
				}
				
				return;
			}
			
			base.OnMouseUp (aEvent);
		}
		
		protected override void OnCurrentCellChanged(	EventArgs e)
		{
			base.OnCurrentCellChanged (e);
			// Selecting the whole row of the current cell makes a single cell click count as a row
			// selection for GetSelectedData and OnDoubleClick.
			Select(CurrentCell.RowNumber);
			CurrentRowIndex = CurrentCell.RowNumber;
		}
		
		protected virtual DxContextMenu GetContextMenu()
		{
			return null;
		}
		#endregion
	}
}
