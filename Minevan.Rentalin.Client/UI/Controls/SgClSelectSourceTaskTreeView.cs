using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Tareas que pueden elegirse como dependencias: módulo de información → trabajos → tareas.
	/// Muestra el módulo dado o, con CompleteTreeLoading, todos los módulos.
	/// </summary>
	public class SgClSelectSourceTaskTreeView : DxTreeView
	{
		#region Attributes

		/// <summary>Módulo de información de la tarea.</summary>
		protected SgDataMartModel mDataMartModel;

		/// <summary>Si se muestran las tareas de todos los módulos.</summary>
		protected bool mShowAllDataMarts;

		/// <summary>IDs de las tareas que nunca se muestran (la propia tarea).</summary>
		protected ArrayList mExcludedTaskIDs;

		#endregion

		#region Constructors

		public SgClSelectSourceTaskTreeView(DxForm aContainerForm, SgDataMartModel aDataMartModel, bool aShowAllDataMarts)
			: this(aContainerForm, aDataMartModel, aShowAllDataMarts, new ArrayList())
		{
		}

		public SgClSelectSourceTaskTreeView(DxForm aContainerForm, SgDataMartModel aDataMartModel, bool aShowAllDataMarts, ArrayList aExcludedTaskIDs)
			: base(aContainerForm)
		{
			mDataMartModel = aDataMartModel;
			mShowAllDataMarts = aShowAllDataMarts;
			// A null exclusion list is replaced by an empty one so that Contains always has a
			// list.
			mExcludedTaskIDs = aExcludedTaskIDs == null ? new ArrayList() : aExcludedTaskIDs;
			// The constructor does not fill the tree. It stays empty until Populate is called or
			// CompleteTreeLoading is set.
			PopulateImageList();
		}

		#endregion

		#region Properties

		/// <summary>True: tareas de todos los módulos de información; false: sólo las del módulo propio. Vuelve a llenar el árbol.</summary>
		public bool CompleteTreeLoading
		{
			get { return mShowAllDataMarts; }
			set
			{
				mShowAllDataMarts = value;
				Populate();
			}
		}

		#endregion

		#region Methods

		protected void PopulateImageList()
		{
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("ClosedFolder16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("OpenFolder16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataMart16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("DataBase16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Cube16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Task16"));
			ImageList.Images.Add(SgClApplication.Application.MainForm.ResourceManager.GetImage("Job16"));
		}

		/// <summary>Llena el árbol con los módulos, sus trabajos y sus tareas (menos las excluidas).</summary>
		public override void Populate()
		{
			// BeginUpdate and EndUpdate hold off repainting during the rebuild. Clear keeps
			// repeated calls from duplicating nodes.
			BeginUpdate();
			Nodes.Clear();
			IList lDataMarts;
			// With no data mart given, every data mart is shown even when CompleteTreeLoading is
			// false.
			if (mShowAllDataMarts || mDataMartModel == null)
				lDataMarts = SgMainModel.MainModel.DataMartModelManager.GetModels();
			else
			{
				lDataMarts = new ArrayList();
				lDataMarts.Add(mDataMartModel);
			}
			foreach (SgDataMartModel lDataMart in lDataMarts)
			{
				DxTreeNode lDataMartNode = new DxTreeNode(ContainerForm, lDataMart.Name);
				lDataMartNode.Tag = lDataMart;
				lDataMartNode.ImageIndex = 2;
				lDataMartNode.SelectedImageIndex = 2;
				Nodes.Add(lDataMartNode);

				IList lJobs = SgMainModel.MainModel.JobModelManager.GetModelsByDataMartID(lDataMart.ID);
				// A null job list leaves the data mart node without children.
				if (lJobs == null)
					continue;
				foreach (SgJobModel lJob in lJobs)
				{
					DxTreeNode lJobNode = new DxTreeNode(ContainerForm, lJob.Name);
					lJobNode.Tag = lJob;
					lJobNode.ImageIndex = 5;
					lJobNode.SelectedImageIndex = 5;
					AddTreeNode(lDataMartNode, lJobNode);

					IList lTasks = SgMainModel.MainModel.TaskModelManager.GetModelsByJobID(lJob.ID);
					if (lTasks == null)
						continue;
					foreach (SgTaskModel lTask in lTasks)
					{
						// ArrayList.Contains compares with Equals, so excluded IDs must be stored
						// as int. A long or string with the same value does not match.
						if (!mExcludedTaskIDs.Contains(lTask.ID))
							AddTreeNode(lJobNode, CreateTaskTreeNode(lTask));
					}
				}
			}
			ExpandAll();
			EndUpdate();
		}

		protected TreeNode CreateTaskTreeNode(SgTaskModel aTaskModel)
		{
			DxTreeNode lNode = new DxTreeNode(ContainerForm, aTaskModel.Name);
			lNode.Tag = aTaskModel;
			lNode.ImageIndex = 6;
			lNode.SelectedImageIndex = 6;
			return lNode;
		}

		/// <summary>Devuelve a su trabajo una tarea quitada de las dependencias (si su trabajo está en el árbol).</summary>
		public void AddRemovedTaskNode(SgTaskModel aTaskModel)
		{
			// A task that is already anywhere in the tree is not added again. A task whose job is
			// not shown is dropped.
			if (aTaskModel == null || FindTaskNode(aTaskModel.ID, Nodes) != null)
				return;
			TreeNode lJobNode = FindJobNode(aTaskModel.JobID);
			if (lJobNode != null)
				AddTreeNode(lJobNode, CreateTaskTreeNode(aTaskModel));
		}

		/// <summary>Quita la tarea seleccionada y la devuelve (null si lo seleccionado no es una tarea).</summary>
		public SgTaskModel RemoveSelectedTaskNode()
		{
			if (SelectedNode == null || !(SelectedNode.Tag is SgTaskModel))
				return null;
			TreeNode lNode = SelectedNode;
			// The parent is selected before removal. The removed node's Tag can still be read
			// afterwards.
			SetSelectedNode(lNode.Parent);
			RemoveTreeNode(lNode);
			return (SgTaskModel)lNode.Tag;
		}

		/// <summary>Quita del árbol la tarea con ese ID y la devuelve (null si no estaba).</summary>
		public SgTaskModel RemoveTaskModel(int aTaskID)
		{
			TreeNode lNode = FindTaskNode(aTaskID, Nodes);
			if (lNode == null)
				return null;
			RemoveTreeNode(lNode);
			return (SgTaskModel)lNode.Tag;
		}

		/// <summary>
		/// Depth-first search over every level that returns the first node whose task ID matches.
		/// </summary>
		protected TreeNode FindTaskNode(int aTaskID, TreeNodeCollection aNodes)
		{
			foreach (TreeNode lNode in aNodes)
			{
				if (lNode.Tag is SgTaskModel && ((SgTaskModel)lNode.Tag).ID == aTaskID)
					return lNode;
				TreeNode lFound = FindTaskNode(aTaskID, lNode.Nodes);
				if (lFound != null)
					return lFound;
			}
			return null;
		}

		/// <summary>
		/// Only the second level is searched, because job nodes sit directly under the data mart
		/// nodes.
		/// </summary>
		protected TreeNode FindJobNode(int aJobID)
		{
			foreach (TreeNode lDataMartNode in Nodes)
			{
				foreach (TreeNode lJobNode in lDataMartNode.Nodes)
				{
					if (lJobNode.Tag is SgJobModel && ((SgJobModel)lJobNode.Tag).ID == aJobID)
						return lJobNode;
				}
			}
			return null;
		}

		#endregion
	}
}
