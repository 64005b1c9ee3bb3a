/*
 * Shows the facts of a cube model in a single-column list and lets the user add, modify or remove
 * them through a parameter dialog. The list is filled once from the model when the panel is built.
 * Each list item keeps its fact object in Tag, and the Facts property reads the current set back
 * from those tags. Selecting an item enables Remove and Modify and writes a summary of that fact
 * into a description area at the bottom, where typed characters are discarded.
 */
using System;
using System.Collections;
using File		  = System.IO.File;
using Directory = System.IO.Directory;
using System.Windows.Forms;

using Minevan.Core;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Client;
using Minevan.Rentalin.Common.Data;
namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeInformationPanels {
	public class SgClCubeFactsPanel : DxPanel {
		#region Miembros de clase

		/// <summary>
		/// Read once, in LoadDataFromModel; later edits go to the fact objects held by the list
		/// items.
		/// </summary>
		protected SgCubeModel			mCubeModel;
		/// <summary>
		/// Insert makes the list 350 wide and 125 high; any other value makes it 300 wide and 255
		/// high.
		/// </summary>
		protected DxPanelType			mPanelType;
		protected DxListView			mFactListView;		
		
		protected DxButton				mAddFactButton;
		protected DxButton				mRemoveFactButton;
		protected DxButton				mModifyFactButton;
		
		protected DxGroupBox			mDescriptionGroupBox;
		protected DxTextArea			mDescriptionTextArea;
		#endregion

		public SgClCubeFactsPanel(DxForm aContainerForm, SgCubeModel aModel, DxPanelType aPanelType):base (aContainerForm) {
			mPanelType = aPanelType;
			mCubeModel = aModel;
			InitControl();
		}

		protected void InitControl() {
			Dock				= DockStyle.Fill;

			// The column is 5 pixels narrower than the list (345 in a 350 list, 295 in a 300
			// list).
			mFactListView		= new DxListView(mContainerForm);
			mFactListView.Left	= 8;
			mFactListView.Top	= 16;
			if (mPanelType == DxPanelType.Insert)
				mFactListView.Width = 350;
			else
				mFactListView.Width = 300;
			if (mPanelType == DxPanelType.Insert)
				mFactListView.Height = 125;
			else
				mFactListView.Height = 255;	
			mFactListView.MultiSelect				= false;
			mFactListView.View						= View.Details;
			mFactListView.AllowColumnReorder		= false;
			mFactListView.HeaderStyle				= ColumnHeaderStyle.Nonclickable;
			// Every selection change, including the ones made in code by the other handlers, goes
			// through UpdateButtons.
			mFactListView.SelectedIndexChanged	+= new EventHandler(ProcessSourceListViewSelectedIndexChanged);
			this.Controls.Add(mFactListView);
			if (mPanelType == DxPanelType.Insert)
				mFactListView.Columns.Add("Hecho",345, HorizontalAlignment.Left);
			else
				mFactListView.Columns.Add("Hecho",295, HorizontalAlignment.Left);

			mAddFactButton			= new DxButton(mContainerForm);
			// The buttons sit 5 pixels right of the list, so Left is 8 + 350 + 5 = 363 for Insert
			// and 8 + 300 + 5 = 313 otherwise.
			mAddFactButton.Left		= mFactListView.Left + mFactListView.Width + 5;
			mAddFactButton.Top		= mFactListView.Top;
			mAddFactButton.Text		= "Agregar";
			mAddFactButton.Click	+= new EventHandler(ProcessAddFactButtonClick);
			this.Controls.Add(mAddFactButton);

			mRemoveFactButton			= new DxButton(mContainerForm);
			mRemoveFactButton.Left		= mAddFactButton.Left;
			mRemoveFactButton.Top		= mAddFactButton.Top + mAddFactButton.Height + 5;
			mRemoveFactButton.Text		= "Eliminar";
			// Remove and Modify stay disabled until UpdateButtons sees a selection.
			mRemoveFactButton.Enabled	= false;
			mRemoveFactButton.Click		+= new EventHandler(ProcessRemoveFactButtonClick);	
			this.Controls.Add(mRemoveFactButton);
			
			mModifyFactButton			= new DxButton(mContainerForm);
			mModifyFactButton.Left		= mAddFactButton.Left;
			mModifyFactButton.Top		= mRemoveFactButton.Top + mRemoveFactButton.Height + 5;
			mModifyFactButton.Text		= "Modificar";
			mModifyFactButton.Enabled	= false;
			mModifyFactButton.Click		+= new EventHandler(ProcessModifyFactButtonClick);
			this.Controls.Add(mModifyFactButton);
			
			mDescriptionGroupBox	= new DxGroupBox(mContainerForm);
			mDescriptionGroupBox.Text	= "Descripción";
			mDescriptionGroupBox.Dock = DockStyle.Bottom;

			mDescriptionTextArea	= new DxTextArea(mContainerForm);
			mDescriptionTextArea.Dock = DockStyle.Fill;

			mDescriptionTextArea.ScrollBars	= ScrollBars.Vertical;
			// Marks each key press as handled, so the description can only be changed by code.
			mDescriptionTextArea.KeyPress	+= new KeyPressEventHandler(TextAreaKeyCancel);

			mDescriptionGroupBox.Controls.Add(mDescriptionTextArea);
			this.Controls.Add(mDescriptionGroupBox);
									
			// Runs last, because selecting an item raises SelectedIndexChanged, and UpdateButtons
			// then needs the buttons and text area to exist.
			LoadDataFromModel();
		}

		protected void LoadDataFromModel() {
			if (mCubeModel == null)
				return;
			if (mCubeModel.Facts == null)
				return;
			if (mCubeModel.Facts.Count == 0)
				return;
			foreach (SgFactModel fct in mCubeModel.Facts) {
				ListViewItem lvi = new ListViewItem(new string[1] {fct.Name});
				lvi.Tag = fct;
				mFactListView.AddItem(lvi);
			}
			// Selects the last fact so that its description is shown and the buttons are enabled.
			// The checks above keep this from indexing an empty list.
			mFactListView.Items[mFactListView.Items.Count-1].Selected = true;
		}


		private void ProcessModifyFactButtonClick(object sender, EventArgs e)
		{
			// Modify works only on the first selected item; MultiSelect is off, so there is at
			// most one.
			if (mFactListView.SelectedItems.Count == 0)
				return;
			ListViewItem lvi = mFactListView.SelectedItems[0];
			int index = lvi.Index;
			SgFactModel fact = (SgFactModel)lvi.Tag;
			ArrayList params1 = new ArrayList();
			DxTextBox NewName = new DxTextBox(mContainerForm);
			NewName.Name ="Nombre";
			NewName.Mandatory = true;
			NewName.Text = fact.Name;
			NewName.AllowCertainChars = false;
			params1.Add(NewName);

			DxComboBox FactType = new DxComboBox(mContainerForm);
			FactType.Name ="Tipo de hecho";
			foreach(SgFactType type in Enum.GetValues(typeof(SgFactType))) {
				FactType.Items.Add(type);
			}
			// Preselects the fact's current values so the dialog opens as an edit of that fact.
			FactType.SelectedItem = fact.Type;
			params1.Add(FactType);

			DxComboBox ExpAggrFun = new DxComboBox(mContainerForm);
			ExpAggrFun.Name ="Tipo de agregación";
			foreach(SgFactAggregationType type in Enum.GetValues(typeof(SgFactAggregationType))) {
				ExpAggrFun.Items.Add(type);
			}
			ExpAggrFun.SelectedItem = fact.AggregationType;
			params1.Add(ExpAggrFun);

			DxTextArea Description		= new DxTextArea(mContainerForm);
			Description.Name			="Observaciones";
			Description.AllowCertainChars	= true;
			Description.Mandatory		= false;
			Description.Text			= fact.Description;
			Description.Height		= Description.Height*3;
			Description.ScrollBars	= ScrollBars.Vertical;
			params1.Add(Description);
			
			DxParameterForm form = new DxParameterForm(params1);
			form.Text=("Hecho");
			form.ShowDialog(this);
			if(!form.OkPressed) {
				return;
			} 
		
			// Builds a separate copy from the dialog values so it can be compared with the
			// original before anything is changed.
			SgFactModel newFact = new SgFactModel();
			newFact.Name							 = NewName.Text.Trim();
			newFact.Description					 = Description.Text.Trim();
			newFact.Type						 = (SgFactType)FactType.SelectedItem;
			newFact.AggregationType					 = (SgFactAggregationType)ExpAggrFun.SelectedItem;
			// If the model reports the edited copy equal to the original, the list and the fact
			// are left as they were.
			if (fact.Equals(newFact))
				return;

			// Only the name is shown in the list, so the item text is updated only when the name
			// changed.
			if (fact.Name != newFact.Name) {
				mFactListView.Items[index].SubItems[0].Text = newFact.Name;				
			}

			// Writes the values into the existing fact object rather than replacing it, so the
			// item's Tag keeps pointing to the same instance.
			fact.Name				= newFact.Name;
			fact.Description			= newFact.Description;
			fact.Type			= newFact.Type;
			fact.AggregationType	= newFact.AggregationType;
			index = lvi.Index;
			// Deselecting and then reselecting raises SelectedIndexChanged, which reloads the
			// description with the new values.
			mFactListView.Items[index].Selected = false;
			mFactListView.Items[index].Selected = true;
		}

		private void ProcessAddFactButtonClick(object sender, EventArgs e)
		{
			ArrayList params1 = new ArrayList();

			DxTextBox NewName = new DxTextBox(mContainerForm);
			NewName.Name ="Nombre";
			NewName.Mandatory = true;
			NewName.AllowCertainChars = false;
			params1.Add(NewName);

			DxComboBox FactType = new DxComboBox(mContainerForm);
			FactType.Name ="Tipo de hecho";
			foreach(SgFactType type in Enum.GetValues(typeof(SgFactType))) {
				FactType.Items.Add(type);
			}
			// Starts both combos on the first enum value, so the casts below always have a
			// selected item.
			FactType.SelectedIndex = 0;
			params1.Add(FactType);

			DxComboBox ExpAggrFun = new DxComboBox(mContainerForm);
			ExpAggrFun.Name ="Tipo de agregación";
			foreach(SgFactAggregationType type in Enum.GetValues(typeof(SgFactAggregationType))) {
				ExpAggrFun.Items.Add(type);
			}
			ExpAggrFun.SelectedIndex = 0;
			params1.Add(ExpAggrFun);

			DxTextArea Description		= new DxTextArea(mContainerForm);
			Description.Name				="Observaciones";
			Description.AllowCertainChars	= true;
			Description.Mandatory		= false;
			Description.Height		= Description.Height*3;
			Description.ScrollBars	= ScrollBars.Vertical;
			params1.Add(Description);
			
			DxParameterForm form = new DxParameterForm(params1);
			form.Text=("Hecho");
			form.ShowDialog(this);
			if(!form.OkPressed) {
				return;
			} 
		
			SgFactModel newFact = new SgFactModel();
			newFact.Name							 = NewName.Text.Trim();
			newFact.Description					 = Description.Text.Trim();
			newFact.Type						 = (SgFactType)FactType.SelectedItem;
			newFact.AggregationType					 = (SgFactAggregationType)ExpAggrFun.SelectedItem;
			// Compares the new fact with each fact already in the list, using the model's Equals.
			// On a match the user is shown an error and nothing is added.
			foreach(ListViewItem lvi in mFactListView.Items)
			{
				SgFactModel fetched = (SgFactModel) lvi.Tag;
				if(newFact.Equals(fetched))
				{
					MessageBox.Show(mContainerForm, "Hecho ya añadido", "Error",MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			ListViewItem lvi1 = new ListViewItem(new string[1] {newFact.Name});
			lvi1.Tag = newFact;
			mFactListView.AddItem(lvi1);
			// Selects the new item, which is now the last one, so its description is shown.
			mFactListView.Items[mFactListView.Items.Count-1].Selected = true;
		}

		private void ProcessRemoveFactButtonClick(object sender, EventArgs e)
		{
			if (mFactListView.SelectedItems.Count == 0)
				return;
			ListViewItem lvi = mFactListView.SelectedItems[0];
			int index = lvi.Index;
			mFactListView.RemoveItem(lvi);
			// Keeps the selection at the same position. If the last item was removed, it moves to
			// the new last item: removing index 2 of 3 leaves 2 items, and Min(2, 1) = 1. Removing
			// the only item gives Min(0, -1) = -1, and then nothing is selected.
			index =  Math.Min(index, mFactListView.Items.Count - 1);
			if (index >= 0)
				mFactListView.Items[index].Selected = true;
		}

		private void ProcessSourceListViewSelectedIndexChanged(object sender, EventArgs e){
			UpdateButtons();
		}

		/// <summary>
		/// Has three states. With an empty list, the buttons and the description area are disabled.
		/// With a selection, the buttons are enabled and the fact is described. With items but no
		/// selection, the buttons are disabled and the text is cleared.
		/// </summary>
		protected void UpdateButtons() {
			if (mFactListView.Items.Count	== 0) {
				mRemoveFactButton.Enabled = false;
				mModifyFactButton.Enabled = false;
				mDescriptionTextArea.Text = "";
				mDescriptionTextArea.Enabled = false;
				return;
			}
			if (mFactListView.SelectedItems.Count > 0) {
				mRemoveFactButton.Enabled = true;
				mModifyFactButton.Enabled = true;
				ListViewItem lvi = mFactListView.SelectedItems[0];
				LoadDescription((SgFactModel)lvi.Tag);
			} else {
				mDescriptionTextArea.Text = "";
				mRemoveFactButton.Enabled = false;
				mModifyFactButton.Enabled = false;
			}
		}
		
		/// <summary>
		/// Rebuilds the whole text on each call, one line per field separated by CR LF. The
		/// Observaciones line appears only when the description is not blank after trimming. Enum
		/// values are shown by their names.
		/// </summary>
		protected void LoadDescription(SgFactModel aFactModel) {
			mDescriptionTextArea.Text = "";
			mDescriptionTextArea.Text += "Hecho: " + aFactModel.Name + "\r\n";
			if (aFactModel.Description.Trim() != "")
				mDescriptionTextArea.Text += "Observaciones: " + aFactModel.Description + "\r\n";
			mDescriptionTextArea.Text += "Tipo de hecho: " + aFactModel.Type + "\r\n";
			mDescriptionTextArea.Text += "Función de agregación: " + aFactModel.AggregationType + "\r\n";			
		}		

		private void TextAreaKeyCancel(object sender, KeyPressEventArgs e) {
			e.Handled = true;
		}

		/// <summary>
		/// Returns a new list on each read, built from the item tags in display order, so added
		/// facts are included. An empty list view gives an empty list, not null.
		/// </summary>
		public ArrayList Facts {
			get {
				ArrayList outList = new ArrayList();
				if (mFactListView.Items.Count	== 0) {
					return outList;
				}
				foreach (ListViewItem lvi in mFactListView.Items) {
					outList.Add(lvi.Tag);
				}
				return outList;
			}
		}

	}
}
