/*
 * Adds one or more detail tables to the base data grid, each hung off the master table by data
 * relations so the grid can navigate from a master row into its child rows. Each child table lives
 * in four parallel lists (table, tag-to-row map, row-to-tag map, column style) that share one
 * index. Its relations are stored by table name, so they can be taken out of the data set and put
 * back. Callers add child tables, columns and relations, then call Apply to register styles and
 * bind. Selection queries then return caller tags or rows for whichever table is shown.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;

namespace Minevan.Core.UI
{
	public class DxMasterDetailDataGrid : DxDataGrid
	{
		/// <summary>
		/// Default child table, created by the constructor; it and the other single-table fields
		/// here are the same objects as entry 0 of the parallel lists, and the members without a
		/// table name or index work on them.
		/// </summary>
		protected DataTable mChildDataTable;
		/// <summary>
		/// Maps each caller tag to the DataRow added for it; with the reverse map below it lets
		/// rows be found by tag and tags by row.
		/// </summary>
		protected Hashtable mChildRowsByTagHashtable;
		protected Hashtable mChildTagsByRowsHashtable;
		protected DataGridTableStyle mChildDataGridTableStyle;

		/// <summary>
		/// Parallel lists: index i in each of the four refers to the same child table, so every new
		/// child table must be appended to all four.
		/// </summary>
		protected ArrayList mChildDataTables;
		protected ArrayList mChildRowsByTagHashtables;
		protected ArrayList mChildTagsByRowsHashtables;
		protected ArrayList mChildDataGridTableStyles;

		/// <summary>
		/// Child table name to an ArrayList of the DataRelations created for that table, kept even
		/// while they are removed from the data set.
		/// </summary>
		protected Hashtable mRelationsHashtable;

		/// <summary>
		/// When true, a mouse-up over a cell selects that cell's row; false after construction.
		/// </summary>
		protected bool mFullRowSelection;

		protected DataTable GetChildDataTable(int i)
		{
			return (DataTable)mChildDataTables[i];
		}

		/// <summary>
		/// Returns the first child table whose name matches exactly (case-sensitive String.Equals),
		/// or null if none does.
		/// </summary>
		protected DataTable GetChildDataTable(string aTableName)
		{
			for (int i = 0; i < mChildDataTables.Count; i++) {
				if (GetChildDataTable(i).TableName.Equals(aTableName)) {
					return GetChildDataTable(i);
				}
			}
			return null;
		}

		/// <summary>
		/// Index into the four parallel lists for the named table, or -1 if no child table has that
		/// name.
		/// </summary>
		protected int GetTableIndexForTableName(string aTableName)
		{
			for (int i = 0; i < mChildDataTables.Count; i++) {
				if (GetChildDataTable(i).TableName.Equals(aTableName)) {
					return i;
				}
			}
			return -1;
		}

		protected Hashtable GetChildRowsByTagHashtable(int i)
		{
			return (Hashtable)mChildRowsByTagHashtables[i];
		}

		/// <summary>
		/// Like the other name lookups, scans the child tables by name and reads the parallel list
		/// at the matching index; an unknown name gives null.
		/// </summary>
		protected Hashtable GetChildRowsByTagHashtable(string aTableName)
		{
			for (int i = 0; i < mChildDataTables.Count; i++) {
				if (GetChildDataTable(i).TableName.Equals(aTableName)) {
					return GetChildRowsByTagHashtable(i);
				}
			}
			return null;
		}

		protected Hashtable GetChildTagsByRowsHashtable(int i)
		{
			return (Hashtable)mChildTagsByRowsHashtables[i];
		}

		protected Hashtable GetChildTagsByRowsHashtable(string aTableName)
		{
			for (int i = 0; i < mChildDataTables.Count; i++) {
				if (GetChildDataTable(i).TableName.Equals(aTableName)) {
					return GetChildTagsByRowsHashtable(i);
				}
			}
			return null;
		}

		protected DataGridTableStyle GetChildDataGridTableStyle(int i)
		{
			return (DataGridTableStyle)mChildDataGridTableStyles[i];
		}

		protected DataGridTableStyle GetChildDataGridTableStyle(string aTableName)
		{
			for (int i = 0; i < mChildDataTables.Count; i++) {
				if (GetChildDataTable(i).TableName.Equals(aTableName)) {
					return GetChildDataGridTableStyle(i);
				}
			}
			return null;
		}

		public bool FullRowSelection {
			get	{ return mFullRowSelection; }
			set	{ mFullRowSelection = value; }
		}

		/// <summary>
		/// Builds child table 0, named "ChildDataTable", adds it to the base data set, and seeds
		/// every parallel list and the relation map with it, so index 0 and that name are taken
		/// from the start.
		/// </summary>
		public DxMasterDetailDataGrid(DxForm aContainerForm) : base(aContainerForm)
		{
			mFullRowSelection = false;
			mChildDataTable = new DataTable("ChildDataTable");
			mChildDataGridTableStyle = new DataGridTableStyle();
			mChildDataGridTableStyle.MappingName = "ChildDataTable";
			mChildRowsByTagHashtable = new Hashtable();
			mChildTagsByRowsHashtable = new Hashtable();
			mDataSet.Tables.Add(mChildDataTable);
			mRelationsHashtable = new Hashtable();
			mChildDataTables = new ArrayList();
			mChildDataTables.Add(mChildDataTable);
			mChildRowsByTagHashtables = new ArrayList();
			mChildRowsByTagHashtables.Add(mChildRowsByTagHashtable);
			mChildTagsByRowsHashtables = new ArrayList();
			mChildTagsByRowsHashtables.Add(mChildTagsByRowsHashtable);
			mChildDataGridTableStyles = new ArrayList();
			mChildDataGridTableStyles.Add(mChildDataGridTableStyle);
			mRelationsHashtable.Add("ChildDataTable", new ArrayList());
			InitMasterDetailGrid();
			// Mouse-up drives full-row selection; see MouseUpEvent.
			MouseUp += new MouseEventHandler(MouseUpEvent);
		}

		/// <summary>
		/// Shows headers on the default child style and lets the grid follow relations into child
		/// rows, with the parent-rows bar hidden.
		/// </summary>
		protected void InitMasterDetailGrid()
		{
			mChildDataGridTableStyle.ColumnHeadersVisible = true;
			mChildDataGridTableStyle.RowHeadersVisible = true;
			AllowNavigation = true;
			ParentRowsVisible = false;
		}

		protected void InitMasterDetailGridForChild(int aChildTableIndex)
		{
			GetChildDataGridTableStyle(aChildTableIndex).ColumnHeadersVisible = true;
			GetChildDataGridTableStyle(aChildTableIndex).RowHeadersVisible = true;
		}

		/// <summary>
		/// Sets headers on every child table with that name, not only the first match.
		/// </summary>
		protected void InitMasterDetailGridForChild(string aChildTableName)
		{
			for (int i = 0; i < mChildDataTables.Count; i++) {
				if (GetChildDataTable(i).TableName.Equals(aChildTableName)) {
					GetChildDataGridTableStyle(i).ColumnHeadersVisible = true;
					GetChildDataGridTableStyle(i).RowHeadersVisible = true;
				}
			}
		}

		protected void InitMasterDetailGridForChildren()
		{
			foreach (DataGridTableStyle tStyle in mChildDataGridTableStyles) {
				tStyle.ColumnHeadersVisible = true;
				tStyle.RowHeadersVisible = true;
			}
		}

		/// <summary>
		/// Registers the master style, then every child style, and binds to the data member
		/// "mDataTable" of the data set. A child table added after this call gets no style until
		/// AddTableStyleFromChild or AddTableStylesFromChildren registers it.
		/// </summary>
		public override void Apply()
		{
			CaptionVisible = true;
			TableStyles.Add(mDataGridTableStyle);
			foreach (DataGridTableStyle tStyle in mChildDataGridTableStyles) {
				TableStyles.Add(tStyle);
			}
			SetDataBinding(mDataSet, "mDataTable");
		}

		public void AddTableStyleFromChild(int i)
		{
			TableStyles.Add(GetChildDataGridTableStyle(i));
		}

		public void AddTableStylesFromChildren()
		{
			foreach (DataGridTableStyle tStyle in mChildDataGridTableStyles) {
				TableStyles.Add(tStyle);
			}
		}

		/// <summary>
		/// Appends a new child table at the next index of all four lists, adds it to the data set
		/// and gives it an empty relation list. The name must be new, including against
		/// "ChildDataTable", because both the data set and the relation map key on it.
		/// </summary>
		public void AddChildTable(string aChildTableName)
		{
			DataTable tNewChildTable = new DataTable(aChildTableName);
			DataGridTableStyle tNewChildTableStyle = new DataGridTableStyle();
			tNewChildTableStyle.MappingName = aChildTableName;
			Hashtable tNewRowsByTagHashtable = new Hashtable();
			Hashtable tNewTagsByRowsHashtable = new Hashtable();
			mChildDataTables.Add(tNewChildTable);
			mChildDataGridTableStyles.Add(tNewChildTableStyle);
			mChildRowsByTagHashtables.Add(tNewRowsByTagHashtable);
			mChildTagsByRowsHashtables.Add(tNewTagsByRowsHashtable);
			mDataSet.Tables.Add(tNewChildTable);
			mRelationsHashtable.Add(aChildTableName, new ArrayList());
			InitMasterDetailGridForChild(aChildTableName);
		}

		/// <summary>
		/// Column adders address the default table, a table by index, or a table by name; the short
		/// forms further down add a string column with width 0.
		/// </summary>
		public void AddChildTableColumn(string aColumnName, Type aType, int aColumnWidth)
		{
			AddColumn(mChildDataTable, mChildDataGridTableStyle, aColumnName, aType, aColumnWidth);
		}

		public void AddChildTableColumn(int aChildTableIndex, string aColumnName, Type aType, int aColumnWidth)
		{
			AddColumn(GetChildDataTable(aChildTableIndex), GetChildDataGridTableStyle(aChildTableIndex), aColumnName, aType, aColumnWidth);
		}

		public void AddChildTableColumn(string aChildTableName, string aColumnName, Type aType, int aColumnWidth)
		{
			AddColumn(GetChildDataTable(aChildTableName), GetChildDataGridTableStyle(aChildTableName), aColumnName, aType, aColumnWidth);
		}

		/// <summary>
		/// Links master columns (looked up by name in mDataTable) to columns of the default child
		/// table, pairing them in array order. Both column sets must already exist and the arrays
		/// must be the same length. Adding the relation to the data set also sets up its unique and
		/// foreign-key constraints.
		/// </summary>
		public void AddDataRelation(string aRelationName, string[] aParentColumnNames, string[] aChildColumnNames)
		{
			DataColumn[] tParentColumns = new DataColumn[aParentColumnNames.Length];
			DataColumn[] tChildColumns = new DataColumn[aChildColumnNames.Length];
			string tColumnName;
			int i;
			for (i = 0; i < aParentColumnNames.Length; i++) {
				tColumnName = aParentColumnNames[i];
				tParentColumns[i] = mDataTable.Columns[tColumnName];
			}
			for (i = 0; i < aChildColumnNames.Length; i++) {
				tColumnName = aChildColumnNames[i];
				tChildColumns[i] = mChildDataTable.Columns[tColumnName];
			}
			DataRelation tRelation = new DataRelation(aRelationName, tParentColumns, tChildColumns);
			((ArrayList)mRelationsHashtable["ChildDataTable"]).Add(tRelation);
			mDataSet.Relations.Add(tRelation);
		}

		/// <summary>
		/// Same as above for the child table at aChildTableIndex; the relation is stored under that
		/// table's name.
		/// </summary>
		public void AddDataRelation(string aRelationName, string[] aParentColumnNames, string[] aChildColumnNames, int aChildTableIndex)
		{
			DataColumn[] tParentColumns = new DataColumn[aParentColumnNames.Length];
			DataColumn[] tChildColumns = new DataColumn[aChildColumnNames.Length];
			string tColumnName;
			int i;
			for (i = 0; i < aParentColumnNames.Length; i++) {
				tColumnName = aParentColumnNames[i];
				tParentColumns[i] = mDataTable.Columns[tColumnName];
			}
			for (i = 0; i < aChildColumnNames.Length; i++) {
				tColumnName = aChildColumnNames[i];
				tChildColumns[i] = GetChildDataTable(aChildTableIndex).Columns[tColumnName];
			}
			DataRelation tRelation = new DataRelation(aRelationName, tParentColumns, tChildColumns);
			((ArrayList)mRelationsHashtable[((DataTable)mChildDataTables[aChildTableIndex]).TableName]).Add(tRelation);
			mDataSet.Relations.Add(tRelation);
		}

		/// <summary>
		/// Same for the child table with that name, which must exist, since GetChildDataTable gives
		/// null for an unknown name.
		/// </summary>
		public void AddDataRelation(string aRelationName, string[] aParentColumnNames, string[] aChildColumnNames, string aChildTableName)
		{
			DataColumn[] tParentColumns = new DataColumn[aParentColumnNames.Length];
			DataColumn[] tChildColumns = new DataColumn[aChildColumnNames.Length];
			string tColumnName;
			int i;
			for (i = 0; i < aParentColumnNames.Length; i++) {
				tColumnName = aParentColumnNames[i];
				tParentColumns[i] = mDataTable.Columns[tColumnName];
			}
			for (i = 0; i < aChildColumnNames.Length; i++) {
				tColumnName = aChildColumnNames[i];
				tChildColumns[i] = GetChildDataTable(aChildTableName).Columns[tColumnName];
			}
			DataRelation tRelation = new DataRelation(aRelationName, tParentColumns, tChildColumns);
			((ArrayList)mRelationsHashtable[aChildTableName]).Add(tRelation);
			mDataSet.Relations.Add(tRelation);
		}

		/// <summary>
		/// Re-adds a child table's stored relations to the data set, skipping any already there, so
		/// repeated calls never add one twice; an unknown name does nothing.
		/// </summary>
		public void AddRelationsForChildTableName(string aChildTableName)
		{
			ArrayList tRelations = (ArrayList)mRelationsHashtable[aChildTableName];
			if (tRelations == null) {
				return;
			}
			foreach (DataRelation tRelation in tRelations) {
				if (mDataSet.Relations.IndexOf(tRelation) < 0) {
					mDataSet.Relations.Add(tRelation);
				}
			}
		}

		/// <summary>
		/// Looks up the table's name from the index first, so the index must lie within the child
		/// list.
		/// </summary>
		public void AddRelationsForChildTableIndex(int aChildTableIndex)
		{
			ArrayList tRelations = (ArrayList)mRelationsHashtable[((DataTable)mChildDataTables[aChildTableIndex]).TableName];
			if (tRelations == null) {
				return;
			}
			foreach (DataRelation tRelation in tRelations) {
				if (mDataSet.Relations.IndexOf(tRelation) < 0) {
					mDataSet.Relations.Add(tRelation);
				}
			}
		}

		/// <summary>
		/// Takes the stored relations out of the data set but keeps them in the map for a later
		/// AddRelations call.
		/// </summary>
		public void RemoveRelationsForChildTableName(string aChildTableName)
		{
			ArrayList tRelations = (ArrayList)mRelationsHashtable[aChildTableName];
			if (tRelations == null) {
				return;
			}
			foreach (DataRelation tRelation in tRelations) {
				mDataSet.Relations.Remove(tRelation);
			}
		}

		public void RemoveRelationsForChildTableIndex(int aChildTableIndex)
		{
			ArrayList tRelations = (ArrayList)mRelationsHashtable[((DataTable)mChildDataTables[aChildTableIndex]).TableName];
			if (tRelations == null) {
				return;
			}
			foreach (DataRelation tRelation in tRelations) {
				mDataSet.Relations.Remove(tRelation);
			}
		}

		public void AddChildTableColumn(string aColumnName)
		{
			AddChildTableColumn(aColumnName, typeof(string), 0);
		}

		public void AddChildTableColumn(string aColumnName, int ChildTableIndex)
		{
			AddChildTableColumn(ChildTableIndex, aColumnName, typeof(string), 0);
		}

		public void AddChildTableColumn(string aColumnName, string aChildTableName)
		{
			AddChildTableColumn(aChildTableName, aColumnName, typeof(string), 0);
		}

		/// <summary>
		/// Columns, column count, rows and row count are each offered as a property for the default
		/// table and as methods for a table by index or name.
		/// </summary>
		public DataColumnCollection ChildTableColumns {
			get { return mChildDataTable.Columns; }
		}

		public DataColumnCollection GetChildTableColumns(int aChildTableIndex)
		{
			return GetChildDataTable(aChildTableIndex).Columns;
		}

		public DataColumnCollection GetChildTableColumns(string aChildTableName)
		{
			return GetChildDataTable(aChildTableName).Columns;
		}

		public int ChildTableColumnsCount {
			get	{ return mChildDataTable.Columns.Count; }
		}

		public int GetChildTableColumnsCount(int aChildTableIndex)
		{
			return GetChildDataTable(aChildTableIndex).Columns.Count;
		}

		public int GetChildTableColumnsCount(string aChildTableName)
		{
			return GetChildDataTable(aChildTableName).Columns.Count;
		}

		/// <summary>
		/// Adds aValues as a new row in column order and links it to aTag in both maps. A tag
		/// already present leaves the table unchanged without error, so the first values for a tag
		/// are kept; a null tag throws from Hashtable.
		/// </summary>
		public virtual void AddChildTableRow(object aTag, object[] aValues)
		{
			if (!mChildRowsByTagHashtable.ContainsKey(aTag)) {
				DataRow tRow = mChildDataTable.Rows.Add(aValues);
				mChildRowsByTagHashtable.Add(aTag, tRow);
				mChildTagsByRowsHashtable.Add(tRow, aTag);
			}
		}

		public virtual void AddChildTableRow(int aChildTableIndex, object aTag, object[] aValues)
		{
			if (!GetChildRowsByTagHashtable(aChildTableIndex).ContainsKey(aTag)) {
				DataRow tRow = GetChildDataTable(aChildTableIndex).Rows.Add(aValues);
				GetChildRowsByTagHashtable(aChildTableIndex).Add(aTag, tRow);
				GetChildTagsByRowsHashtable(aChildTableIndex).Add(tRow, aTag);
			}
		}

		public virtual void AddChildTableRow(string aChildTableName, object aTag, object[] aValues)
		{
			if (!GetChildRowsByTagHashtable(aChildTableName).ContainsKey(aTag)) {
				DataRow tRow = GetChildDataTable(aChildTableName).Rows.Add(aValues);
				GetChildRowsByTagHashtable(aChildTableName).Add(aTag, tRow);
				GetChildTagsByRowsHashtable(aChildTableName).Add(tRow, aTag);
			}
		}

		/// <summary>
		/// Overwrites the first aValues.Length columns of the row linked to aTag; the tag must have
		/// been added. For example, values {"x", 5} on a three-column row change columns 0 and 1
		/// and leave column 2. The reverse-map entry is removed before the writes and added back
		/// after with the same tag.
		/// </summary>
		public virtual void UpdateChildTableRowByTag(object aTag, object[] aValues)
		{
			DataRow tRow = (DataRow)mChildRowsByTagHashtable[aTag];
			mChildTagsByRowsHashtable.Remove(tRow);
			int tColumnCount = aValues.Length;
			for (int i = 0; i < tColumnCount; i++) {
				tRow[i] = aValues[i];
			}
			mChildTagsByRowsHashtable.Add(tRow, aTag);
		}

		public virtual void UpdateChildTableRowByTag(int aChildTableIndex, object aTag, object[] aValues)
		{
			DataRow tRow = (DataRow)GetChildRowsByTagHashtable(aChildTableIndex)[aTag];
			GetChildTagsByRowsHashtable(aChildTableIndex).Remove(tRow);
			int tColumnCount = aValues.Length;
			for (int i = 0; i < tColumnCount; i++) {
				tRow[i] = aValues[i];
			}
			GetChildTagsByRowsHashtable(aChildTableIndex).Add(tRow, aTag);
		}

		public virtual void UpdateChildTableRowByTag(string aChildTableName, object aTag, object[] aValues)
		{
			DataRow tRow = (DataRow)GetChildRowsByTagHashtable(aChildTableName)[aTag];
			GetChildTagsByRowsHashtable(aChildTableName).Remove(tRow);
			int tColumnCount = aValues.Length;
			for (int i = 0; i < tColumnCount; i++) {
				tRow[i] = aValues[i];
			}
			GetChildTagsByRowsHashtable(aChildTableName).Add(tRow, aTag);
		}

		/// <summary>
		/// Drops both map entries, then removes the row from its table, keeping the maps and the
		/// table in step; the tag must exist.
		/// </summary>
		public virtual void RemoveChildTableRowByTag(object aTag)
		{
			DataRow tRow = (DataRow)mChildRowsByTagHashtable[aTag];
			mChildRowsByTagHashtable.Remove(aTag);
			mChildTagsByRowsHashtable.Remove(tRow);
			mChildDataTable.Rows.Remove(tRow);
		}

		public virtual void RemoveChildTableRowByTag(int aChildTableIndex, object aTag)
		{
			DataRow tRow = (DataRow)GetChildRowsByTagHashtable(aChildTableIndex)[aTag];
			GetChildRowsByTagHashtable(aChildTableIndex).Remove(aTag);
			GetChildTagsByRowsHashtable(aChildTableIndex).Remove(tRow);
			GetChildDataTable(aChildTableIndex).Rows.Remove(tRow);
		}

		public virtual void RemoveChildTableRowByTag(string aChildTableName, object aTag)
		{
			DataRow tRow = (DataRow)GetChildRowsByTagHashtable(aChildTableName)[aTag];
			GetChildRowsByTagHashtable(aChildTableName).Remove(aTag);
			GetChildTagsByRowsHashtable(aChildTableName).Remove(tRow);
			GetChildDataTable(aChildTableName).Rows.Remove(tRow);
		}

		public DataRowCollection ChildTableRows {
			get	{ return mChildDataTable.Rows; }
		}

		public DataRowCollection GetChildTableRows(int aChildTableIndex)
		{
			return GetChildDataTable(aChildTableIndex).Rows;
		}

		public DataRowCollection GetChildTableRows(string aChildTableName)
		{
			return GetChildDataTable(aChildTableName).Rows;
		}

		public int ChildTableRowsCount {
			get { return mChildDataTable.Rows.Count; }
		}

		public int GetChildTableRowsCount(int aChildTableIndex)
		{
			return GetChildDataTable(aChildTableIndex).Rows.Count;
		}
	
		public int GetChildTableRowsCount(string aChildTableName)
		{
			return GetChildDataTable(aChildTableName).Rows.Count;
		}

		/// <summary>
		/// Empties every child map and child table and removes the column styles of every child
		/// style, then lets the base clear the rest. The child tables and their data columns stay
		/// registered.
		/// </summary>
		public override void Clear()
		{
			foreach (Hashtable tRows in mChildRowsByTagHashtables) {
				tRows.Clear();
			}
			foreach (Hashtable tTags in mChildTagsByRowsHashtables) {
				tTags.Clear();
			}
			foreach (DataTable tTable in mChildDataTables) {
				tTable.Clear();
			}
			foreach (DataGridTableStyle tStyle in mChildDataGridTableStyles) {
				tStyle.GridColumnStyles.Clear();
			}
			base.Clear();
		}

		/// <summary>
		/// While the grid shows the master table this defers to the base. After navigating into a
		/// child table it returns the tag of each selected row of the current view, in view order.
		/// </summary>
		public override ArrayList GetSelectedData()
		{
			ArrayList tList = new ArrayList();
			// The currency manager for the current data source and member yields the view the grid
			// is showing now, master or child.
			CurrencyManager tManager = (CurrencyManager)BindingContext[DataSource, DataMember];
			DataView tDataView = (DataView)tManager.List;

			if (tDataView.Table == mDataTable) {
				return base.GetSelectedData ();
			} else {
				for (int i = 0; i < tDataView.Count; i++) {
					if (IsSelected(i)) {
						DataRowView tRowView = (DataRowView)tManager.List[i];
						object tTag;
						// Linear search for the view's row among the child table's rows; the
						// reverse map then gives its tag, so each selected row costs one pass over
						// the table.
						foreach (DataRow tRow in GetChildTableRows(tDataView.Table.TableName)) {
							if (tRow == tRowView.Row) {
								tTag = GetChildTagsByRowsHashtable(tDataView.Table.TableName)[tRow];
								tList.Add(tTag);
								break;
							}
						}
					}
				}
			}
			return tList;
		}

		/// <summary>
		/// Same split as GetSelectedData, but in child mode returns the selected DataRow objects
		/// themselves.
		/// </summary>
		public override ArrayList GetSelectedRows()
		{
			ArrayList tList = new ArrayList();
			CurrencyManager tManager = (CurrencyManager)BindingContext[DataSource, DataMember];
			DataView tDataView = (DataView)tManager.List;

			if (tDataView.Table == mDataTable) {
				return base.GetSelectedRows ();
			} else {
				for (int i = 0; i < tDataView.Count; i++) {
					if (IsSelected(i)) {
						DataRow tRow = ((DataRowView)tManager.List[i]).Row;
						tList.Add(tRow);
					}
				}
			}
			return tList;
		}

		/// <summary>
		/// Forwards the cell change to the base only while the master table is shown; in a child
		/// table the base handling is skipped.
		/// </summary>
		protected override void OnCurrentCellChanged(EventArgs e)
		{
			DataGridCell tCell = CurrentCell;
			CurrencyManager tManager = (CurrencyManager)BindingContext[DataSource, DataMember];
			DataView tDataView = (DataView)tManager.List;

			if (tDataView.Table == mDataTable) {
				base.OnCurrentCellChanged (e);
			}
		}

		/// <summary>
		/// With FullRowSelection on, a mouse-up over a data cell selects that cell's row; a hit on
		/// headers or empty space does nothing.
		/// </summary>
		private void MouseUpEvent(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!FullRowSelection) {
				return;
			}

			System.Windows.Forms.DataGrid.HitTestInfo tHTI = HitTest(e.X, e.Y);

			if (tHTI.Type == HitTestType.Cell) {
				Select(tHTI.Row);
			}
		}

	}
}
