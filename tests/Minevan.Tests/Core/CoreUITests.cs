using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Xunit;

namespace Minevan.Tests.Core
{
	/// <summary>
	/// The Core controls on the Magic stand-in, in a real window (run under Xvfb).
	/// </summary>
	public class CoreUITests
	{
		class RecordingTabControl : DxIDETabControl
		{
			public string Calls = "";
			public RecordingTabControl(DxForm aForm) : base(aForm) {}
			protected override void OnInsertedPage(int aIndex, object aValue) { Calls += "I" + aIndex; base.OnInsertedPage(aIndex, aValue); }
			protected override void OnRemovedPage(int aIndex, object aValue) { Calls += "R" + aIndex; base.OnRemovedPage(aIndex, aValue); }
			public override void OnSelectionChanged(EventArgs aEvent) { Calls += "S"; base.OnSelectionChanged(aEvent); }
			/// <summary>
			/// Removes the selected tab before calling the base, so the log shows C followed by the
			/// removal's R.
			/// </summary>
			public override void OnClosePressed(EventArgs aEvent) { Calls += "C"; RemoveTab(SelectedTab); base.OnClosePressed(aEvent); }
		}

		[Fact]
		public void IDETabControlReachesItsOverrides()
		{
			using (DxForm lForm = new DxForm())
			{
				RecordingTabControl lTabs = new RecordingTabControl(lForm);
				lTabs.Dock = DockStyle.Fill;
				lForm.Controls.Add(lTabs);
				// The form is shown before pages are added, so insertion and selection run on a
				// created window.
				lForm.Show();
				DxIDETabPage lFirst = new DxIDETabPage(lTabs);
				DxIDETabPage lSecond = new DxIDETabPage(lTabs);
				lTabs.TabPages.Add(lFirst);
				lTabs.TabPages.Add(lSecond);
				lTabs.SelectedTab = lSecond;
				Assert.Contains("I0", lTabs.Calls);
				Assert.Contains("I1", lTabs.Calls);
				// Selecting the second page must reach the selection hook after both insertions.
				Assert.EndsWith("S", lTabs.Calls);

				lTabs.OnClosePressed(EventArgs.Empty);
				// S entries are stripped because removing the selected tab can change the
				// selection between C and R. Removing index 1, the second page, leaves "CR1".
				Assert.Contains("CR1", lTabs.Calls.Replace("S", ""));
				// With the second page gone, the one remaining page becomes selected.
				Assert.Same(lFirst, lTabs.SelectedTab);
			}
		}

		[Fact]
		public void WizardMovesThroughPagesAndACancelKeepsThePage()
		{
			using (DxForm lForm = new DxForm())
			{
				DxWizardControl lWizard = new DxWizardControl(lForm);
				lForm.Controls.Add(lWizard);
				DxWizardPage lFirst = new DxWizardPage(lWizard);
				DxWizardPage lSecond = new DxWizardPage(lWizard);
				lWizard.AddPage(lFirst);
				lWizard.AddPage(lSecond);
				int lChanged = 0;
				lWizard.SelectedPageChanged += delegate { lChanged++; };
				lForm.Show();
				// After the pages are added, the first one is selected without any move.
				Assert.Same(lFirst, lWizard.SelectedPage);

				lWizard.SelectedPageIndex = 1;
				Assert.Same(lSecond, lWizard.SelectedPage);
				Assert.True(lSecond.Visible);
				Assert.False(lFirst.Visible);

				// Cancels any move to page 0; only the next assignment attempts one.
				lWizard.SelectedPageChanging += delegate(object aSource, DxWizardControlCancelEventArgs aEvent) { aEvent.Cancel = aEvent.SelectedPageIndex == 0; };
				lWizard.SelectedPageIndex = 0;
				Assert.Same(lSecond, lWizard.SelectedPage);
				// The cancelled move keeps the page and raises no changed event, so the count
				// stays at the single move to page 1.
				Assert.Equal(1, lChanged);
			}
		}

		[Fact]
		public void DockedPaneShowsAndHides()
		{
			using (DxForm lForm = new DxForm())
			{
				DxDockingManager lManager = new DxDockingManager(lForm);
				DxDockablePane lPane = new DxDockablePane(lManager);
				TreeView lTree = new TreeView();
				lPane.Control = lTree;
				lPane.Title = "Informes";
				lManager.Add(lPane, DxDockablePosition.Left);
				lForm.Show();
				// DoEvents lets pending layout and show messages run before visibility is checked.
				Application.DoEvents();
				Assert.True(lForm.Contains(lTree) && lTree.Visible);

				lManager.HideContent(lPane);
				Application.DoEvents();
				// Hiding may either take the tree off the form or make it invisible; the assertion
				// accepts both.
				Assert.False(lForm.Contains(lTree) && lTree.Visible);

				lManager.ShowContent(lPane);
				Application.DoEvents();
				Assert.True(lForm.Contains(lTree) && lTree.Visible);
			}
		}
	}
}
