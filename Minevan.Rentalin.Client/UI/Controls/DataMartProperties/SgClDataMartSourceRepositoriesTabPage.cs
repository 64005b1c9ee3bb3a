/*
 * Tab of the data mart properties dialog that lists the data mart's source repositories in a tree
 * view and lets the user add or remove them. After the controls are built, PopulateData looks up
 * each key of the model's SourceRepositoryIDs in the main model's repository manager and adds the
 * result to the tree. Adding opens a repository picker that excludes the parent form's target
 * repository and every repository already in the tree. SourceRepositoryIDs reads the tree's
 * top-level nodes into a new table, so the tree is the working copy while the page is open.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartProperties
{
	public class SgClDataMartSourceRepositoriesTabPage : DxIDETabPage
	{
		private SgDataMartModel mDataMartModel;
		protected DxLabel mRepositoryLabel;
		protected SgClRepositorySourcesTreeView mRepositoryTreeView;
		protected DxButton mAddButton;
		protected DxButton mRemoveButton;

		public SgClDataMartSourceRepositoriesTabPage(DxIDETabControl aTabControl, SgDataMartModel aDataMartModel) : base(aTabControl)
		{
			mDataMartModel = aDataMartModel;
			InitControl();
			// PopulateData adds to the tree view that InitControl creates, so this order is
			// required.
			PopulateData();
		}

		private void InitControl()
		{
			Title = "Repositorios fuente";

			mRepositoryLabel = new DxLabel(ContainerForm);
			mRepositoryLabel.Text = "Repositorios:";
			mRepositoryLabel.Left = 8;
			mRepositoryLabel.Top = 16;
			mRepositoryLabel.Width = 80;
			this.Controls.Add(mRepositoryLabel);

			mRepositoryTreeView = new SgClRepositorySourcesTreeView(ContainerForm);
			mRepositoryTreeView.Top = mRepositoryLabel.Top;
			mRepositoryTreeView.Left = 128;
			mRepositoryTreeView.Width = 250;
			mRepositoryTreeView.Height = 300;
			// Remote loading is enabled only for data marts of type DefaultSource.
			mRepositoryTreeView.RemoteLoading = mDataMartModel.Type == SgDataMartType.DefaultSource;
			this.Controls.Add(mRepositoryTreeView);

			mAddButton = new DxButton(ContainerForm);
			mAddButton.Text = "Adicionar";
			// The buttons stack under the label with 10-pixel gaps, and each is placed from the
			// previous control's top and height.
			mAddButton.Top = mRepositoryLabel.Top + mRepositoryLabel.Height + 10;
			mAddButton.Left = 8;
			mAddButton.Click +=new EventHandler(AddModel);
			Controls.Add(mAddButton);

			mRemoveButton = new DxButton(ContainerForm);
			mRemoveButton.Text = "Remover";
			mRemoveButton.Top = mAddButton.Top + mAddButton.Height + 10;
			mRemoveButton.Left = 8;
			mRemoveButton.Click +=new EventHandler(RemoveModel);
			Controls.Add(mRemoveButton);
		}

		private void PopulateData()
		{
			SgMainModel mainModel = SgMainModel.MainModel;
			ISgRepositoryModelManager rmm = mainModel.RepositoryModelManager;
			foreach (int id in mDataMartModel.SourceRepositoryIDs.Keys)
			{
				// Only the keys are used; each ID is resolved through the repository manager and
				// cast to SgRepositoryModel.
				mRepositoryTreeView.AddModel((SgRepositoryModel) rmm.GetModelByID(id));
			}
		}

		private void AddModel(object sender, EventArgs e)
		{
			// The cast requires this page to sit in an SgClDataMartPropertiesForm, which supplies
			// the target repository ID.
			SgClDataMartPropertiesForm parent = (SgClDataMartPropertiesForm)this.ContainerForm;

			ArrayList excludeIds = new ArrayList();
			excludeIds.Add(parent.TargetRepositoryID);
			if (this.SourceRepositoryIDs.Count > 0)
			{
				foreach (int id in this.SourceRepositoryIDs.Keys)
				{
					// Keys and values of SourceRepositoryIDs are the same ID, so adding the values
					// excludes every repository already listed.
					excludeIds.Add(this.SourceRepositoryIDs[id]);
				}
			}

			SgClSelectRepositoryForm form = new SgClSelectRepositoryForm(excludeIds);
			form.ShowDialog();

			if (!form.OkPressed)
				return;

			// The Tag of the picker's selected node is the chosen repository.
			SgRepositoryModel repository = (SgRepositoryModel)form.RepositoryFolderTreeView.SelectedNode.Tag;

			// Add new selected repository to treeView
			mRepositoryTreeView.AddModel(repository);
		}

		private void RemoveModel(object sender, EventArgs e)
		{
			mRepositoryTreeView.RemoveSelectedModel();
		}

		public Hashtable SourceRepositoryIDs
		{
			get
			{
				// Each top-level node under RootNode holds a repository in Tag, and its ID is
				// stored as both key and value. The picker's exclusion list keeps a repository
				// from being listed twice, which Add would reject with ArgumentException.
				Hashtable fields = new Hashtable();
				int count = mRepositoryTreeView.RootNode.Nodes.Count;

				for(int i = 0; i < count; i++)
				{
					SgRepositoryModel repository = (SgRepositoryModel)mRepositoryTreeView.RootNode.Nodes[i].Tag;
					fields.Add(repository.ID, repository.ID);
				}

				return fields;
			}
		}

		public SgClRepositorySourcesTreeView RepositoryTreeView
		{
			get { return mRepositoryTreeView; }
			set { mRepositoryTreeView = value; }
		}
	}
}
