/*
 * Parameters tab that shows a report's name/value parameters in a two-column list, lets the user
 * add and remove entries, and rebuilds a Hashtable from the list on demand. The list is seeded
 * once from the model's Parameters table when the page is built, and later edits live only in the
 * list until a caller reads Parameters. Adding goes through a modal form with two mandatory text
 * boxes and rejects a name already in the list. Selection changes decide whether the remove button
 * is enabled.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using System;
using System.Collections;


namespace Minevan.Rentalin.Client.UI.Controls.ReportProperties
{
	public class SgClReportParamsTabPage : DxIDETabPage
	{
		protected SgReportModel mReportModel;
		protected DxListView mParameterListView;
		protected DxButton mAddParameterButton;
		protected DxButton mRemoveParameterButton;

		public SgClReportParamsTabPage(DxIDETabControl aTabControl, SgReportModel aModel) : 
			base(aTabControl)
		{
			mReportModel = aModel;

			InitControl();
		}


		private void InitControl()
		{
			Title = "Parámetros";

			mParameterListView = new DxListView(ContainerForm);
			mParameterListView.Left = 8;
			mParameterListView.Top = 16;
			mParameterListView.Width = 300;
			mParameterListView.Height = 250;
			mParameterListView.View = System.Windows.Forms.View.Details;
			mParameterListView.AllowColumnReorder = false;
			mParameterListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			// Hooked before any rows exist so every later selection change keeps the remove button
			// in step.
			mParameterListView.SelectedIndexChanged += new System.EventHandler(ProcessParameterListViewSelectedIndexChanged);

			Controls.Add(mParameterListView);

			mParameterListView.Columns.Add("Nombre",123, System.Windows.Forms.HorizontalAlignment.Left);
			mParameterListView.Columns.Add("Valor",173, System.Windows.Forms.HorizontalAlignment.Left);

			Hashtable lParameters = mReportModel.Parameters;
			
			// Each value is cast to string, so the model's table must hold string values;
			// Hashtable enumeration order is not defined, so rows need not follow the order the
			// parameters were stored in.
			foreach (string lParameterName in lParameters.Keys)
			{
				mParameterListView.AddItem(new System.Windows.Forms.ListViewItem(new string[]{lParameterName,(string)lParameters[lParameterName]}));
			}
			mAddParameterButton = new DxButton(ContainerForm);
			mAddParameterButton.Left = 314;
			mAddParameterButton.Top = 16;
			mAddParameterButton.Text = "Agregar";
			mAddParameterButton.Click += new EventHandler(ProcessAddParameterButtonClick);

			Controls.Add(mAddParameterButton);

			mRemoveParameterButton = new DxButton(ContainerForm);
			mRemoveParameterButton.Left = 314;
			mRemoveParameterButton.Top = 48;
			mRemoveParameterButton.Text = "Eliminar";
			// Starts disabled because nothing is selected yet; UpdateButtons turns it on once a
			// row is selected.
			mRemoveParameterButton.Enabled = false;
			mRemoveParameterButton.Click += new EventHandler(ProcessRemoveParameterButtonClick);

			Controls.Add(mRemoveParameterButton);

		}

		protected void ProcessAddParameterButtonClick(object aSource, EventArgs aEvent)
		{
			ArrayList lCustomControls = new ArrayList();
			DxTextBox lNameParameter = new DxTextBox(ContainerForm);
			lNameParameter.Name = "Nombre";
			lNameParameter.Mandatory = true;
			lCustomControls.Add(lNameParameter);

			DxTextBox lValueParameter = new DxTextBox(ContainerForm);
			lValueParameter.Name = "Valor";
			lValueParameter.Mandatory = true;
			lCustomControls.Add(lValueParameter);

			DxParameterForm lParameterForm = new DxParameterForm(lCustomControls);
			lParameterForm.ShowDialog(this);

			if (!lParameterForm.OkPressed)
			{
				return;
			}

			string lParName = lNameParameter.Text;
			int lCount;
            int i, C;

            lCount = mParameterListView.Items.Count;

			// Compares the new name with each row's first column using case-sensitive string
			// equality, so "Fecha" and "fecha" both get in. Unique names matter because the
			// Parameters getter uses Hashtable.Add, which throws on a repeated key.
			for (i = 0, C = lCount; i < C; i++)
			{
				if (lParName == mParameterListView.Items[i].Text)
				{
					System.Windows.Forms.MessageBox.Show(ContainerForm, "Parámetro ya existente", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}
			}
			mParameterListView.AddItem(new System.Windows.Forms.ListViewItem(new string[]{lParName,lValueParameter.Text}));
		}

		protected void ProcessRemoveParameterButtonClick(object aSource, EventArgs aEvent)
		{
			if (mParameterListView.SelectedItems.Count == 0)
			{
				return;
			}
			System.Windows.Forms.ListViewItem lListViewItem = mParameterListView.SelectedItems[0];
			int lIndex = lListViewItem.Index;

			mParameterListView.RemoveItem(lListViewItem);

			// Selection moves to the row that took the removed one's place, or to the new last
			// row. Removing index 2 of 3 rows leaves 2 and selects Min(2, 1) = 1; removing the
			// only row gives Min(0, -1) = -1 and selects nothing.
			lIndex = System.Math.Min(lIndex, mParameterListView.Items.Count - 1);
			if (lIndex >= 0)
			{
				mParameterListView.Items[lIndex].Selected = true;
			}
		}

		protected void ProcessParameterListViewSelectedIndexChanged(object aSource, EventArgs aEvent)
		{
			UpdateButtons();
		}

		#region Properties
		public DxListView ParameterListView
		{
			get {return mParameterListView;}
		}

		public Hashtable Parameters
		{
			// Built fresh on each read from the list rows, with the first column as key and the
			// second as value, so it reflects adds and removals made since the page was built.
			get
			{
				Hashtable lParameters = new Hashtable();

                foreach (System.Windows.Forms.ListViewItem lParameterListViewItem in mParameterListView.Items)
				{
					lParameters.Add(lParameterListViewItem.Text, lParameterListViewItem.SubItems[1].Text);
				}

				return lParameters;
			}
		}
		#endregion

		protected void UpdateButtons()
		{
			// An empty list can have no selection, so the button is disabled outright; otherwise
			// it follows whether any row is selected.
			if (mParameterListView.Items.Count == 0)
			{
				mRemoveParameterButton.Enabled = false;
				return;
			}
			mRemoveParameterButton.Enabled = (mParameterListView.SelectedItems.Count > 0);

		}
	}
}
