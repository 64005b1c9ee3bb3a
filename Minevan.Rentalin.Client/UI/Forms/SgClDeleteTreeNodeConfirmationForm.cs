using System;
using System.Windows.Forms;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Shows the branch of a tree that is about to be deleted (a folder and all it holds) and asks Yes or No.
	/// </summary>
	public class SgClDeleteTreeNodeConfirmationForm : DxForm
	{
		#region Attributes
		protected DxLabel mMessageLabel;
		protected DxTreeView mTreeView;
		protected DxButtonPanel mButtonPanel;
		protected bool mYesPressed;
		#endregion

		#region Constructor
		/// <summary>
		/// aTreeView holds a copy of the branch to delete; the form shows it as it is.
		/// </summary>
		public SgClDeleteTreeNodeConfirmationForm(DxTreeView aTreeView)
		{
			Text = "Confirmar eliminación";
			ClientSize = new System.Drawing.Size(380, 360);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			// The tree is added before the label and the button panel. WinForms docks controls in
			// reverse order of addition, so the Top label and the Bottom panel take their edges
			// first and the Fill tree gets the space left over.
			mTreeView = aTreeView;
			mTreeView.Dock = DockStyle.Fill;
			Controls.Add(mTreeView);

			mMessageLabel = new DxLabel(this);
			mMessageLabel.Dock = DockStyle.Top;
			mMessageLabel.AutoSize = false;
			mMessageLabel.Height = 40;
			mMessageLabel.Text = "Se eliminarán la carpeta y todo su contenido.\n¿Está seguro de que desea continuar?";
			Controls.Add(mMessageLabel);

			mButtonPanel = new DxButtonPanel(this, false, true, true, false);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.YesButton.Click += new EventHandler(ProcessYesClick);
			// "No", or closing the window, leaves mYesPressed false.
			mButtonPanel.NoButton.DialogResult = DialogResult.No;
			Controls.Add(mButtonPanel);
		}
		#endregion

		#region Properties
		public DxTreeView TreeView { get { return mTreeView; } }

		public DxButtonPanel ButtonPanel { get { return mButtonPanel; } }

		/// <summary>Whether Yes was pressed.</summary>
		public bool YesPressed { get { return mYesPressed; } }
		#endregion

		#region Events
		protected void ProcessYesClick(object aSource, EventArgs aEvent)
		{
			// No DialogResult is set, so ShowDialog returns Cancel even after "Yes". Callers must
			// read YesPressed instead.
			mYesPressed = true;
			Close();
		}
		#endregion
	}
}
