/*
 * Shows the cube's extra name/value parameters in a two-column list and lets the user add or
 * remove rows. The list is filled once from mCubeModel.Parameters when the page is built. After
 * that, edits change only the list view, never the model's table. The Parameters property rebuilds
 * a Hashtable from the rows as they currently stand, so callers read it after editing is done.
 * Changes in selection call UpdateButtons, which decides whether Eliminar is available.
 */
using System;
using System.Collections;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.CubeProperties
{
	public class SgClCubeParamsTabPage: DxIDETabPage
	{
		/// <summary>
		/// Read once in InitControl to seed the list; this page never writes back to it.
		/// </summary>
		protected SgCubeModel mCubeModel;
		
		protected DxListView mParameterListView;

		protected DxButton mAddParameterButton;
		protected DxButton mRemoveParameterButton;
	
		
		public SgClCubeParamsTabPage( DxIDETabControl aTabControl, SgCubeModel aModel ) : base( aTabControl )
		{
			mCubeModel = aModel;

			InitControl();
		}
		#region Initialization
		private void InitControl()
		{
			Title = "Propiedades adicionales";

			mParameterListView = new DxListView( ContainerForm );
			mParameterListView.Left = 8;
			mParameterListView.Top = 16;
			mParameterListView.Width = 300;
			mParameterListView.Height = 250;
			mParameterListView.View = System.Windows.Forms.View.Details;
			mParameterListView.AllowColumnReorder = false;
			mParameterListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			mParameterListView.SelectedIndexChanged +=new EventHandler(ProcessParameterListViewSelectedIndexChanged);
			Controls.Add( mParameterListView );
			
			// Column widths 123 + 173 = 296 fit inside the 300-pixel list. Column 0 holds the
			// name, which item.Text returns, and column 1 holds the value, read back as
			// SubItems[1].
			mParameterListView.Columns.Add( "Nombre", 123, System.Windows.Forms.HorizontalAlignment.Left );
			mParameterListView.Columns.Add( "Valor", 173, System.Windows.Forms.HorizontalAlignment.Left );

			// Each value is cast to string, so a non-string value throws InvalidCastException.
			// Hashtable key order is undefined, so the rows need not follow the order the entries
			// were inserted.
			Hashtable parameters = mCubeModel.Parameters;
			foreach( string key in parameters.Keys )
				mParameterListView.AddItem( new System.Windows.Forms.ListViewItem( new string[] {key, (string)parameters[key]} ) );


			mAddParameterButton = new DxButton( ContainerForm );
			mAddParameterButton.Left = 314;
			mAddParameterButton.Top = 16;
			mAddParameterButton.Text = "Agregar";
			mAddParameterButton.Click += new EventHandler( ProcessAddParameterButtonClick );
			Controls.Add( mAddParameterButton );

			mRemoveParameterButton = new DxButton( ContainerForm );
			mRemoveParameterButton.Left = 314;
			mRemoveParameterButton.Top = mAddParameterButton.Top + 32;
			mRemoveParameterButton.Text = "Eliminar";
			mRemoveParameterButton.Enabled = false;
			mRemoveParameterButton.Click += new EventHandler( ProcessRemoveParameterButtonClick );
			Controls.Add( mRemoveParameterButton );


		}
		#endregion
		
		/// <summary>
		/// Collects a name and a value through a modal DxParameterForm. A row is appended only when
		/// OK was pressed and the name is new.
		/// </summary>
		protected void ProcessAddParameterButtonClick( object aSource, EventArgs aEvent )
		{
			ArrayList mParams = new ArrayList();
			
			DxTextBox paramName = new DxTextBox( ContainerForm );
			paramName.Name = "Nombre";
			paramName.Mandatory = true;
			paramName.AllowCertainChars = false;
			mParams.Add( paramName );
			
			DxTextBox paramValue = new DxTextBox( ContainerForm );
			paramValue.Name = "Valor";
			paramValue.Mandatory = true;
			paramName.AllowCertainChars = false;
			mParams.Add( paramValue );
			
			DxParameterForm parameterForm = new DxParameterForm( mParams );
			parameterForm.ShowDialog( this );
			if( !parameterForm.OkPressed )
				return;

			string name = paramName.Text;

			// The comparison against each row's first column is exact and case-sensitive, so
			// "Tasa" and "tasa" can both be added.
			int count = mParameterListView.Items.Count;
			for( int i = 0; i < count; i++ )
			{
				if( name == mParameterListView.Items[i].Text )
				{
					System.Windows.Forms.MessageBox.Show( ContainerForm, "Parámetro ya existente", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
					return;
				}
			}
			mParameterListView.AddItem( new System.Windows.Forms.ListViewItem( new string[] {name, paramValue.Text} ) );
			
		}
		
		/// <summary>
		/// Selects the row that moved into the removed row's place, or else the new last row. With
		/// 3 rows, removing index 2 leaves 2, and Math.Min(2, 1) selects index 1. Removing the only
		/// row gives -1, and nothing is selected.
		/// </summary>
		protected void ProcessRemoveParameterButtonClick( object aSource, EventArgs aEvent )
		{
			if( mParameterListView.SelectedItems.Count == 0 )
				return;

			System.Windows.Forms.ListViewItem selectedItem = mParameterListView.SelectedItems[0];
			int index = selectedItem.Index;
			mParameterListView.RemoveItem( selectedItem );
			index = Math.Min( index, mParameterListView.Items.Count - 1 );
			if( index >= 0 )
				mParameterListView.Items[index].Selected = true;
		}
		
		protected void ProcessParameterListViewSelectedIndexChanged( object aSource, EventArgs aEvent )
		{
			UpdateButtons();
		}

		public DxListView ParameterListView
		{
			get{return mParameterListView;}
		}
		public Hashtable Parameters
		{
			get
			{
				// Hashtable.Add throws on a repeated key. The duplicate check in the add handler
				// keeps names added there unique.
				Hashtable result = new Hashtable();

				foreach( System.Windows.Forms.ListViewItem item in mParameterListView.Items )
					result.Add( item.Text, item.SubItems[1].Text );

				return result;
			}
		}
		protected void UpdateButtons()
		{

			// An empty list cannot have a selection, so Eliminar is turned off straight away.
			if( mParameterListView.Items.Count == 0 )
			{
				mRemoveParameterButton.Enabled = false;
				return;
			}

			mRemoveParameterButton.Enabled = (mParameterListView.SelectedItems.Count > 0);

		}
	}
}
