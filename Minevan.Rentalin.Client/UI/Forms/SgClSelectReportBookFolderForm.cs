using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Picks a report folder, or a report book inside one, from a tree of the report folders of one access level
	/// (the user's own private folders and books, or the public ones); optionally asks the name of the book.
	/// Used as is to pick the private book that receives imported reports.
	/// </summary>
	public class SgClSelectReportBookFolderForm : DxForm
	{
		#region Attributes
		protected SgAccessLevel mAccessLevel;
		protected bool mSelectReportBook;
		protected DxTreeView mReportBookFolderTreeView;
		protected DxPanel mBottomPanel;
		protected DxLabel mReportBookNameLabel;
		protected DxTextBox mReportBookNameTextBox;
		protected DxButtonPanel mButtonPanel;
		protected bool mOkPressed;
		#endregion

		#region Constructors
		/// <summary>
		/// Tree of the user's private folders; with aSelectReportBook a report book must be picked, else a folder.
		/// </summary>
		public SgClSelectReportBookFolderForm(bool aSelectReportBook) : this(SgAccessLevel.Private, aSelectReportBook, null)
		{
			// This constructor always lists private folders and passes no name, so there is no
			// name box and ReportBookName is "".
			Text = aSelectReportBook ? "Seleccionar libro de reportes" : "Seleccionar carpeta";
		}

		/// <summary>
		/// Tree of the folders of aAccessLevel (Private or Public); a name box, filled with aReportBookName, when that is not null.
		/// </summary>
		protected SgClSelectReportBookFolderForm(SgAccessLevel aAccessLevel, bool aSelectReportBook, string aReportBookName)
		{
			mAccessLevel = aAccessLevel;
			mSelectReportBook = aSelectReportBook;

			ClientSize = new Size(380, 420);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			mReportBookFolderTreeView = new DxTreeView(this);
			mReportBookFolderTreeView.Dock = DockStyle.Fill;
			mReportBookFolderTreeView.HideSelection = false;
			mReportBookFolderTreeView.Name = mSelectReportBook ? "Libro de reportes" : "Carpeta";
			// Nodes use image indexes 0 to 2 in the order of the names in InitImageList.
			InitImageList();
			Controls.Add(mReportBookFolderTreeView);

			mBottomPanel = new DxPanel(this);
			mBottomPanel.Dock = DockStyle.Bottom;
			// Height 0 hides the panel when no name is asked; 36 fits the single name row.
			mBottomPanel.Height = 0;
			// The fill-docked tree is added first, so the bottom panels take their space and the
			// tree fills the rest. The button panel is added last and docks below mBottomPanel.
			Controls.Add(mBottomPanel);
			if (aReportBookName != null)
			{
				mReportBookNameLabel = new DxLabel(this);
				mReportBookNameLabel.Top = 10;
				mReportBookNameLabel.Left = 8;
				mReportBookNameLabel.Text = "Nombre del libro:";
				mBottomPanel.Controls.Add(mReportBookNameLabel);

				mReportBookNameTextBox = new DxTextBox(this);
				mReportBookNameTextBox.Top = 8;
				mReportBookNameTextBox.Left = 120;
				mReportBookNameTextBox.Width = 250;
				// At most 125 characters can be typed for the book name.
				mReportBookNameTextBox.MaxLength = 125;
				mReportBookNameTextBox.Multiline = false;
				mReportBookNameTextBox.Name = "Nombre del libro";
				mReportBookNameTextBox.AllowCertainChars = false;
				mReportBookNameTextBox.Text = aReportBookName;
				mBottomPanel.Controls.Add(mReportBookNameTextBox);
				mBottomPanel.Height = 36;
			}

			mButtonPanel = new DxButtonPanel(this, true, false, false, true);
			mButtonPanel.Dock = DockStyle.Bottom;
			mButtonPanel.OkButton.Click += new EventHandler(ProcessOkClick);
			mButtonPanel.CancelButton.DialogResult = DialogResult.Cancel;
			Controls.Add(mButtonPanel);

			PopulateTree();
		}
		#endregion

		#region Properties
		/// <summary>The tree; its selected node carries the chosen SgFolderModel (or SgReportBookModel).</summary>
		public DxTreeView ReportBookFolderTreeView { get { return mReportBookFolderTreeView; } }

		/// <summary>The name typed for the book ("" when none was asked or typed).</summary>
		public string ReportBookName
		{
			// The name is trimmed, so "  Ventas " gives "Ventas" and blanks alone give "".
			get { return mReportBookNameTextBox == null ? "" : mReportBookNameTextBox.Text.Trim(); }
		}

		public DxTextBox ReportBookNameTextBox { get { return mReportBookNameTextBox; } }

		public DxButtonPanel ButtonPanel { get { return mButtonPanel; } }

		/// <summary>Whether OK was pressed.</summary>
		public bool OkPressed { get { return mOkPressed; } }
		#endregion

		#region Tree
		protected void InitImageList()
		{
			ImageList lImageList = new ImageList();
			foreach (string lName in new string[] { "ClosedFolder16", "OpenFolder16", "Report16" })
			{
				Image lImage = null;
				try
				{
					// A failing lookup is swallowed and a missing image becomes a blank 16x16
					// bitmap. The list then always holds three images, so indexes 0, 1 and 2 keep
					// their meaning.
					lImage = SgClApplication.Application.MainForm.ResourceManager.GetImage(lName);
				}
				catch (Exception)
				{
				}
				lImageList.Images.Add(lImage != null ? lImage : new Bitmap(16, 16));
			}
			mReportBookFolderTreeView.ImageList = lImageList;
		}

		/// <summary>
		/// Root node for the level (tag: a folder model with ID 0 of that level), then folders and, if asked, books.
		/// </summary>
		protected void PopulateTree()
		{
			string lRootName = mAccessLevel == SgAccessLevel.Public ? "Reportes públicos" : "Reportes guardados";
			// The root's tag is a folder model built here with ID 0 and the form's level, so
			// choosing the root in folder mode returns the top level of that level.
			SgFolderModel lRootFolder = new SgFolderModel(0);
			lRootFolder.Name = lRootName;
			lRootFolder.ParentFolderID = 0;
			lRootFolder.Type = SgFolderType.Report;
			lRootFolder.AccessLevel = mAccessLevel;

			DxTreeNode lRootNode = new DxTreeNode(this, lRootName, 0, 1);
			lRootNode.Tag = lRootFolder;
			mReportBookFolderTreeView.Nodes.Add(lRootNode);
			PopulateFolder(lRootNode, 0);
			mReportBookFolderTreeView.ExpandAll();
			// The root starts selected, so OK with no further click picks the top level in folder
			// mode. In book mode the same click fails validation.
			mReportBookFolderTreeView.SelectedNode = lRootNode;
		}

		protected void PopulateFolder(TreeNode aNode, int aFolderID)
		{
			ISgFolderModelManager lFolderManager = SgMainModel.MainModel.FolderModelManager;
			int lUserID = SgClApplication.Application.SessionModel.UserID;
			// For the private level, only the session user's folders are listed.
			IList lFolders = mAccessLevel == SgAccessLevel.Public
				? lFolderManager.GetPublicReportFoldersByParentFolderID(aFolderID)
				: lFolderManager.GetPrivateReportFoldersByParentFolderID(aFolderID, lUserID);
			foreach (SgFolderModel lFolder in lFolders)
			{
				// Folder nodes show image 0 and image 1 when selected.
				DxTreeNode lNode = new DxTreeNode(this, lFolder.Name, 0, 1);
				lNode.Tag = lFolder;
				aNode.Nodes.Add(lNode);
				PopulateFolder(lNode, lFolder.ID);
			}
			// Books are listed only when a book must be picked, and only after the subfolders, so
			// folders come first in each node.
			if (!mSelectReportBook)
				return;
			foreach (SgReportBookModel lReportBook in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(aFolderID, mAccessLevel))
			{
				// Each book is checked again: it must have the form's level, and a private book
				// must have been created by the session user.
				if (lReportBook.AccessLevel != mAccessLevel)
					continue;
				if (mAccessLevel == SgAccessLevel.Private && lReportBook.CreationUserID != lUserID)
					continue;
				// Book nodes show image 2, both plain and selected.
				DxTreeNode lNode = new DxTreeNode(this, lReportBook.Name, 2, 2);
				lNode.Tag = lReportBook;
				aNode.Nodes.Add(lNode);
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Requires a folder (or a report book) to be selected and a valid name, then closes.
		/// </summary>
		protected void ProcessOkClick(object aSource, EventArgs aEvent)
		{
			ArrayList lErrors = new ArrayList();
			TreeNode lSelectedNode = mReportBookFolderTreeView.SelectedNode;
			// The tag of the selected node must match the mode: a report book in book mode, a
			// folder (the root included) otherwise.
			bool lValid = lSelectedNode != null && (mSelectReportBook ? lSelectedNode.Tag is SgReportBookModel : lSelectedNode.Tag is SgFolderModel);
			if (!lValid)
				lErrors.Add(new DxControlValidateErrorDescriptor(mReportBookFolderTreeView,
					mSelectReportBook ? "Tiene que seleccionar un libro de reportes" : "Tiene que seleccionar una carpeta"));
			// The name box exists only when a name was passed to the constructor, so only then is
			// it validated.
			if (mReportBookNameTextBox != null)
				mReportBookNameTextBox.ValidateControl(lErrors);
			if (ShowValidationErrorMessageBox(lErrors))
				return;
			// OK closes without setting DialogResult, so callers must check OkPressed.
			mOkPressed = true;
			Close();
		}
		#endregion
	}
}
