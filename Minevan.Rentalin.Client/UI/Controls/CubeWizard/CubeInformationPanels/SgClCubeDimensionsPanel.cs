/*
 * Edits a cube's dimensions in a list where each row's Tag holds its SgDimensionModel. The
 * constructor lays out the list, the Agregar/Eliminar/Modificar buttons and a read-only
 * description box, then loads the rows from mCubeModel.Dimensions. Add and modify gather a name,
 * levels separated by ';' and notes through a modal DxParameterForm. They turn that input into a
 * SgDimensionModel in the same way. Each change of selection goes through UpdateButtons, which
 * enables the buttons and writes a summary of the chosen dimension. Adding and removing change
 * only the list, never mCubeModel.Dimensions. The Dimensions property reads the row Tags back in
 * list order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeInformationPanels
{
	public class SgClCubeDimensionsPanel: DxPanel
	{
		protected SgCubeModel mCubeModel;
		
		/// <summary>
		/// Chooses between two layouts. Large makes the list wider but shorter (350x125); Small
		/// makes it 300x255.
		/// </summary>
		protected DxPanelType mPanelType;

		protected DxListView mDimensionListView;

		protected DxButton mAddDimensionButton;
		protected DxButton mRemoveDimensionButton;
		protected DxButton mModifyDimensionButton;
		
		protected DxGroupBox mDescriptionGroupBox;

		protected DxTextArea mDescriptionTextArea;

		public SgClCubeDimensionsPanel( DxForm aContainerForm, SgCubeModel aModel, DxPanelType aPanelType ) : base( aContainerForm )
		{
			mPanelType = aPanelType;

			mCubeModel = aModel;

			InitControl();
		}

		#region Initialization
		protected void InitControl()
		{
			Dock = DockStyle.Fill;

			
			mDimensionListView = new DxListView( mContainerForm );
			mDimensionListView.Left = 8;
			mDimensionListView.Top = 16;
			if( mPanelType == DxPanelType.Large )
				mDimensionListView.Width = 350;
			else
				mDimensionListView.Width = 300;
			mDimensionListView.MultiSelect = false;
			if( mPanelType == DxPanelType.Large )
				mDimensionListView.Height = 125;
			else
				mDimensionListView.Height = 255;
			mDimensionListView.View = System.Windows.Forms.View.Details;
			mDimensionListView.AllowColumnReorder = false;
			mDimensionListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			mDimensionListView.SelectedIndexChanged +=new EventHandler(ProcessSourceListViewSelectedIndexChanged);
			Controls.Add( mDimensionListView );
			// Each column is 5 pixels narrower than the list, for example 345 for the 350-pixel
			// Large list.
			if( mPanelType == DxPanelType.Large )
				mDimensionListView.Columns.Add( "Dimensión", 345, System.Windows.Forms.HorizontalAlignment.Left );
			else
				mDimensionListView.Columns.Add( "Dimensión", 295, System.Windows.Forms.HorizontalAlignment.Left );
			
			mAddDimensionButton = new DxButton( mContainerForm );
			// The buttons sit 5 pixels to the right of the list, at Left 363 in the Large layout,
			// and are stacked 5 pixels apart.
			mAddDimensionButton.Left = mDimensionListView.Left + mDimensionListView.Width + 5;
			mAddDimensionButton.Top = mDimensionListView.Top;
			mAddDimensionButton.Text = "Agregar";
			mAddDimensionButton.Click +=new EventHandler(ProcessAddDimensionButtonClick);
			Controls.Add( mAddDimensionButton );

			mRemoveDimensionButton = new DxButton( mContainerForm );
			mRemoveDimensionButton.Left = mAddDimensionButton.Left;
			mRemoveDimensionButton.Top = mAddDimensionButton.Top + mAddDimensionButton.Height + 5;
			mRemoveDimensionButton.Text = "Eliminar";
			mRemoveDimensionButton.Enabled = false;
			mRemoveDimensionButton.Click +=new EventHandler(ProcessRemoveDimensionButtonClick);
			Controls.Add( mRemoveDimensionButton );

			mModifyDimensionButton = new DxButton( mContainerForm );
			mModifyDimensionButton.Left = mAddDimensionButton.Left;
			mModifyDimensionButton.Top = mRemoveDimensionButton.Top + mRemoveDimensionButton.Height + 5;
			mModifyDimensionButton.Text = "Modificar";
			mModifyDimensionButton.Enabled = false;
			mModifyDimensionButton.Click += new EventHandler(ProcessModifyDimensionButtonClick);
			Controls.Add( mModifyDimensionButton );


			mDescriptionGroupBox = new DxGroupBox( mContainerForm );
			mDescriptionGroupBox.Text = "Descripción";
			// Docked at the bottom, the group box takes the space below the list.
			mDescriptionGroupBox.Dock = DockStyle.Bottom;

			mDescriptionTextArea = new DxTextArea( mContainerForm );
			mDescriptionTextArea.Dock = DockStyle.Fill;
			mDescriptionTextArea.ScrollBars = ScrollBars.Vertical;
			// Swallows every key press so the box works as a display that only UpdateButtons and
			// LoadDescription fill.
			mDescriptionTextArea.KeyPress += new KeyPressEventHandler( TextAreaKeyCancel );
			mDescriptionGroupBox.Controls.Add( mDescriptionTextArea );
			
			Controls.Add( mDescriptionGroupBox );

			LoadDataFromModel();
		}

		/// <summary>
		/// Returns early when the model is null, has no Dimensions collection, or has an empty one.
		/// Because of the empty check, Items.Count - 1 below is never -1.
		/// </summary>
		protected void LoadDataFromModel()
		{
			if( mCubeModel == null )
				return;
			if( mCubeModel.Dimensions == null )
				return;
			if( mCubeModel.Dimensions.Count == 0 )
				return;
 		
			foreach( SgDimensionModel dimensionModel in mCubeModel.Dimensions )
			{
				ListViewItem newItem = new ListViewItem( new string[]{dimensionModel.Name} );
				newItem.Tag = dimensionModel;

				mDimensionListView.AddItem( newItem );
			}
			// Leaves the last dimension selected so the panel opens with a row chosen.
			mDimensionListView.Items[mDimensionListView.Items.Count - 1].Selected = true;
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Edits the selected dimension. The dialog is pre-filled with the current name, levels and
		/// notes. The model in the row's Tag is then updated in place, and the row text is changed
		/// when the name differs.
		/// </summary>
		private void ProcessModifyDimensionButtonClick(object sender, System.EventArgs e)
		{
			if( mDimensionListView.SelectedItems.Count == 0 )
				return;

			ListViewItem listItem = mDimensionListView.SelectedItems[0];
			int index = listItem.Index;
			SgDimensionModel modelItem = (SgDimensionModel)listItem.Tag;
			
			ArrayList mParams = new ArrayList();
			
			DxTextBox paramName = new DxTextBox( mContainerForm );
			paramName.Name = "Nombre";
			paramName.Mandatory = true;
			paramName.Text = modelItem.Name;
			paramName.AllowCertainChars = false;
			mParams.Add( paramName );

			DxTextBox paramLevels = new DxTextBox( mContainerForm );
			paramLevels.Name = "Niveles";
			paramLevels.AllowCertainChars = false;
			paramLevels.Mandatory = false;
			// Joins the levels with ';' and drops the separator after the last one, so ["Año",
			// "Mes"] becomes "Año;Mes".
			string levels = "";
			foreach( string l in modelItem.Levels )
				levels += l + ";";
			if( levels.Length > 0 )
				levels = levels.Remove( levels.Length - 1, 1 );
			paramLevels.Text = levels;
			mParams.Add( paramLevels );
			
			DxTextArea paramDescription = new DxTextArea( mContainerForm );
			paramDescription.Name = "Observaciones";
			// Triples the default height so that longer notes fit.
			paramDescription.Height = paramDescription.Height * 3;
			paramDescription.ScrollBars = ScrollBars.Vertical;
			paramDescription.Text = modelItem.Description;
			paramDescription.AllowCertainChars = false;
			paramDescription.Mandatory = false;
			mParams.Add( paramDescription );

			DxParameterForm parameterForm = new DxParameterForm( mParams );
			parameterForm.Text = "Dimension";
			parameterForm.ShowDialog( this );
			if( !parameterForm.OkPressed )
				return;
			SgDimensionModel newMeasureModel = new SgDimensionModel();
			newMeasureModel.Name = paramName.Text.Trim();
			newMeasureModel.Description = paramDescription.Text.Trim();
			newMeasureModel.Levels = new ArrayList();
			// Blank level text gives an empty Levels list. Split keeps empty pieces, so "a;;b"
			// gives three levels, the middle one empty. Only the whole text is trimmed, not each
			// level.
			if( paramLevels.Text.Trim() != "" )
			{
				string[] mLevelsData = paramLevels.Text.Trim().Split(new char[1]{';'});
				if( mLevelsData.Length > 0 )
					foreach( string l in mLevelsData )
						newMeasureModel.Levels.Add( l );
			}
		
			// When SgDimensionModel.Equals reports that the edited values match the current ones,
			// nothing is written back and the row is left alone.
			if( modelItem.Equals( newMeasureModel ) )
				return;
			
			if( modelItem.Name != newMeasureModel.Name )
				mDimensionListView.Items[index].SubItems[0].Text = newMeasureModel.Name;

			modelItem.Name = newMeasureModel.Name;
			modelItem.Description = newMeasureModel.Description;
			modelItem.Levels = newMeasureModel.Levels;
			index = listItem.Index;
			// Turning the selection off and on again runs the selection handler once more, so the
			// description shows the edited values.
			mDimensionListView.Items[index].Selected = false;
			mDimensionListView.Items[index].Selected = true;
		}
		/// <summary>
		/// Collects a new dimension through the same dialog and parsing as modify. It is appended
		/// and selected unless the dialog is cancelled or an existing row's model is Equal to it.
		/// </summary>
		private void ProcessAddDimensionButtonClick(object sender, System.EventArgs e)
		{
			ArrayList mParams = new ArrayList();
			
			DxTextBox paramName = new DxTextBox( mContainerForm );
			paramName.Name = "Nombre";
			paramName.Mandatory = true;
			paramName.AllowCertainChars = false;
			mParams.Add( paramName );

			DxTextBox paramLevels = new DxTextBox( mContainerForm );
			paramLevels.Name = "Niveles";
			paramLevels.AllowCertainChars = false;
			paramLevels.Mandatory = false;
			mParams.Add( paramLevels );
			
			DxTextArea paramDescription = new DxTextArea( mContainerForm );
			paramDescription.Name = "Observaciones";
			paramDescription.Height = paramDescription.Height * 3;
			paramDescription.ScrollBars = ScrollBars.Vertical;
			paramDescription.AllowCertainChars = false;
			paramDescription.Mandatory = false;
			mParams.Add( paramDescription );

			DxParameterForm parameterForm = new DxParameterForm( mParams );
			parameterForm.Text = "Dimension";
			parameterForm.ShowDialog( this );
			if( !parameterForm.OkPressed )
				return;

			SgDimensionModel newModelItem = new SgDimensionModel();
			newModelItem.Name = paramName.Text.Trim();
			newModelItem.Description = paramDescription.Text.Trim();
			newModelItem.Levels = new ArrayList();
			if( paramLevels.Text.Trim() != "" )
			{
				string[] mLevelsData = paramLevels.Text.Trim().Split(new char[1]{';'});
				if( mLevelsData.Length > 0 )
					foreach( string l in mLevelsData )
						newModelItem.Levels.Add( l );
			}
		

			int count = mDimensionListView.Items.Count;
			SgDimensionModel modelItem;
			for( int i = 0; i < count; i++ )
			{
				modelItem = (SgDimensionModel)mDimensionListView.Items[i].Tag;
				// Duplicates are judged by SgDimensionModel.Equals against each row's Tag, not by
				// comparing names in the list.
				if( newModelItem.Equals( modelItem ) )
				{
					System.Windows.Forms.MessageBox.Show( mContainerForm, "Reporte ya añadido", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
					return;
				}
			}

			
			ListViewItem newItem = new ListViewItem( new string[]{newModelItem.Name} );
			newItem.Tag = newModelItem;
			mDimensionListView.AddItem( newItem );
			mDimensionListView.Items[mDimensionListView.Items.Count - 1].Selected = true;
		}
		
		/// <summary>
		/// Keeps a selection near the removed row. With 4 rows, removing index 3 leaves 3 rows, and
		/// Math.Min(3, 2) selects index 2. Removing the last remaining row gives -1, and nothing is
		/// selected.
		/// </summary>
		private void ProcessRemoveDimensionButtonClick(object sender, System.EventArgs e)
		{
			if( mDimensionListView.SelectedItems.Count == 0 )
				return;
			
			ListViewItem selectedItem = mDimensionListView.SelectedItems[0];
			int index = selectedItem.Index;
			mDimensionListView.RemoveItem( selectedItem );
			index = Math.Min( index, mDimensionListView.Items.Count - 1 );
			if( index >= 0 )
				mDimensionListView.Items[index].Selected = true;
		}
		
		private void ProcessSourceListViewSelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateButtons();
		}
		#endregion

		#region Utility methods
		/// <summary>
		/// Modifying and removing need a selected row. With no selection the description is
		/// cleared. An empty list also disables the description box, and that box is not enabled
		/// again anywhere here.
		/// </summary>
		protected void UpdateButtons()
		{
			if( mDimensionListView.Items.Count == 0 )
			{
				mRemoveDimensionButton.Enabled = false;
				mModifyDimensionButton.Enabled = false;
				mDescriptionTextArea.Text = "";
				mDescriptionTextArea.Enabled = false;
				return;
			}

			if( mDimensionListView.SelectedItems.Count > 0 )
			{
				mRemoveDimensionButton.Enabled = true;
				mModifyDimensionButton.Enabled = true;

				ListViewItem aItem = mDimensionListView.SelectedItems[0];

				// The Tag cast relies on each row being created with an SgDimensionModel as its
				// Tag, which both LoadDataFromModel and the add handler do.
				LoadDescription( (SgDimensionModel)aItem.Tag );

			}
			else
			{
				mDescriptionTextArea.Text = "";
				mRemoveDimensionButton.Enabled = false;
				mModifyDimensionButton.Enabled = false;
			}
		}
		
		/// <summary>
		/// Rebuilds the summary line by line, and the Observaciones and Niveles lines appear only
		/// when there is content. For Name "Tiempo", empty notes and levels ["Año", "Mes"], the
		/// text is "Dimensión: Tiempo\r\nNiveles: Año;Mes\r\n".
		/// </summary>
		protected void LoadDescription( SgDimensionModel aDimensionModel )
		{
			mDescriptionTextArea.Text = "";
			mDescriptionTextArea.Text += ("Dimensión: " + aDimensionModel.Name + "\r\n");

			if( aDimensionModel.Description.Trim() != "" )
				mDescriptionTextArea.Text += ("Observaciones: " + aDimensionModel.Description + "\r\n");
			
			if( aDimensionModel.Levels.Count > 0 )
			{
				string levels = "";
				foreach( string l in aDimensionModel.Levels )
					levels += l + ";";
				if( levels.Length > 0 )
					levels = levels.Remove( levels.Length - 1, 1 );
			
				mDescriptionTextArea.Text += ("Niveles: " + levels + "\r\n");
			}
		}
		#endregion
		private void TextAreaKeyCancel(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}	
	
		#region Properties to access VCL
		/// <summary>
		/// Returns a new ArrayList of the row Tags in the order shown. An empty list yields an
		/// empty ArrayList, not null.
		/// </summary>
		public ArrayList Dimensions
		{
			get
			{
				ArrayList dims = new ArrayList();
				if( mDimensionListView.Items.Count > 0 )
					foreach( ListViewItem item in mDimensionListView.Items )
						dims.Add( item.Tag );
				
				return dims;
			}
		}
		#endregion
	}
}
