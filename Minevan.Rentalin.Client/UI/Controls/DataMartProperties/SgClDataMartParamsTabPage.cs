/*
 * Tab of the data mart properties dialog for editing the data mart's name/value parameters.
 * InitControl builds a list view with add and remove buttons and fills the list from the
 * SgDataMartModel's Parameters table. Afterwards the add and remove handlers change only the list
 * view and never the model. The Parameters property turns the current rows into a new Hashtable,
 * so a caller must read it to get the edited values. Selection changes run UpdateButtons, which
 * keeps the remove button enabled only while a row is selected.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartProperties
{
	public class SgClDataMartParamsTabPage : DxIDETabPage
	{
		/// <summary>
		/// Supplied by the constructor and read once in InitControl to seed the list; this page
		/// never writes to it.
		/// </summary>
		protected SgDataMartModel mDataMartModel;
		protected DxListView mParameterListView;
		protected DxButton mAddParameterButton;
		protected DxButton mRemoveParameterButton;

		public SgClDataMartParamsTabPage(DxIDETabControl aTabControl, SgDataMartModel aModel) : base(aTabControl)
		{
			mDataMartModel = aModel;
			// The model must be assigned before InitControl, which reads its parameters.
			InitControl();
		}

		private void InitControl()
		{
			Title = "Parámetros";

			// Create parameter ListView
			mParameterListView = new DxListView(ContainerForm);
			mParameterListView.Left = 8;
			mParameterListView.Top = 16;
			mParameterListView.Width = 300;
			mParameterListView.Height = 250;
			mParameterListView.View = View.Details;
			mParameterListView.AllowColumnReorder = false;
			mParameterListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			mParameterListView.SelectedIndexChanged += new EventHandler(ProcessParameterListViewSelectedIndexChanged);

			this.Controls.Add(mParameterListView);
			// Widths 123 + 173 = 296 fit inside the 300-pixel list.
			mParameterListView.Columns.Add("Nombre", 123, HorizontalAlignment.Left);
			mParameterListView.Columns.Add("Valor", 173, HorizontalAlignment.Left);

			// Populate list view with parameters.
			Hashtable parameters = mDataMartModel.Parameters;
			foreach (string key in parameters.Keys)
			{
				mParameterListView.AddItem(new ListViewItem(new string[] {key, (string)parameters[key]}));
			}

			//Create Add param button
			mAddParameterButton = new DxButton(ContainerForm);
			mAddParameterButton.Left = mParameterListView.Right + 6;
			mAddParameterButton.Top = 16;
			mAddParameterButton.Text = "Agregar";
			mAddParameterButton.Click += new EventHandler(ProcessAddParameterButtonClick);

			this.Controls.Add(mAddParameterButton);

			//Create Remove param button
			mRemoveParameterButton = new DxButton(ContainerForm);
			mRemoveParameterButton.Left = mParameterListView.Right + 6;
			mRemoveParameterButton.Top = 48;
			mRemoveParameterButton.Text = "Eliminar";
			// Starts disabled even after rows were loaded, since none is selected yet.
			mRemoveParameterButton.Enabled = false;
			mRemoveParameterButton.Click += new EventHandler(ProcessRemoveParameterButtonClick);

			this.Controls.Add(mRemoveParameterButton);
		}

		protected void ProcessAddParameterButtonClick(object aSource, EventArgs aEvent)
		{
			ArrayList paramControls = new ArrayList();

			DxTextBox paramName = new DxTextBox(ContainerForm);
			paramName.Name = "Nombre";
			paramName.Mandatory = true;
			paramName.AllowCertainChars = false;
			paramControls.Add(paramName);

			DxTextBox paramValue = new DxTextBox(ContainerForm);
			paramValue.Name = "Valor";
			paramValue.Mandatory = true;
			paramValue.AllowCertainChars = false;
			paramControls.Add(paramValue);

			DxParameterForm parameterForm = new DxParameterForm(paramControls);
			parameterForm.ShowDialog(this);

			// Cancel leaves the list as it was.
			if (parameterForm.OkPressed == false)
				return;

			//Check that to add param doesn't exist.
			string name = paramName.Text;
			int listCount = mParameterListView.Items.Count;
			// Case-sensitive ordinal comparison against the first column of each row, whether
			// loaded from the model or added here.
			for (int i=0; i<listCount; i++)
			{
				if (name == mParameterListView.Items[i].Text)
				{
					MessageBox.Show(ContainerForm, "Parámetro ya existente", "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			mParameterListView.AddItem(new ListViewItem(
				new string[] {name, paramValue.Text}));
		}

		protected void ProcessRemoveParameterButtonClick(object aSource, EventArgs aEvent)
		{
			if (mParameterListView.SelectedItems.Count == 0)
				return;

			ListViewItem item = mParameterListView.SelectedItems[0];
			int index = item.Index;
			mParameterListView.RemoveItem(item);
			// Example: removing index 0 of two rows leaves one row, min(0, 0) = 0, so the former
			// second row becomes selected. Removing the last remaining row gives -1 and selects
			// nothing.
			index = Math.Min(index, mParameterListView.Items.Count - 1);
			if (index >= 0)
			{
				mParameterListView.Items[index].Selected = true;
			}
		}

		protected void ProcessParameterListViewSelectedIndexChanged(object aSource, EventArgs aEvent)
		{
			UpdateButtons();
		}

		public DxListView ParameterListView
		{
			get { return mParameterListView; }
		}

		public Hashtable Parameters
		{
			get
			{
				// Rebuilt on every read. Seeded names came from Hashtable keys and the add handler
				// rejects repeats, so Add never meets a duplicate key.
				Hashtable parameters = new Hashtable();
				foreach (ListViewItem paramItem in mParameterListView.Items)
					parameters.Add(paramItem.Text, paramItem.SubItems[1].Text);

				return parameters;
			}
		}


		protected void UpdateButtons()
		{
			// An empty list cannot have a selection, so removal is disabled without checking
			// further.
			if (mParameterListView.Items.Count == 0)
			{
				mRemoveParameterButton.Enabled = false;
				return;
			}
			mRemoveParameterButton.Enabled = mParameterListView.SelectedItems.Count > 0;
		}
	}
}
