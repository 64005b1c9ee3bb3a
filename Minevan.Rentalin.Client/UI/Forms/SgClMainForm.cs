/*
 * Builds the client's main window and ties the application's lifetime to it. The constructor lays
 * out the tab control, status bar, tool bar and menu, and places six tree panes in three tabbed
 * windows on the left. OnLoad then fills the panes, opens the portal tab, applies the current
 * user's role rights, starts listening for user edits and restores the report tree states. An edit
 * of the logged-in user reapplies the rights on the UI thread; closing saves the tree states and
 * user configuration and then exits the application.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Main window of the client: menu, tool bar, status bar, the six dockable panes with the model trees and the
	/// tab control of the portal, report books and searches.
	/// </summary>
	public class SgClMainForm : DxForm
	{
		#region Attributes
		protected SgClMainMenu mMainMenu;
		protected SgClToolBar mToolBar;
		protected SgClStatusBar mStatusBar;
		protected DxDockingManager mDockingManager;
		protected SgClMainIDETabControl mMainIDETabControl;
		protected SgClPortalIDETabPage mPortalTabPage;
		protected SgClReportDockablePane mReportDockablePane;
		protected SgClDataSourceDockablePane mDataSourceDockablePane;
		protected SgClRepositoryDockablePane mRepositoryDockablePane;
		protected SgClDataMartDockablePane mDataMartDockablePane;
		protected SgClToolDockablePane mToolDockablePane;
		protected SgClAdministrationDockablePane mAdministrationDockablePane;
		protected SgClCubeDownloadForm mCubeDownloadForm;
		#endregion

		#region Constructor
		public SgClMainForm()
		{
			// Layout is suspended while all the docked controls and panes are added, and resumed
			// once at the end.
			SuspendLayout();
			// Example: an application name of "Foo.Bar.Client" gives the title "Foo Bar".
			Text = SgClApplication.Application.Name.Replace(".Client", "").Replace(".", " ");
			Icon = ResourceManager.GetIcon("Rentalin16");
			Size = new Size(1024, 740);
			StartPosition = FormStartPosition.CenterScreen;

			// The Fill control is added first so it is docked last and takes only the space the
			// bottom and top bars leave.
			mMainIDETabControl = new SgClMainIDETabControl(this);
			mMainIDETabControl.Dock = DockStyle.Fill;
			Controls.Add(mMainIDETabControl);

			mStatusBar = new SgClStatusBar(this);
			mStatusBar.Dock = DockStyle.Bottom;
			Controls.Add(mStatusBar);

			mToolBar = new SgClToolBar(this);
			mToolBar.Dock = DockStyle.Top;
			Controls.Add(mToolBar);

			mMainMenu = new SgClMainMenu(this);
			mMainMenu.Dock = DockStyle.Top;
			Menu = mMainMenu;

			mDockingManager = new DxDockingManager(this);
			mReportDockablePane = new SgClReportDockablePane(mDockingManager);
			mDataSourceDockablePane = new SgClDataSourceDockablePane(mDockingManager);
			mRepositoryDockablePane = new SgClRepositoryDockablePane(mDockingManager);
			mDataMartDockablePane = new SgClDataMartDockablePane(mDockingManager);
			mToolDockablePane = new SgClToolDockablePane(mDockingManager);
			mAdministrationDockablePane = new SgClAdministrationDockablePane(mDockingManager);
			// Left: three windows of two tabbed panes each (each window added goes on top)
			mToolDockablePane.DisplaySize = new Size(300, 100);
			mDockingManager.Add(mToolDockablePane, DxDockablePosition.Left);
			// The data mart and report panes are added to the tool pane with false, and each then
			// takes its parent window content; the three calls with true below then give each of
			// these three panes its second pane.
			foreach (DxDockablePane lPane in new DxDockablePane[] { mDataMartDockablePane, mReportDockablePane })
			{
				mDockingManager.AddToDockablePane(mToolDockablePane, lPane, false);
				lPane.WindowContent = lPane.ParentWindowContent;
			}
			mDockingManager.AddToDockablePane(mReportDockablePane, mDataSourceDockablePane, true);
			mDockingManager.AddToDockablePane(mDataMartDockablePane, mRepositoryDockablePane, true);
			mDockingManager.AddToDockablePane(mToolDockablePane, mAdministrationDockablePane, true);
			// Done after all six are placed, since each added pane goes on top: this puts the
			// report, data mart and tool panes in front of their window's partner.
			mReportDockablePane.BringToFront();
			mDataMartDockablePane.BringToFront();
			mToolDockablePane.BringToFront();

			ResumeLayout();
		}
		#endregion

		#region Properties
		public SgClMainIDETabControl MainIDETabControl { get { return mMainIDETabControl; } }
		public SgClToolBar ToolBar { get { return mToolBar; } }
		public SgClStatusBar StatusBar { get { return mStatusBar; } }
		public SgClPortalIDETabPage PortalTabPage { get { return mPortalTabPage; } }
		public SgClReportDockablePane ReportDockablePane { get { return mReportDockablePane; } }
		public SgClDataSourceDockablePane DataSourceDockablePane { get { return mDataSourceDockablePane; } }
		public SgClRepositoryDockablePane RepositoryDockablePane { get { return mRepositoryDockablePane; } }
		public SgClDataMartDockablePane DataMartDockablePane { get { return mDataMartDockablePane; } }
		public SgClToolDockablePane ToolDockablePane { get { return mToolDockablePane; } }
		public SgClAdministrationDockablePane AdministrationDockablePane { get { return mAdministrationDockablePane; } }

		/// <summary>Window of the cube downloads (a new one when the last was closed).</summary>
		public SgClCubeDownloadForm CubeDownloadForm
		{
			get
			{
				// A disposed form cannot be shown again, so a fresh one is built; callers should
				// read the property each time rather than keep the instance.
				if (mCubeDownloadForm == null || mCubeDownloadForm.IsDisposed)
					mCubeDownloadForm = new SgClCubeDownloadForm();
				return mCubeDownloadForm;
			}
		}
		#endregion

		#region Methods
		/// <summary>Opens the portal tab page.</summary>
		public void InitPortalTabPage()
		{
			// OnLoad calls this only while mPortalTabPage is null; each call adds a new page and
			// replaces the reference.
			mPortalTabPage = new SgClPortalIDETabPage(mMainIDETabControl);
			mMainIDETabControl.TabPages.Add(mPortalTabPage);
		}

		/// <summary>Enables menus, buttons and tree actions after the current user's role.</summary>
		public void ApplyUserRoleRights()
		{
			// Run at load and again from ProcessUserModelEdited when the logged-in user's record
			// changes.
			mMainMenu.ApplyUserRoleRights();
			mToolBar.ApplyUserRoleRights();
			mReportDockablePane.ApplyUserRoleRights();
			mDataSourceDockablePane.ApplyUserRoleRights();
			mRepositoryDockablePane.ApplyUserRoleRights();
			mDataMartDockablePane.ApplyUserRoleRights();
			mToolDockablePane.ApplyUserRoleRights();
			mAdministrationDockablePane.ApplyUserRoleRights();
		}

		/// <summary>Follows changes of the users (a changed role of the current user changes the rights).</summary>
		public void SetUserModelDelegate()
		{
			// Subscribing twice would deliver each edit twice; OnLoad subscribes once.
			SgMainModel.MainModel.UserModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessUserModelEdited);
		}

		/// <summary>Stops following changes of the users.</summary>
		public void UnSetUserModelDelegate()
		{
			// Removal with a new delegate instance works because delegates compare by target and
			// method.
			SgMainModel.MainModel.UserModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessUserModelEdited);
		}

		/// <summary>Image on the left of the wizards.</summary>
		public Image GetWizardBanner()
		{
			return ResourceManager.GetImage("WizardBanner");
		}
		#endregion

		#region Events
		protected override void OnLoad(EventArgs aEvent)
		{
			base.OnLoad(aEvent);
			// Order matters: the trees are populated first, and the report tree states are loaded
			// last, after the panes hold their trees.
			foreach (DxDockablePane lPane in new DxDockablePane[] { mReportDockablePane, mDataSourceDockablePane,
				mRepositoryDockablePane, mDataMartDockablePane, mToolDockablePane, mAdministrationDockablePane })
				lPane.Populate();
			// The portal page may already exist if InitPortalTabPage was called before the form
			// loaded; this avoids a second one.
			if (mPortalTabPage == null)
				InitPortalTabPage();
			ApplyUserRoleRights();
			SetUserModelDelegate();
			SgClApplication.Application.LoadReportTreeStates();
		}

		protected override void OnClosing(CancelEventArgs aEvent)
		{
			base.OnClosing(aEvent);
			// A failed save is only logged so closing goes on; the report tree states are saved
			// before the configuration file is written.
			try
			{
				SgClApplication.Application.SaveReportTreeStates();
				SgClApplication.Application.UserConfigurationManager.SaveConfigFile();
			}
			catch (Exception e)
			{
				SgClApplication.Application.Log.Write(this, "User settings could not be saved\n" + e, DxLogLevel.Error);
			}
		}

		protected override void OnClosed(EventArgs aEvent)
		{
			base.OnClosed(aEvent);
			// Closing the main window ends the whole application.
			SgClApplication.Application.Exit();
		}

		private void ProcessUserModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			// Only edits of the logged-in user matter; before login SessionModel is null and every
			// edit is ignored.
			if (SgClApplication.Application.SessionModel != null && aEvent.Model.ID == SgClApplication.Application.SessionModel.UserID)
			{
				// ModelEdited may be raised off the UI thread, so the rights are reapplied through
				// BeginInvoke, which queues the call without waiting for it.
				if (InvokeRequired)
					BeginInvoke(new MethodInvoker(ApplyUserRoleRights));
				else
					ApplyUserRoleRights();
			}
		}
		#endregion
	}
}
