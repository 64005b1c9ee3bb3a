/*
 * Lets the user build a list of name/value parameters in a two-column list view and reads it back
 * as a Hashtable. Add opens a DxParameterForm with two mandatory text boxes and refuses a name
 * that is already listed. Remove deletes the selected row and moves the selection to a
 * neighbouring row. Selection changes drive UpdateButtons, which enables Remove only while a row
 * is selected.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Rentalin.Client.App;
using System.Collections;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartWizard
{
	public class SgClDataMartParamsWizardPage : DxWizardPage
	{
		//List Views
		protected DxListView mParameterListView;
		//Buttons
		protected DxButton mAddParameterButton;
		protected DxButton mRemoveParameterButton;

		/// <summary>
		/// Create and initialize a new SgClDataMartParamsWizardPage. 
		/// </summary>
		public SgClDataMartParamsWizardPage(SgClDataMartWizardControl aControl) : base(aControl)
		{
			InitControl();
		}
		
		/// Initialize the wizard.
		private void InitControl()
		{
			//Parmeters List View
			mParameterListView = new DxListView(mContainerForm);
			mParameterListView.Left = 8;
			mParameterListView.Top = 16;
			mParameterListView.Width = 350;
			mParameterListView.Height = 225;
			mParameterListView.View = View.Details;
			mParameterListView.AllowColumnReorder = false;
			mParameterListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			mParameterListView.SelectedIndexChanged+=new EventHandler(ProcessParameterListViewSelectedIndexChanged);
			this.Controls.Add(mParameterListView);
			
			// The two column widths, 148 and 198, add up to 346, which fits inside the 350-wide
			// list.
			mParameterListView.Columns.Add("Nombre",148,HorizontalAlignment.Left);
			mParameterListView.Columns.Add("Valor",198,HorizontalAlignment.Left);
			
			//mParametersAddButton
			mAddParameterButton = new DxButton(mContainerForm);
			mAddParameterButton.Left = 364;
			mAddParameterButton.Top = 16;
			mAddParameterButton.Text = "Agregar";
			mAddParameterButton.Click+=new EventHandler(ProcessAddParameterButtonClick);
			Controls.Add(mAddParameterButton);

			//mParametersRemoveButton
			mRemoveParameterButton = new DxButton(mContainerForm);
			mRemoveParameterButton.Left = 364;
			mRemoveParameterButton.Top = 48;
			mRemoveParameterButton.Text = "Eliminar";
			// Starts disabled because no row can be selected yet; UpdateButtons turns it on later.
			mRemoveParameterButton.Enabled = false;
			mRemoveParameterButton.Click+=new EventHandler(ProcessRemoveParameterButtonClick);
			Controls.Add(mRemoveParameterButton);
		}

		/// <summary>
		/// The two text boxes are handed to the dialog and read back after it closes, so their Text
		/// holds what the user typed.
		/// </summary>
		protected void ProcessAddParameterButtonClick(object aSource, EventArgs aEvent)
		{
			ArrayList aControlsList  = new ArrayList();

			//Name
			DxTextBox aName= new DxTextBox(mContainerForm);
			aName.Name = "Nombre";
			aName.Mandatory = true;
			aName.AllowCertainChars = false;
			aControlsList.Add(aName);
			//Value
			DxTextBox aValue = new DxTextBox(mContainerForm);
			aValue.Name = "Valor";
			aValue.Mandatory = true;
			aValue.AllowCertainChars = false;
			aControlsList.Add(aValue);
			
			DxParameterForm aForm = new DxParameterForm(aControlsList);
			aForm.ShowDialog(this);
			// Nothing is added if the dialog is cancelled.
			if(aForm.OkPressed)
			{
				string aNombre = aName.Text;
				int i =0;
				int ItemsCount = mParameterListView.Items.Count;
				// Compares the new name with the first column using exact, case-sensitive string
				// equality. Rejecting duplicates keeps Parameters from calling Hashtable.Add with
				// a repeated key, which would throw.
				for (i=0; i<ItemsCount;i++)
				{
					if(aNombre==mParameterListView.Items[i].Text)
					{
						MessageBox.Show(mContainerForm,"Parámetro ya existente","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return;
					}
				}
  		  // Goes through the ParameterListView property, which returns the same list view.
  		  ParameterListView.AddItem(new ListViewItem(new string[]{aName.Text,aValue.Text}));
			}
		}

		protected void ProcessRemoveParameterButtonClick(object aSource, EventArgs aEvent)
		{
			if( mParameterListView.SelectedItems.Count == 0)
				return;
			// Only the first selected row is removed.
			ListViewItem aCurrentSelectedItem = mParameterListView.SelectedItems[0];
			int anIndex = aCurrentSelectedItem.Index;
			mParameterListView.RemoveItem(aCurrentSelectedItem);
			// Keeps the selection at the same position, clamped to the new last row. With 3 rows,
			// removing index 2 leaves 2 rows and selects min(2,1)=1. Removing the only row gives
			// -1, so nothing is selected.
			anIndex = Math.Min(anIndex, mParameterListView.Items.Count -1);
			if(anIndex >=0)
			{
				mParameterListView.Items[anIndex].Selected = true; 
			}
		}
		protected void ProcessParameterListViewSelectedIndexChanged(object aSource, EventArgs aEvent)
		{
			UpdateButtons();
		}

		public DxListView ParameterListView
		{
			get{return mParameterListView;}
		}

		/// <summary>
		/// Builds a new Hashtable on every read, keyed by the name column with the value column
		/// (SubItems[1]) as the value.
		/// </summary>
		public Hashtable Parameters
		{
			get
			{
				Hashtable aParameters = new Hashtable();
				foreach(ListViewItem aListViewItem in mParameterListView.Items)
				{
					aParameters.Add(aListViewItem.Text,aListViewItem.SubItems[1].Text);
				}
				return aParameters;
			}
		}
		
		protected void UpdateButtons()
		{
			// An empty list can have no selection, so Remove is switched off straight away.
			if(mParameterListView.Items.Count == 0)
			{
				mRemoveParameterButton.Enabled = false;
				return;
			}
			mRemoveParameterButton.Enabled=(mParameterListView.SelectedItems.Count > 0);
		}

	}
}
