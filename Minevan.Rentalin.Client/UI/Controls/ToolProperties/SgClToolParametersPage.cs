/*
 * Shows an existing tool's data sources on the tool wizard page layout. The base constructor
 * builds the controls and the empty "Fuentes de datos" root; this constructor then stores the
 * model and lists the model's data sources under that root. The file box and the tree are narrowed
 * to 250, and their right-aligned buttons are moved to match.
 */
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.ToolWizard;

namespace Minevan.Rentalin.Client.UI.Controls.ToolProperties
{
    public class SgClToolParametersPage : Minevan.Rentalin.Client.UI.Controls.ToolWizard.SgClToolParameterWizardPage
    {
        protected SgToolModel mToolModel;

        /// <summary>
        /// The base constructor runs first, so the controls and the root node already exist when
        /// mToolModel is set and the tree is filled.
        /// </summary>
        public SgClToolParametersPage( DxForm aContainerForm, SgToolModel aModel ) : 
                base( new SgClToolWizardControl( aContainerForm ) )
        {
            mToolModel = aModel;
            InitControl();
        }

        private void InitControl()
        {
            mToolFileTextBox.Width = 250;
            // Keeps the button flush with the box's right edge. With a 75-wide button, for
            // example, Left becomes 125 + 250 - 75 = 300.
            mToolFileButton.Left = mToolFileTextBox.Left + mToolFileTextBox.Width - mToolFileButton.Width;
            mToolFileTextBox.Mandatory = false;	

            mDataSourcesTreeView.Width = 250;
            mRemoveDataSourceButton.Left = mDataSourcesTreeView.Left + mDataSourcesTreeView.Width - mRemoveDataSourceButton.Width;

            PopulateDataSourcesTreeView();
        }

        protected void PopulateDataSourcesTreeView()
        {
            int lNoOfDataSources = mToolModel.DatasourceIDs.Count;

            if ( lNoOfDataSources == 0 )
            {
                return;
            }

            SgDataSourceModel lDataSource;
            DxTreeNode lNode;

            foreach ( int lDSID in mToolModel.DatasourceIDs )
            {
                lDataSource = (SgDataSourceModel) SgMainModel.MainModel.DataSourceModelManager.GetModelByID( lDSID );

                // IDs whose model is already listed are skipped, so a duplicated ID still gives
                // only one node.
                if ( mDataSourcesTreeView.GetNodeByTag( lDataSource ) == null )
                {
                    lNode = new DxTreeNode( this.ContainerForm, lDataSource.Name );
                    lNode.Tag = lDataSource; 
                    // Index 2 is the third image the base page loads, the data-source icon.
                    lNode.ImageIndex = 2;
                    lNode.SelectedImageIndex = 2;
                    mDataSourcesTreeView.RootNode.Nodes.Add( lNode );
                    // Each added node becomes selected, so the last one added ends up selected.
                    mDataSourcesTreeView.SetSelectedNode( lNode );
                }
            }
        }
	}
}
