/*
 * Shows a report book's name/value parameters in a two-column list and lets the user add or remove
 * entries. The list is filled from the model's Parameters when the page is built. Adding and
 * removing change only the list view. The Parameters property builds a fresh Hashtable from the
 * current rows, so edits reach the model only if a caller copies that table back. The remove
 * button is enabled only while a row is selected.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.ReportBookProperties
{
    /// <summary>
    /// Summary description for SgClReportBookParametersTabPage.
    /// </summary>
    public class SgClReportBookParametersTabPage : DxIDETabPage
    {
        #region Member variables

        /// <summary>		
        /// Member variable storing the reference to the model instance associated with the user page. 
        /// </summary>
        protected SgReportBookModel mReportBookModel;

        /// <summary>
        /// One row per parameter: the item text is the name and the second subitem is the value.
        /// </summary>
        protected DxListView mParameterListView;

        protected DxButton mAddParameterButton;

        protected DxButton mRemoveParameterButton;

        #endregion
        #region Constructors

        /// <summary>
        /// The model is stored before InitControl runs, because InitControl reads its parameters.
        /// </summary>
        public SgClReportBookParametersTabPage(DxIDETabControl aTabControl, SgReportBookModel aModel) : base(aTabControl)
        {
            mReportBookModel = aModel;
            InitControl();
        }
        #endregion        
        #region Initialization

        private void InitControl()
        {
            Title = "Parámetros";

            mParameterListView = new DxListView(ContainerForm);
            mParameterListView.Left = 8;
            mParameterListView.Top = 16;
            mParameterListView.Width = 300;
            mParameterListView.Height = 250;
            mParameterListView.View = View.Details;
            mParameterListView.AllowColumnReorder = false;
            mParameterListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            mParameterListView.SelectedIndexChanged += new EventHandler(ProcessParameterListViewSelectedIndexChanged);
            Controls.Add(mParameterListView);

            mParameterListView.Columns.Add("Nombre", 123, HorizontalAlignment.Left);
            mParameterListView.Columns.Add("Valor", 173, HorizontalAlignment.Left);
            
            Hashtable lParameters = mReportBookModel.Parameters;
            // Rows follow Hashtable enumeration order, which is unspecified. The (String) cast
            // requires every stored value to be a string.
            foreach (string lName in lParameters.Keys)
            {
                mParameterListView.AddItem(
                    new ListViewItem(
                        new String[] { lName, (String)lParameters[lName] }
                    )
                );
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
            // Starts disabled because no row is selected yet.
            mRemoveParameterButton.Enabled = false;
            mRemoveParameterButton.Click += new EventHandler(ProcessRemoveParameterButtonClick);
            Controls.Add(mRemoveParameterButton);
        }
        #endregion
        #region Event handlers
        
        /// <summary>
        /// Asks for a name and a value in a parameter form, with both fields mandatory, then
        /// appends them as a new row unless the name already exists.
        /// </summary>
        protected void ProcessAddParameterButtonClick(object aSource, EventArgs aEvent)
        {
            ArrayList lArrayList = new ArrayList();

            DxTextBox lNameTextBox = new DxTextBox(ContainerForm);
            lNameTextBox.Name = "Nombre";
            lNameTextBox.Mandatory = true;
            lNameTextBox.AllowCertainChars = false;
            lArrayList.Add(lNameTextBox);

            DxTextBox lValueTextBox = new DxTextBox(ContainerForm);
            lValueTextBox.Name = "Valor";
            lValueTextBox.Mandatory = true;
            lValueTextBox.AllowCertainChars = false;
            lArrayList.Add(lValueTextBox);
            
            DxParameterForm lParameterForm = new DxParameterForm(lArrayList);
            lParameterForm.ShowDialog(this);

            // Cancelling the form leaves the list unchanged.
            if (!lParameterForm.OkPressed)
            {
                return;
            }

            string lParameterName = lNameTextBox.Text;
            
            int lItems = mParameterListView.Items.Count; 
            // Names are compared exactly against the first column. A duplicate shows an error and
            // adds nothing, which keeps Hashtable.Add in Parameters from failing on a repeated
            // key.
            for (int lPos = 0; lPos < lItems; lPos++)
            {
                if (lParameterName == mParameterListView.Items[lPos].Text)
                {
                    MessageBox.Show(ContainerForm, "Parámetro ya existente",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            
            mParameterListView.AddItem(
                new ListViewItem(
                    new String[] { lParameterName, lValueTextBox.Text }
                )
            );
        }        
			
        protected void ProcessRemoveParameterButtonClick(object aSource, EventArgs aEvent)
        {
            if (mParameterListView.SelectedItems.Count == 0)
            {
                return;
            }

            // Only the first selected row is removed.
            ListViewItem lListViewItem = mParameterListView.SelectedItems[0];
            int lIndex = lListViewItem.Index;
            mParameterListView.RemoveItem(lListViewItem);

            // After removal, the row now at the same index is selected, or the last row if the
            // removed one was last. For example, removing index 2 of 3 rows gives Min(2, 1) = 1.
            // An emptied list gives -1, so nothing is selected.
            lIndex = Math.Min(lIndex, mParameterListView.Items.Count - 1);
			if (lIndex >= 0)
            {
                mParameterListView.Items[lIndex].Selected = true;
            }
        }

        /// <summary>
        /// Selection changes re-evaluate whether the remove button may be used.
        /// </summary>
        protected void ProcessParameterListViewSelectedIndexChanged(object aSource, EventArgs aEvent)
        {
            UpdateButtons();
        }
        #endregion
        #region Public methods

        public DxListView ParameterListView
        {
            get { return mParameterListView; }
        }

        /// <returns>A Hashtable containing the current parameters listed in ParameterListView.</returns>
        public Hashtable Parameters
        {
            get
            {
                // A new table is built on every read, so callers get a snapshot that later list
                // edits do not change.
                Hashtable lReturn = new Hashtable();
                
                foreach (ListViewItem lItem in mParameterListView.Items)
                {
                    // Hashtable.Add throws on a duplicate key; the add handler's name check and
                    // the unique keys of the initial load keep row names distinct.
                    lReturn.Add(lItem.Text, lItem.SubItems[1].Text);
                }

                return lReturn;
            }
        }
        #endregion

        protected void UpdateButtons()
        {
            // With no rows nothing can be selected, so the button is disabled without checking the
            // selection.
            if (mParameterListView.Items.Count == 0)
            {
                mRemoveParameterButton.Enabled = false;
                return;
            }
            
            mRemoveParameterButton.Enabled = (mParameterListView.SelectedItems.Count > 0);
        }
    }
}
