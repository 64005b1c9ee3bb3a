/*
 * Wizard panel for choosing a data-mart cube from a tree and showing a read-only description of
 * whatever node is selected. Selecting a node that carries a cube model records that cube, enables
 * the cube-description button and stores the cube in the button's Tag; any other node clears all
 * three. CubeID and DataSourceID read from the recorded cube and return 0 when none is recorded.
 * Setting CubeID finds the cube's tree node and selects it, which runs the same selection handler.
 */
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using System;
using System.Windows.Forms;


namespace Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels
{
	public class SgClCubeConfigPanel : DxPanel
    {
        #region Declaration of Attributes

        protected SgClSelectDataMartCubeTreeView mTreeView;
		
		protected DxGroupBox mDescriptionGroupBox;
		protected DxTextArea mDescriptionTextArea;
        protected DxButton mCubeDescriptionButton;

        protected SgCubeModel mCubeModel;

        #endregion

        public SgClCubeConfigPanel(DxForm aContainerForm, SgCubeModel aCubeModel) : base(aContainerForm)
        {
            // The given cube is only remembered; no tree node is selected here, so CubeID reports
            // this cube until a node selection replaces it.
            mCubeModel = aCubeModel;
            Initialize();
        }

        public SgClCubeConfigPanel(DxForm aContainerForm) : base(aContainerForm)
        {
            // With no cube, CubeID and DataSourceID read 0 until a cube node is selected.
            mCubeModel = null;
            Initialize();
        }

        protected void Initialize()
        {
			DockPadding.All = 8;

			mTreeView = new SgClSelectDataMartCubeTreeView(mContainerForm);
			mTreeView.Dock = DockStyle.Fill;
			mTreeView.Mandatory = true;
			mTreeView.AfterSelect += new TreeViewEventHandler(ProcessTreeNodeSelected);
			Controls.Add(mTreeView);
			
			mCubeDescriptionButton = new DxButton(mContainerForm);
			mCubeDescriptionButton.Text = "Descripción de base de datos";
            // Disabled until a cube node is selected; the selection handler enables it and hands
            // it the cube through Tag.
            mCubeDescriptionButton.Enabled = false;
			mCubeDescriptionButton.Dock = DockStyle.Right;
            mCubeDescriptionButton.Action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.RENTALIN_CUBE_DESCRIPTION_QUERY);

			mDescriptionGroupBox = new DxGroupBox(mContainerForm);
			mDescriptionGroupBox.Text = "Descripción";
			mDescriptionGroupBox.Dock = DockStyle.Bottom;

			mDescriptionTextArea = new DxTextArea(mContainerForm);
			mDescriptionTextArea.Dock = DockStyle.Fill;
            mDescriptionTextArea.ScrollBars = ScrollBars.Vertical;
			mDescriptionTextArea.KeyPress += new KeyPressEventHandler(DescriptionTextAreaKeyPress);


			mDescriptionGroupBox.Controls.Add(mDescriptionTextArea);
			mDescriptionGroupBox.Controls.Add(mCubeDescriptionButton);

			Controls.Add(mDescriptionGroupBox);

        }
        #region Properties

        public SgClSelectDataMartCubeTreeView DataMartCubeTreeView
		{
			get
			{
				return mTreeView;
			}
		}

        private void ProcessTreeNodeSelected(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // Only cube nodes count as a choice; other model nodes still show their tooltip text,
            // and nodes without a model show an empty description.
            if (e.Node.Tag is SgCubeModel)
            {
                mCubeModel = (SgCubeModel)e.Node.Tag;

                mCubeDescriptionButton.Tag = mCubeModel;

                mDescriptionTextArea.Text = ((SgCubeModel)e.Node.Tag).GetToolTip();
                mCubeDescriptionButton.Enabled = true;
            }
            else
            {
                if (e.Node.Tag is DxModel)
                    mDescriptionTextArea.Text = ((DxModel)e.Node.Tag).GetToolTip();
                else
                    mDescriptionTextArea.Text = "";
                
                mCubeDescriptionButton.Enabled = false;
                mCubeDescriptionButton.Tag = null;
                mCubeModel = null;

            }

            // Newlines are widened to CR LF so the multi-line text box shows them as line breaks.
            mDescriptionTextArea.Text = mDescriptionTextArea.Text.Replace("\n", "\r\n");

        }

        public int CubeID
        {
            get
            {
                if (mCubeModel == null)
                    return 0;
                else
                    return mCubeModel.ID;
            }
            set
            {
                // Goes through the main model's cube manager to get the model instance used as a
                // node's Tag, then selects that node; the AfterSelect handler then updates
                // mCubeModel, the description and the button.
                SgCubeModel lCubeModel = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(value);

                DxTreeNode lTreeNode = (DxTreeNode)mTreeView.GetNodeByTag(lCubeModel);

                mTreeView.SetSelectedNode(lTreeNode);
            }
        }

        public int DataSourceID
        {
            get
            {
                int lDataSourceID = 0;
                
                if (mCubeModel != null) 
                    lDataSourceID = mCubeModel.DataSourceID;

                return lDataSourceID;
            }
        }
        #endregion

		/// <summary>
		/// Swallowing every typed character keeps the description from being changed by typing.
		/// </summary>
		private void DescriptionTextAreaKeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
		}

        public SgClSelectDataMartCubeTreeView TreeView
        {
            get {return mTreeView; }
        }

        public DxButton CubeDescriptionButton
        {
            get { return mCubeDescriptionButton; }
        }
    }
}
