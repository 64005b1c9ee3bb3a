/*
 * Wizard page where the user builds a list of named parameters for a report book and chooses
 * whether a report is created right away. The add button opens a modal form asking for a name and
 * a value, and it appends a row unless that name is already listed. The remove button deletes the
 * selected row and moves the selection to a neighbouring row. Selection changes call
 * UpdateButtons, which keeps the remove button enabled only while a row is selected. Callers read
 * the result through Parameters, which turns the rows into a name-to-value table, and through
 * CreateReportInmediatly.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls.Permissions;

namespace Minevan.Rentalin.Client.UI.Controls.ReportBookWizard
{
	/// <summary>
	/// Summary description for ReportBookParameterWizardPage.
	/// </summary>
	public class SgClReportBookParameterWizardPage : DxWizardPage
	{
		#region Attributes

		/// <summary>
		/// Two columns: the parameter name is the item text and its value is sub-item 1. Parameters
		/// relies on that layout.
		/// </summary>
		protected DxListView mParameterListView;

		protected DxButton mAddParameterButton;

		protected DxButton mRemoveParameterButton;

		protected SgClPCheckBox mCreateReportCheckBox;

		#endregion
 
		#region Constructor

		public SgClReportBookParameterWizardPage(SgClReportBookWizardControl aControl) :base(aControl)
		{
			InitControl();
		}

		#endregion

		#region Methods

		private void InitControl() 
		{
			mParameterListView = new DxListView(mContainerForm);
			mParameterListView.Left = 8;
			mParameterListView.Top = 16;
			mParameterListView.Width = 350;
			mParameterListView.Height = 225;
			mParameterListView.View = View.Details;
			mParameterListView.AllowColumnReorder = false;
			mParameterListView.HeaderStyle = ColumnHeaderStyle.Clickable;
			mParameterListView.SelectedIndexChanged +=new EventHandler(ProcessParameterListViewSelectedIndexChanged);
			this.Controls.Add(mParameterListView);
			// Column widths of 148 + 198 = 346 pixels fit inside the 350-pixel list.
			mParameterListView.Columns.Add("Nombre", 148, HorizontalAlignment.Left);
			mParameterListView.Columns.Add("Valor", 198, HorizontalAlignment.Left);

			//Añade botones
			mAddParameterButton = new DxButton(mContainerForm);
			mAddParameterButton.Left = 364;
			mAddParameterButton.Top = 16;
			mAddParameterButton.Text = "Agregar";
			mAddParameterButton.Click +=new EventHandler(ProcessAddParameterButtonClick);
			this.Controls.Add(mAddParameterButton);

			mRemoveParameterButton = new DxButton(mContainerForm);
			mRemoveParameterButton.Left = 364;
			mRemoveParameterButton.Top = 48;
			mRemoveParameterButton.Text = "Eliminar";
			// Starts disabled because the list starts empty; after that, UpdateButtons sets it on
			// each selection change.
			mRemoveParameterButton.Enabled = false;
			mRemoveParameterButton.Click +=new EventHandler(ProcessRemoveParameterButtonClick);
			this.Controls.Add(mRemoveParameterButton);

			mCreateReportCheckBox = new SgClPCheckBox(mContainerForm);
			mCreateReportCheckBox.Left = mParameterListView.Left;
			mCreateReportCheckBox.Top = mParameterListView.Top + mParameterListView.Height + 5;
			mCreateReportCheckBox.Text = "Crear reporte inmediatamente";
			mCreateReportCheckBox.Width +=100;
			mCreateReportCheckBox.Checked = true;
			// The box starts checked, and the Unchecked state for users without the
			// ReportBookCreateReport permission is assigned before VerifyPermission is called.
			mCreateReportCheckBox.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookCreateReport) as SgPermissionModel;
			mCreateReportCheckBox.UserHasNotPermissionCheckboxState = SgClPCheckBox.CheckBoxStatePermission.Unchecked;
			mCreateReportCheckBox.VerifyPermission();
			this.Controls.Add(mCreateReportCheckBox);
		}

		/// <summary>
		/// Agrega un nuevo parámetro. Muestra un formulario con dos textbox obligatorios, en
		/// donde el usuario ingresa el nombre y el valor del parámetro.
		/// </summary>
		protected void ProcessAddParameterButtonClick(object aSource, EventArgs aEvent) 
		{
			ArrayList lInputControls = new ArrayList();

			DxTextBox lNameTextBox = new DxTextBox(mContainerForm);			
			lNameTextBox.Name = "Nombre";
			lNameTextBox.Mandatory = true;
			lNameTextBox.AllowCertainChars = false;
			lInputControls.Add(lNameTextBox);

			DxTextBox lValueTextBox = new DxTextBox(mContainerForm);
			lValueTextBox.Name = "Valor";
			lValueTextBox.Mandatory = true;
			lValueTextBox.AllowCertainChars = false;
			lInputControls.Add(lValueTextBox);

			DxParameterForm lDxf= new DxParameterForm(lInputControls);
			lDxf.ShowDialog(this);
			// Cancelling the dialog leaves the list untouched.
			if (! lDxf.OkPressed) 
			{
				return;
			}

			string lName = lNameTextBox.Text;
			int lParameterCount;

			//Determina si ya existe un parámetro con ese nombre, en ese caso no se considera válido
			for (lParameterCount = mParameterListView.Items.Count; lParameterCount > 0; lParameterCount--) 
			{	
				if (lName == mParameterListView.Items[lParameterCount - 1].Text) 
				{
					MessageBox.Show(mContainerForm, "Parámetro ya existente", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);					
					return;
				}
			}

			mParameterListView.AddItem(new ListViewItem(new String[]{lName, lValueTextBox.Text}));
		}

		protected void ProcessRemoveParameterButtonClick(object aSource, EventArgs aEvent) 
		{
			if (mParameterListView.SelectedItems.Count == 0) 
			{
				return;
			}

			// Only the first selected row is removed, even when several rows are selected.
			ListViewItem lSelectedItem = mParameterListView.SelectedItems[0];
			int lNewSelectedIndex = lSelectedItem.Index;
			mParameterListView.RemoveItem(lSelectedItem);

			// Reselects the row that took the removed one's place, or the new last row. Removing
			// index 2 of 3 rows gives Min(2, 1) = 1; removing the only row gives -1, and nothing
			// is selected.
			lNewSelectedIndex = Math.Min(lNewSelectedIndex, mParameterListView.Items.Count-1);
			if (lNewSelectedIndex >=0) 
			{
				mParameterListView.Items[lNewSelectedIndex].Selected = true;
			}
		}

		protected void ProcessParameterListViewSelectedIndexChanged(object aSource, EventArgs aEvent) 
		{
			UpdateButtons();			
		}

		#endregion

		#region Properties

		public DxListView ParameterListView 
		{
			get 
			{
				return mParameterListView;
			}
		}

		public Hashtable Parameters 
		{
			get 
			{
				// Built anew on every read, keyed by name with the value column as the value; an
				// empty list gives an empty table.
				Hashtable lParams = new Hashtable();
				foreach (ListViewItem lLvi in mParameterListView.Items) 
				{
					lParams.Add(lLvi.Text, lLvi.SubItems[1].Text);
				}

				return lParams;
			}
		}

		public bool CreateReportInmediatly 
		{
			get 
			{
				return mCreateReportCheckBox.Checked;
			}
		}

		#endregion

		#region Help methods

		protected void UpdateButtons() 
		{
			//No hay nada seleccionado, o no hay nada que borrar
			if (mParameterListView.Items.Count == 0) 
			{
				mRemoveParameterButton.Enabled = false;
				return;
			}

			//Habilita botón eliminar parámetro de acuerdo a si hay seleccionado o no
			mRemoveParameterButton.Enabled = mParameterListView.SelectedItems.Count > 0;
		}
		#endregion
		
	}
}
