/*
 * Builds a tab page where the user reorders a job's tasks. A tree view built from the job model
 * shows the tasks, and the Up and Down buttons call its MoveUp or MoveDown. The order changes live
 * in the tree view, which TasksTreeView exposes so the owner can read the result.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.JobProperties
{
	public class SgClJobTaskOrderTabPage : DxIDETabPage
	{
		protected SgJobModel mJobModel;

		protected SgClOrderTasksTreeView mTasksTreeView;

		protected DxButton mUpButton;
		protected DxButton mDownButton;


		public SgClJobTaskOrderTabPage(DxIDETabControl aControl, SgJobModel aJobModel)
			:base(aControl)
		{
			mJobModel = aJobModel;

			Initialize();
		}

		protected void Initialize()
		{
			Title = "Orden de tareas";


			DxLabel lInstructionsLabel	= new DxLabel(ContainerForm);
			lInstructionsLabel.Top		= 18;
			lInstructionsLabel.Left		= 8;
			lInstructionsLabel.Text		= "Seleccione una tarea y cámbiela de posición con los botones";
			lInstructionsLabel.Width	= 320;
			Controls.Add(lInstructionsLabel);

			// The tree view is given the job model so it can list that job's tasks; it sits right
			// of the buttons at left 128.
			mTasksTreeView				= new SgClOrderTasksTreeView(ContainerForm, mJobModel);
			mTasksTreeView.Top			= lInstructionsLabel.Top + lInstructionsLabel.Height + 10;
			mTasksTreeView.Left			= 128;
			mTasksTreeView.Width		= 250;
			mTasksTreeView.Height		= 250;
			Controls.Add(mTasksTreeView);


			mUpButton					= new DxButton(ContainerForm);
			mUpButton.Top				= mTasksTreeView.Top;
			mUpButton.Left				= 8;
			mUpButton.Text				= "Arriba";
			mUpButton.Click				+=new EventHandler(ProccessUpButtonClick);
			Controls.Add(mUpButton);

			mDownButton					= new DxButton(ContainerForm);
			// Stacks Down 5 pixels under Up, both level with the tree's top edge and to its left
			// (8 versus 128).
			mDownButton.Top				= mUpButton.Top + mUpButton.Height + 5;
			mDownButton.Left			= mUpButton.Left;
			mDownButton.Text			= "Abajo";
			mDownButton.Click			+=new EventHandler(ProccessDownButtonClick);
			Controls.Add(mDownButton);
		}


		private void ProccessUpButtonClick(object sender, EventArgs e)
		{
			mTasksTreeView.MoveUp();
		}

		private void ProccessDownButtonClick(object sender, EventArgs e)
		{
			mTasksTreeView.MoveDown();
		}

		/// <summary>
		/// Gives the owner access to the reordered tasks held by the tree view.
		/// </summary>
		public SgClOrderTasksTreeView TasksTreeView
		{
			get{return mTasksTreeView;}
		}
	}
}
