using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.CubeProperties
{
	/// <summary>
	/// Summary description for SgClCubeFactsTabPage.
	/// </summary>
	public class SgClCubeFactsTabPage : DxIDETabPage
	{
		#region Atributos
		/// <summary>
		/// El cubo que se está modificando
		/// </summary>
		protected SgCubeModel mCubeModel;

		/// <summary>
		/// Lista de los hechos que tiene el cubo
		/// </summary>
		protected DxListView mFactListView;

		/// <summary>
		/// Botón de añadir un hecho
		/// </summary>
		protected DxButton mAddFactButton;

		/// <summary>
		/// Botón de eliminar un hecho
		/// </summary>
		protected DxButton mRemoveFactButton;

		/// <summary>
		/// Botón de modificar un hecho
		/// </summary>
		protected DxButton mModifyFactButton;


		/// <summary>
		/// Descripcion del hecho selecionado
		/// </summary>
		protected DxGroupBox mDescriptionGroupBox;

		/// <summary>
		/// Descripcion del hecho selecionado
		/// </summary>
		protected DxTextArea mDescriptionTextArea;
		#endregion

		#region Constructores
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aTabControl">Su contenedor</param>
		/// <param name="aModel">El modelo donde añadir los hechos</param>
		public SgClCubeFactsTabPage( DxIDETabControl aTabControl, SgCubeModel aModel ) : base( aTabControl )
		{
			mCubeModel = aModel;
			InitControl();
		}
		#endregion

		#region Inicialización
		/// <summary>
		/// Crea de inicializa los objetos de esta pestaña
		/// </summary>
		private void InitControl()
		{
			Title = "Hechos";

			mFactListView = new DxListView( ContainerForm );
			mFactListView.Left = 8;
			mFactListView.Top = 16;
			mFactListView.Width = 350;
			// Single selection only: every handler reads just SelectedItems[0].
			mFactListView.MultiSelect = false;
			mFactListView.Height = 155;
			mFactListView.View = View.Details;
			mFactListView.AllowColumnReorder = false;
			mFactListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			mFactListView.SelectedIndexChanged += new EventHandler( ProcessSourceListViewSelectedIndexChanged );
			Controls.Add( mFactListView );

			// The one column is 346 pixels wide, 4 less than the 350-pixel list, so it fits inside
			// the list.
			mFactListView.Columns.Add( "Hecho", 346, HorizontalAlignment.Left );


			mAddFactButton = new DxButton( ContainerForm );
			// The buttons form a column 5 pixels right of the list, at 8 + 350 + 5 = 363, stacked
			// at tops 16, 48 and 80.
			mAddFactButton.Left = mFactListView.Left + mFactListView.Width + 5;
			mAddFactButton.Top = 16;
			mAddFactButton.Text = "Agregar";
			mAddFactButton.Click += new EventHandler( ProcessAddFactButtonClick );
			Controls.Add( mAddFactButton );

			mRemoveFactButton = new DxButton( ContainerForm );
			mRemoveFactButton.Left = mAddFactButton.Left;
			mRemoveFactButton.Top = 48;
			mRemoveFactButton.Text = "Eliminar";
			// Remove and Modify start disabled. UpdateButtons enables them only while a row is
			// selected.
			mRemoveFactButton.Enabled = false;
			mRemoveFactButton.Click += new EventHandler( ProcessRemoveFactButtonClick );
			Controls.Add( mRemoveFactButton );

			mModifyFactButton = new DxButton( ContainerForm );
			mModifyFactButton.Left = mAddFactButton.Left;
			mModifyFactButton.Top = 80;
			mModifyFactButton.Text = "Modificar";
			mModifyFactButton.Enabled = false;
			mModifyFactButton.Click += new EventHandler( ProcessModifyFactButtonClick );
			Controls.Add( mModifyFactButton );



			mDescriptionGroupBox = new DxGroupBox( ContainerForm );
			mDescriptionGroupBox.Text = "Descripción";
			mDescriptionGroupBox.Dock = DockStyle.Bottom;

			mDescriptionTextArea = new DxTextArea( ContainerForm );
			mDescriptionTextArea.Dock = DockStyle.Fill;
			// Every key press is swallowed, so the description area only shows what
			// LoadDescription writes.
			mDescriptionTextArea.KeyPress += new KeyPressEventHandler( TextAreaKeyCancel );

			mDescriptionGroupBox.Controls.Add( mDescriptionTextArea );

			Controls.Add( mDescriptionGroupBox );
		}
		#endregion

		#region Propiedades
		/// <summary>
		/// Obtiene la lista de hechos que se muestra en la ventana
		/// </summary>
		public DxListView FactListView
		{
			get { return mFactListView; }
		}

		/// <summary>
		/// Obtiene la lista con los facts
		/// </summary>
		public ArrayList FactsList
		{
			// Builds a new list on each read, in row order, holding the SgFactModel objects kept
			// in each row's Tag. With no rows it returns an empty list, never null.
			get
			{
				ArrayList list = new ArrayList();
				foreach( ListViewItem item in mFactListView.Items )
				{
					list.Add( item.Tag );
				}
				return list;
			}
		}
		#endregion

		#region Eventos
		/// <summary>
		/// Se ha pulsado el botón de modificar un hecho
		/// </summary>
		private void ProcessModifyFactButtonClick( object sender, EventArgs e )
		{
			// With nothing selected there is no fact to edit.
			if( mFactListView.SelectedItems.Count == 0 )
				return;

			ListViewItem selectedItem = mFactListView.SelectedItems[0];

			int initialIndex = selectedItem.Index;

			SgFactModel selectedFactModel = (SgFactModel)selectedItem.Tag;


			// The dialog fields are prefilled with the selected fact's current name, type,
			// aggregation and notes.
			ArrayList list = new ArrayList();
			// 1 - Nombre del hecho
			DxTextBox factTextBox = new DxTextBox( ContainerForm );
			factTextBox.Name = "Hecho";
			factTextBox.Mandatory = true;
			factTextBox.Text = selectedFactModel.Name;
			factTextBox.AllowCertainChars = false;
			list.Add( factTextBox );
			// 2 - Tipo de hecho
			DxComboBox typeComboBox = new DxComboBox( ContainerForm );
			typeComboBox.Name = "Tipo de hecho";
			foreach( SgFactType type in Enum.GetValues( typeof( SgFactType ) ) )
			{
				typeComboBox.Items.Add( type );
			}
			typeComboBox.SelectedItem = selectedFactModel.Type;
			list.Add( typeComboBox );
			// 3 - Tipo de agregación
			DxComboBox aggregationComboBox = new DxComboBox( ContainerForm );
			aggregationComboBox.Name = "Tipo de agregación";
			foreach( SgFactAggregationType aggregationType in Enum.GetValues( typeof( SgFactAggregationType ) ) )
			{
				aggregationComboBox.Items.Add( aggregationType );
			}
			aggregationComboBox.SelectedItem = selectedFactModel.AggregationType;
			list.Add( aggregationComboBox );
			// 4 - Observaciones
			DxTextArea descriptionTextArea = new DxTextArea( ContainerForm );
			descriptionTextArea.Name = "Observaciones";
			descriptionTextArea.Mandatory = false;
			descriptionTextArea.AllowCertainChars = true;
			descriptionTextArea.Text = selectedFactModel.Description;
			list.Add( descriptionTextArea );

			DxParameterForm dialogForm = new DxParameterForm( list );
			dialogForm.ShowDialog(this);

			// Cancelling leaves the fact and its row untouched.
			if( !dialogForm.OkPressed )
				return;

			// A separate model is built from the trimmed input so it can be compared before the
			// selected fact is changed.
			SgFactModel newFactModel = new SgFactModel();

			// Nombre
			newFactModel.Name = factTextBox.Text.Trim();

			// Descripción
			newFactModel.Description = descriptionTextArea.Text.Trim();

			// Tipo de hecho
			newFactModel.Type = (SgFactType)typeComboBox.SelectedItem;

			// Tipo de agregación
			newFactModel.AggregationType = (SgFactAggregationType)aggregationComboBox.SelectedItem;

			// Comprobar que todavía no existe el hecho (el que se ha cambiado no cuenta)
			if( selectedFactModel.Equals( newFactModel ) )
				return;

			SgFactModel factModel;
			int count = mFactListView.Items.Count;
			for( int i = 0; i < count; i++ )
			{
				factModel = (SgFactModel)mFactListView.Items[i].Tag;
				// The reference test skips the fact being edited, so it is not reported as a
				// duplicate of itself. Every other row is checked with SgFactModel.Equals.
				if( factModel != selectedFactModel && newFactModel.Equals( factModel ) )
				{
					MessageBox.Show( ContainerForm, "Hecho ya añadido", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
			}

			// Cambiar los datos del hecho seleccionado

			selectedFactModel.Name = newFactModel.Name;
			// The row text must follow the name, since it is the only column shown.
			selectedItem.Text = newFactModel.Name;
			selectedFactModel.Description = newFactModel.Description;
			selectedFactModel.Type = newFactModel.Type;
			selectedFactModel.AggregationType = newFactModel.AggregationType;

			// Deselecting and reselecting the row raises SelectedIndexChanged, which runs
			// UpdateButtons and reloads the description with the new values.
			initialIndex = selectedItem.Index;
			// Este código es para actualizar bien la ventana
			mFactListView.Items[initialIndex].Selected = false;
			mFactListView.Items[initialIndex].Selected = true;
		}
		// ProcessModifyFactButtonClick( object sender, EventArgs e )

		/// <summary>
		/// Se ha pulsado el botón de añadir un hecho
		/// </summary>
		private void ProcessAddFactButtonClick( object sender, EventArgs e )
		{
			ArrayList list = new ArrayList();
			// 1 - Nombre del hecho
			DxTextBox factTextBox = new DxTextBox( ContainerForm );
			factTextBox.Name = "Hecho";
			factTextBox.Mandatory = true;
			factTextBox.AllowCertainChars = false;
			list.Add( factTextBox );
			// 2 - Tipo de hecho
			DxComboBox typeComboBox = new DxComboBox( ContainerForm );
			typeComboBox.Name = "Tipo de hecho";
			foreach( SgFactType type in Enum.GetValues( typeof( SgFactType ) ) )
			{
				typeComboBox.Items.Add( type );
			}
			// Defaults to the first member of each enum, so SgFactType and SgFactAggregationType
			// need at least one value each.
			typeComboBox.SelectedIndex = 0; // Selecciona el primer tipo de hecho
			list.Add( typeComboBox );
			// 3 - Tipo de agregación
			DxComboBox aggregationComboBox = new DxComboBox( ContainerForm );
			aggregationComboBox.Name = "Tipo de agregación";
			foreach( SgFactAggregationType aggregationType in Enum.GetValues( typeof( SgFactAggregationType ) ) )
			{
				aggregationComboBox.Items.Add( aggregationType );
			}
			// Selecciona la primera función de agregación
			aggregationComboBox.SelectedIndex = 0;
			list.Add( aggregationComboBox );
			// 4 - Observaciones
			DxTextArea descriptionTextArea = new DxTextArea( ContainerForm );
			descriptionTextArea.Name = "Observaciones";
			descriptionTextArea.Mandatory = false;
			descriptionTextArea.AllowCertainChars = true;
			list.Add( descriptionTextArea );

			DxParameterForm dialogForm = new DxParameterForm( list );
			dialogForm.ShowDialog(this);

			if( !dialogForm.OkPressed )
				return;

			SgFactModel newFactModel = new SgFactModel();

			// Nombre
			newFactModel.Name = factTextBox.Text.Trim();

			// Descripción
			newFactModel.Description = descriptionTextArea.Text.Trim();

			// Tipo de hecho
			newFactModel.Type = (SgFactType)typeComboBox.SelectedItem;

			// Tipo de agregación
			newFactModel.AggregationType = (SgFactAggregationType)aggregationComboBox.SelectedItem;

			// Comprobar que todavía no existe el hecho
			SgFactModel factModel;
			int count = mFactListView.Items.Count;
			for( int i = 0; i < count; i++ )
			{
				factModel = (SgFactModel)mFactListView.Items[i].Tag;
				// A new fact equal to any existing row, by SgFactModel.Equals, is refused with an
				// error.
				if( newFactModel.Equals( factModel ) )
				{
					MessageBox.Show( ContainerForm, "Hecho ya añadido", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
					return;
				}
			}

			// Añadir el hecho a la lista
			ListViewItem item = new ListViewItem( new string[] { newFactModel.Name } );
			item.Tag = newFactModel;
			mFactListView.AddItem( item );
			
			// Selecting the last row picks the new fact because AddItem is expected to append. The
			// selection also refreshes the buttons and the description.
			mFactListView.Items[mFactListView.Items.Count - 1].Selected = true;
		}
		// ProcessAddFactButtonClick( object sender, EventArgs e )

		/// <summary>
		/// Se ha pulsado el botón de eliminar un hecho
		/// </summary>
		private void ProcessRemoveFactButtonClick( object sender, EventArgs e )
		{
			if( mFactListView.SelectedItems.Count == 0 )
				return;

			// Getting selected item
			ListViewItem item = mFactListView.SelectedItems[0];

			// The position is read before removal, while the item still belongs to the list.
			int index = item.Index;

			mFactListView.RemoveItem( item );

			// Select the row that moved into the freed position, or the new last row. Example:
			// removing index 2 of 3 rows leaves 2 rows, and Min(2, 1) = 1. Removing the only row
			// gives Min(0, -1) = -1, so nothing is selected.
			index = Math.Min( index, mFactListView.Items.Count - 1 );

			if( index >= 0 )
				mFactListView.Items[index].Selected = true;
		}
		// ProcessRemoveFactButtonClick( object sender, EventArgs e )

		/// <summary>
		/// El elemento seleccionado en la lista de hechos ha cambiado
		/// </summary>
		private void ProcessSourceListViewSelectedIndexChanged( object sender, EventArgs e )
		{
			UpdateButtons();
		}
		// ProcessSourceListViewSelectedIndexChanged( object sender, EventArgs e )
		#endregion


		#region Métodos
		/// <summary>
		/// Actualiza los botones según si hay hechos seleccionados o no
		/// </summary>
		protected void UpdateButtons()
		{
			// An empty list disables both buttons, and clears and disables the description.
			if( mFactListView.Items.Count == 0 )
			{
				mRemoveFactButton.Enabled = false;
				mModifyFactButton.Enabled = false;

				mDescriptionTextArea.Text = "";
				mDescriptionTextArea.Enabled = false;
				return;
			}

			if( mFactListView.SelectedItems.Count > 0 )
			{
				mRemoveFactButton.Enabled = true;
				mModifyFactButton.Enabled = true;

				ListViewItem selectedItem = mFactListView.SelectedItems[0];
				LoadDescription( (SgFactModel)selectedItem.Tag );
			}
			else
			{
				// Rows exist but none is selected: clear the description and disable the buttons.
				mDescriptionTextArea.Text = "";
				mRemoveFactButton.Enabled = false;
				mModifyFactButton.Enabled = false;
			}
		}
		// UpdateButtons()


		protected void LoadDescription( SgFactModel aFactModel )
		{
			// Rewrites the description from scratch, one line per field. The notes line appears
			// only when Description is not blank. Description must not be null, since Trim is
			// called on it.
			mDescriptionTextArea.Text = "";

			mDescriptionTextArea.Text += "Hecho: " + aFactModel.Name + "\r\n";

			if( aFactModel.Description.Trim() != "" )
			{
				mDescriptionTextArea.Text += "Observaciones: " + aFactModel.Description + "\r\n";
			}

			mDescriptionTextArea.Text += "Tipo de hecho: " + aFactModel.Type + "\r\n";
			mDescriptionTextArea.Text += "Función de agregación: " + aFactModel.AggregationType + "\r\n";
		}
		// LoadDescription( SgFactModel selectedFactModel )


		private void TextAreaKeyCancel( object sender, KeyPressEventArgs e )
		{
			e.Handled = true;
		}
		// TextAreaKeyCancel()
		#endregion
	}
	// public class SgClCubeFactsTabPage : DxIDETabPage
}
