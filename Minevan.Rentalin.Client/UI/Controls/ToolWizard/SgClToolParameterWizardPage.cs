/*
 * Builds a wizard page where the user picks an Excel tool file and assembles a list of data
 * sources. The constructor lays out the controls, then adds a root node tagged with the
 * data-source manager. Each data-source node goes directly under that root, tagged with its
 * SgDataSourceModel. "Aumentar" adds one chosen through a selection dialog, "Remover" deletes the
 * selected one, and DataSourcesList turns the root's children into a list of IDs. The file path
 * reaches the disabled text box only through the "Buscar" file dialog.
 */
using System;
using System.Windows.Forms;
using System.Collections;

using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.ToolWizard
{
    public class SgClToolParameterWizardPage : DxWizardPage
    {
        protected DxLabel mToolFileLabel;
        protected DxTextBox mToolFileTextBox;
        protected DxButton mToolFileButton;

        protected DxTreeView mDataSourcesTreeView;
        protected DxLabel mDataSourcesLabel;
        protected DxButton mAddDataSourceButton;
        protected DxButton mRemoveDataSourceButton;

        
        //---------------
        // Constructor(s)
        //---------------

        public SgClToolParameterWizardPage( SgClToolWizardControl aControl ) : base( aControl )
        {
            InitControl();
            
            // InitControl must run first, because the root node is added to the tree view it
            // creates. Subclasses append their data sources under this root after this constructor
            // returns.
            PopulateDataSourcesTreeView();
        }

        #region private methods

        private void InitControl() 
        {
            //Tool file
            mToolFileLabel = new DxLabel( mContainerForm );
            mToolFileLabel.Left = 8;
            mToolFileLabel.Top = 18;
            mToolFileLabel.Text = "Archivo:";
            this.Controls.Add(mToolFileLabel);	
			
            mToolFileTextBox = new DxTextBox ( mContainerForm );
            mToolFileTextBox.Left = 125;
            mToolFileTextBox.Top = mToolFileLabel.Top;
            mToolFileTextBox.Width = 300;
            // A disabled box cannot be typed into, so the path changes only through
            // SearchFileEvent.
            mToolFileTextBox.Enabled = false;
            mToolFileTextBox.Multiline = false;
            mToolFileTextBox.Mandatory = true;
            mToolFileTextBox.Name = "Archivo:";
            this.Controls.Add(mToolFileTextBox);

            mToolFileButton = new DxButton ( mContainerForm );
            mToolFileButton.Text = "Buscar";
            // The button is right-aligned with the text box. It sits below the label, 2 pixels
            // under the label's bottom, rather than beside the box.
            mToolFileButton.Left = mToolFileTextBox.Left + mToolFileTextBox.Width - mToolFileButton.Width;
            mToolFileButton.Top = mToolFileLabel.Top + mToolFileLabel.Height + 2;
            mToolFileButton.Click +=new EventHandler(SearchFileEvent);
            this.Controls.Add(mToolFileButton);

            //Data Sources
            mDataSourcesTreeView = new DxTreeView( mContainerForm );
            
            mDataSourcesLabel = new DxLabel ( mContainerForm );
            mDataSourcesLabel.Top = mToolFileButton.Top + mToolFileButton.Height + 5;
            mDataSourcesLabel.Left = 8;
            // The line break splits the label over two lines, and the extra 5 pixels of height
            // leave room for the second line.
            mDataSourcesLabel.Text = "Fuentes de\ndatos:";
            mDataSourcesLabel.Height += 5;
            this.Controls.Add( mDataSourcesLabel );

            mDataSourcesTreeView = new DxTreeView( mContainerForm );
            mDataSourcesTreeView.Top = mDataSourcesLabel.Top + 2;
            mDataSourcesTreeView.Left = 125;
            mDataSourcesTreeView.Width = 300;
            mDataSourcesTreeView.Height = 150;
            this.Controls.Add( mDataSourcesTreeView );

            mAddDataSourceButton = new DxButton( mContainerForm );
            mAddDataSourceButton.Top = mDataSourcesTreeView.Top + mDataSourcesTreeView.Height + 5;
            mAddDataSourceButton.Left = 125;
            mAddDataSourceButton.Text = "Aumentar";
            mAddDataSourceButton.Click += new EventHandler( this.AddSourceEvent );
            this.Controls.Add( mAddDataSourceButton );

            mRemoveDataSourceButton = new DxButton( mContainerForm );
            mRemoveDataSourceButton.Top = mAddDataSourceButton.Top;
            // The remove button is right-aligned with the tree, in the same row as the add button,
            // so the two buttons span the tree's width.
            mRemoveDataSourceButton.Left = mDataSourcesTreeView.Left + mDataSourcesTreeView.Width - mRemoveDataSourceButton.Width;
            mRemoveDataSourceButton.Text = "Remover";
            mRemoveDataSourceButton.Click += new EventHandler( this.RemoveSourceEvent );
            this.Controls.Add( mRemoveDataSourceButton );
        }

        protected void AddSourceEvent( Object aSource, EventArgs aEvent )
        {
            SgClSelectDataSourceForm lForm = new SgClSelectDataSourceForm();
            lForm.ShowDialog();

            // A cancelled dialog leaves the tree unchanged.
            if ( !lForm.OkPressed )
            {
                return;
            }

            // The chosen model is read from the Tag of the node selected in the dialog's own tree.
            SgDataSourceModel lDSModel = (SgDataSourceModel)lForm.DataSourceFolderTreeView.SelectedNode.Tag;

            // A model already in the tree is not added again, so choosing the same source twice
            // still gives one node.
            if ( mDataSourcesTreeView.GetNodeByTag( lDSModel ) == null )
            {
                DxTreeNode lNode = new DxTreeNode( this.ContainerForm, lDSModel.Name );
                lNode.Tag = lDSModel; 
                lNode.ImageIndex = 2;
                lNode.SelectedImageIndex = 2;
                mDataSourcesTreeView.RootNode.Nodes.Add( lNode );
                // Selecting the new node lets "Remover" act on it straight away.
                mDataSourcesTreeView.SetSelectedNode( lNode );
            }
        }

        protected void RemoveSourceEvent( Object aSource, EventArgs aEvent )
        {
            // The type check excludes the root, whose Tag is the manager rather than a data-source
            // model. Only data-source nodes can be removed.
            if ( mDataSourcesTreeView.SelectedNode != null &&
                 mDataSourcesTreeView.SelectedNode.Tag is SgDataSourceModel )
            {
                DxTreeNode lNode = (DxTreeNode) mDataSourcesTreeView.SelectedNode;
                // Selection moves to the root before the node is removed, so the root is selected
                // afterwards.
                mDataSourcesTreeView.SetSelectedNode( mDataSourcesTreeView.RootNode );
                mDataSourcesTreeView.RemoveTreeNode( lNode );
            }
        }

        private void SearchFileEvent(object sender, EventArgs e)
        {
            OpenFileDialog lFileDialog = new OpenFileDialog();
            // Only .xls files are offered. CheckFileExists makes the dialog accept only a file
            // that exists.
            lFileDialog.Filter = "Herramienta Excel (*.xls)|*.xls";
            lFileDialog.Multiselect = false;
            lFileDialog.ReadOnlyChecked = true;
            lFileDialog.RestoreDirectory = true;
            lFileDialog.Title = "Escoja un archivo Excel";
            lFileDialog.CheckFileExists = true;

            // On cancel, the previous path stays in the box.
            if ( lFileDialog.ShowDialog() == DialogResult.OK )
            {
                mToolFileTextBox.Text = lFileDialog.FileName;
            }
        }
        #endregion

        public DxTextBox ToolFileTextBox
        {
            get
            {
                return mToolFileTextBox;
            }
        }

        public ArrayList DataSourcesList
        {
            get
            {
                // The list is built fresh on every read, sized to the root's child count, with IDs
                // in tree order. An empty tree gives an empty list. Each child's Tag is cast to
                // SgDataSourceModel, which matches the nodes added by AddSourceEvent and by the
                // subclass's population code.
                ArrayList lIdList = new ArrayList( mDataSourcesTreeView.RootNode.Nodes.Count );
                SgDataSourceModel lDataSource;

                foreach ( TreeNode lNode in mDataSourcesTreeView.RootNode.Nodes )
                {
                    lDataSource = (SgDataSourceModel) lNode.Tag;
                    lIdList.Add( lDataSource.ID );
                }

                return lIdList;
            }
        }

        protected void PopulateDataSourcesTreeView()
        {
            DxResourceManager lRM = SgClApplication.Application.MainForm.ResourceManager;
			
            // The order in which images are added sets their indices: 0 is the closed folder, 1
            // the open folder, and 2 the data source, which is the index every data-source node
            // uses.
            ImageList lImageList = new ImageList();
            lImageList.ColorDepth = ColorDepth.Depth32Bit;
            lImageList.Images.Add( lRM.GetImage( "ClosedFolder16" ) );
            lImageList.Images.Add( lRM.GetImage( "OpenFolder16" ) );
            lImageList.Images.Add( lRM.GetImage( "DataSource16" ) );
            mDataSourcesTreeView.ImageList = lImageList;
            
            DxTreeNode lDSRootNode = new DxTreeNode( this.ContainerForm, "Fuentes de datos" );
            lDSRootNode.ImageIndex = 0;
            lDSRootNode.SelectedImageIndex = 1;
            // Tagging the root with the manager, not with a data-source model, is what keeps
            // RemoveSourceEvent from deleting it.
            lDSRootNode.Tag = ((SgClMainModel) SgClApplication.Application.MainModel).DataSourceModelManager;
            mDataSourcesTreeView.Nodes.Add( lDSRootNode );
        }
    }
}
