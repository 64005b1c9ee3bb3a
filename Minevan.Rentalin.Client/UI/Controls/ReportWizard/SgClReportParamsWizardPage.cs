/*
 * Shows a wizard page where the user builds a list of named string parameters for a report. The
 * Add button opens a modal form asking for a name and a value, then appends a row unless that name
 * is already listed. The Remove button deletes the selected row and moves the selection to a
 * neighbouring row. Selection changes drive UpdateButtons, which enables Remove only while a row
 * is selected, and Parameters turns the rows into a name-to-value table.
 */
#region Using directives

using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard
{
    /// <summary>
    /// Página de parámetros del asistente de reportes.
    /// </summary>
    public class SgClReportParamsWizardPage : DxWizardPage
    {
        #region Protected variables

        /// <summary>
        /// Lista de parámetros.
        /// </summary>
        protected DxListView mParameterListView;

        /// <summary>
        /// Botón agregar parámetros.
        /// </summary>
        protected DxButton mAddParameterButton;

        /// <summary>
        /// Botón quitar parámetros.
        /// </summary>
        protected DxButton mRemoveParameterButton;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="aControl">Control que contiene la página.</param>
        public SgClReportParamsWizardPage(SgClReportWizardControl aControl)
            : base(aControl)
        {
            // Creates the list and buttons here, so the fields exist as soon as the page is
            // constructed.
            InitControl();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Crea los controles gráficos.
        /// </summary>
        private void InitControl()
        {
            //ParameterListView
            mParameterListView = new DxListView(mContainerForm);

            mParameterListView.Left = 8;
            mParameterListView.Top = 16;
            mParameterListView.Width = 350;
            mParameterListView.Height = 225;
            mParameterListView.View = View.Details;
            mParameterListView.AllowColumnReorder = false;
            // Column headers cannot be clicked or reordered, so column 0 holds the name and column
            // 1 the value, which Parameters relies on.
            mParameterListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            mParameterListView.SelectedIndexChanged +=
              new EventHandler(ProcessParameterListViewSelectedIndexChanged);

            Controls.Add(this.mParameterListView);

            mParameterListView.Columns.Add("Nombre", 148, HorizontalAlignment.Left);
            mParameterListView.Columns.Add("Valor", 198, HorizontalAlignment.Left);

            //AddParameterButton
            mAddParameterButton = new DxButton(mContainerForm);

            mAddParameterButton.Left = 364;
            mAddParameterButton.Top = 16;
            mAddParameterButton.Text = "Agregar";
            mAddParameterButton.Click +=
              new EventHandler(ProcessAddParameterButtonClick);
            Controls.Add(this.mAddParameterButton);

            //RemoveParameterButton
            mRemoveParameterButton = new DxButton(mContainerForm);

            mRemoveParameterButton.Left = 364;
            mRemoveParameterButton.Top = 48;
            mRemoveParameterButton.Text = "Eliminar";
            // Remove starts disabled because the list starts empty. UpdateButtons enables it once
            // a row is selected.
            mRemoveParameterButton.Enabled = false;
            mRemoveParameterButton.Click +=
              new EventHandler(ProcessRemoveParameterButtonClick);
            Controls.Add(this.mRemoveParameterButton);
        }

        /// <summary>
        /// Procesa el evento AddParameterButtonClick.
        /// </summary>
        /// <param name="aSource">Quien envió el evento.</param>
        /// <param name="aEvent">Parámetros del evento.</param>
        protected void ProcessAddParameterButtonClick(object aSource, EventArgs aEvent)
        {
            ArrayList aControls = new ArrayList();

            DxTextBox aNameTextBox = new DxTextBox(mContainerForm);
            aNameTextBox.Name = "Nombre";
            aNameTextBox.Mandatory = true;
            aControls.Add(aNameTextBox);

            DxTextBox aValueTextBox = new DxTextBox(mContainerForm);
            aValueTextBox.Name = "Valor";
            aValueTextBox.Mandatory = true;
            aControls.Add(aValueTextBox);

            // ShowDialog blocks until the form closes. OkPressed tells whether the user confirmed;
            // otherwise the entered text is discarded.
            DxParameterForm aParameterForm = new DxParameterForm(aControls);
            aParameterForm.ShowDialog(this);

            if (!aParameterForm.OkPressed)
            {
                return;
            }

            string aName = aNameTextBox.Text;
            int aLength = mParameterListView.Items.Count;

            // Names are compared by exact, case-sensitive string equality against each row's first
            // column, so "Id" and "id" count as different parameters.
            for (int i = 0; i < aLength; i++)
            {
                if (aName == mParameterListView.Items[i].Text)
                {
                    MessageBox.Show(
                        mContainerForm, 
                        "Parámetro ya existente", 
                        "Error", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);
                    return;
                }
            }

            // Column order matches the headers: the name comes first, and the value is the single
            // subitem that Parameters reads.
            mParameterListView.AddItem(
                new ListViewItem(
                    new string[] { aName, aValueTextBox.Text }));
        }

        /// <summary>
        /// Procesa el evento RemoveParameterButtonClick.
        /// </summary>
        /// <param name="aSource">Quien envió el evento.</param>
        /// <param name="aEvent">Parámetros del evento.</param>
        protected void ProcessRemoveParameterButtonClick(
            object aSource,
            EventArgs aEvent)
        {
            if (0 == mParameterListView.SelectedItems.Count)
            {
                return;
            }

            // Only the first selected row is removed.
            ListViewItem aItem = mParameterListView.SelectedItems[0];
            int aIndex = aItem.Index;

            mParameterListView.RemoveItem(aItem);
            // Selects the row that moved into the removed row's place, or the new last row when
            // the last one was removed. With rows a, b and c and c removed, index 2 becomes min(2,
            // 1) = 1, so b is selected. After removing the only row the index is -1 and nothing is
            // selected.
            aIndex = Math.Min(aIndex, mParameterListView.Items.Count - 1);

            if (0 <= aIndex)
            {
                mParameterListView.Items[aIndex].Selected = true;
            }
        }

        /// <summary>
        /// Procesa el evento ParameterListViewSelectedIndexChanged.
        /// </summary>
        /// <param name="aSource">Quien envió el evento.</param>
        /// <param name="aEvent">Parámetros del evento.</param>
        protected void ProcessParameterListViewSelectedIndexChanged(
            object aSource,
            EventArgs aEvent)
        {
            // Selecting a row after a removal also raises this event, which keeps Remove enabled
            // while rows remain.
            UpdateButtons();
        }

        #endregion

        #region Public properties

        public DxListView ParameterListView
        {
            get { return mParameterListView; }
        }

        /// <summary>
        /// Obtiene los parámetros.
        /// </summary>
        /// <value>Los parámetros.</value>
        public Hashtable Parameters
        {
            get
            {
                Hashtable parameters = new Hashtable();

                foreach (ListViewItem listViewItem in mParameterListView.Items) 
                {
                    // Hashtable.Add throws on a repeated key, so this relies on the Add button's
                    // check keeping names unique. A new table is built on every read.
                    parameters.Add(listViewItem.Text, 
                        listViewItem.SubItems[1].Text);
                }

                return parameters;
            }
        }

        #endregion

        #region Protected methods

        protected void UpdateButtons()
        {
            // With no rows there can be no selection, so Remove is disabled without looking at
            // SelectedItems.
            if (0 == mParameterListView.Items.Count)
            {
                mRemoveParameterButton.Enabled = false;
                return;
            }

            mRemoveParameterButton.Enabled = 
                mParameterListView.SelectedItems.Count > 0;
        }

        #endregion
    }
}
