/*
 * Shows each report of a report book as a tab in a DxIDETabControl, storing the report's
 * SgClReportPanel in the tab's Tag so every lookup can match tabs to models by ReportModel.ID.
 * Initialize builds the tab control and hooks its selection event before calling Populate. Adding,
 * selecting, editing and removing reports all scan the tabs in order for the matching ID. When a
 * report has no tab, SelectReport passes the model to the owning report book tab page. Tab
 * selection changes update mSelectedReportPanel and then raise OnSelectedReportChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClTabbedReportBookPanel : SgClReportBookPanel
	{
		/// <summary>
		/// One tab per report; each tab page holds the report panel both as its child control and
		/// in its Tag.
		/// </summary>
		protected DxIDETabControl mReportBookReportTabControl ;

		#region CONSTRUCTORS

		/// <summary>Constructor</summary>
		/// <since>2.0</since>
		public SgClTabbedReportBookPanel(DxForm aContainerForm, SgClReportBookIDETabPage aReportBookTabPage) : base(aContainerForm, aReportBookTabPage)
		{
			Initialize();
		}

		#endregion

		#region INITIALIZATION

		/// <summary>Initializes this object</summary>
		/// <since>2.0</since>
		public override void Initialize()
		{
			mReportBookReportTabControl = new DxIDETabControl(mContainerForm);
			mReportBookReportTabControl.Dock = DockStyle.Fill;
			Controls.Add(mReportBookReportTabControl);
			// Bringing the fill-docked control to the front of the z-order makes WinForms dock it
			// last, so it takes only the space that other docked children leave.
			mReportBookReportTabControl.BringToFront();
			// Subscribed before Populate, so any selection change that Populate causes already
			// reaches ReportTabChanged.
			mReportBookReportTabControl.SelectionChanged += new EventHandler(ReportTabChanged);
			Populate();
		}

		#endregion

		#region METHODS
		
		/// <summary>Adds a report panel to this panel</summary>
		/// <since>2.0</since>
		public override void AddReportPanel(SgClReportPanel aReportPanel)
		{
			aReportPanel.Dock = DockStyle.Fill;
			DxIDETabPage tabPage = new DxIDETabPage(mReportBookReportTabControl);
			tabPage.Controls.Add(aReportPanel);
			tabPage.Title = aReportPanel.ReportModel.Name;
			// The Tag is what SelectReport, RemoveReportModel, EditReportModel and
			// ReportTabChanged read back, so it must be the same panel that was added as the
			// child.
			tabPage.Tag = aReportPanel;
			tabPage.Icon = SgClApplication.Application.MainForm.ResourceManager.GetIcon(aReportPanel.GetIconName());
			mReportBookReportTabControl.TabPages.Add(tabPage);
			// Selecting the new tab makes the added report the active one.
			mReportBookReportTabControl.SelectedTab = tabPage;
		}

		/// <summary>Selects the panel displaying the given report model</summary>
		/// <since>2.0</since>
		public override void SelectReport(SgReportModel aReportModel)
		{
			SgReportModel reportModel;
			foreach(DxIDETabPage tabPage in mReportBookReportTabControl.TabPages)
			{
				// Every tab's Tag must hold an SgClReportPanel here, since the cast is not
				// checked.
				reportModel = ((SgClReportPanel)tabPage.Tag).ReportModel;
				if (reportModel.ID == aReportModel.ID)
				{
					mReportBookReportTabControl.SelectedTab = tabPage;
					return;
				}
			}
			//Si llego aqui, no tiene panel todavia
			mReportBookTabPage.AddReportModel(aReportModel);
		}
		
		/// <since>2.0</since>
		public override void RemoveReportModel(SgReportModel aReportModel, bool aNeedsConfirmationOnClose)
		{
			DxIDETabPage tab = null;
			SgClReportPanel reportPanel;
			foreach(DxIDETabPage tabPage in mReportBookReportTabControl.TabPages)
			{
				if (tabPage.Tag != null && tabPage.Tag is SgClReportPanel)
				{
					reportPanel = (SgClReportPanel)tabPage.Tag;
					if(reportPanel.ReportModel.ID == aReportModel.ID)
					{
						tab = tabPage;
						// The tab is only remembered inside the loop and removed after it, because
						// changing TabPages while enumerating it would break the foreach.
						break;
					}
				}
			}
			// A model with no tab is ignored.
			if(tab == null)  return;
			mReportBookReportTabControl.RemoveTab(tab);
		}
		
		/// <since>2.0</since>
		public override void EditReportModel(SgReportModel aReportModel)
		{
			// Only models whose ReportBookID matches this book's ID are handled; others leave the
			// tabs untouched.
			if(mReportBookTabPage.ReportBookModel.ID == aReportModel.ReportBookID)
			{
				SgReportModel reportModel;
				SgClReportPanel reportPanel, newReportPanel;
				foreach(DxIDETabPage tabPage in mReportBookReportTabControl.TabPages)
				{
					reportModel = ((SgClReportPanel)tabPage.Tag).ReportModel;
					if (reportModel.ID == aReportModel.ID)
					{
						tabPage.Title = aReportModel.Name;
						// Relies on the report panel being the tab page's first child, as
						// AddReportPanel adds it.
						reportPanel = (SgClReportPanel)tabPage.Controls[0];
						// Same type: the existing panel takes the new model in place. Different
						// type: the panel is replaced by one built for the new type.
						if (reportModel.Type == aReportModel.Type)
						{
							reportPanel.UpdateModel(aReportModel);
							break;
						}
													
						tabPage.Controls.Remove(reportPanel);
						newReportPanel = null;
						switch (aReportModel.Type)
						{
							case SgReportType.PivotTable: newReportPanel = new SgClPivotTableReportPanel(mReportBookTabPage, aReportModel);
								break;
							case SgReportType.PivotChart: newReportPanel = new SgClPivotChartReportPanel(mReportBookTabPage, aReportModel);
								break;
						}
						newReportPanel.Dock = DockStyle.Fill;
						tabPage.Controls.Add(newReportPanel);
						// Tag, child control and the tab page's ReportPanelHashtable entry for
						// this ID must all point to the new panel, or later lookups would return
						// the discarded one.
						tabPage.Tag = newReportPanel;
						mReportBookTabPage.ReportPanelHashtable.Remove(aReportModel.ID);
						mReportBookTabPage.ReportPanelHashtable.Add(aReportModel.ID, newReportPanel);
						break;
					}
				}
			}
		}

		/// <since>2.0</since>
		public override SgClReportPanel GetReportPanelForReportModel(SgReportModel aReportModel)
		{
			DxIDETabPage tabPage = null;
			foreach(DxIDETabPage page in mReportBookReportTabControl.TabPages)
			{
				if (page.Tag is SgClReportPanel && ((SgClReportPanel)page.Tag).ReportModel.ID == aReportModel.ID)
				{
					tabPage = page;
					break;
				}
			}
			// Returns null when no tab's panel has the model's ID.
			if (tabPage != null)
				return (SgClReportPanel)tabPage.Tag;
			return null;
		}

		#region EVENTS PROCESSING

		/// <since>2.0</since>
		protected void ProcessReportModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
		{
			SgReportModel reportModel = (SgReportModel)aEvent.Model;
			// Removal triggered by this event always passes true for confirmation on close.
			RemoveReportModel(reportModel, true);
		}
		
		/// <since>2.0</since>
		public override void CloseReports()
		{
			foreach(DxIDETabPage tabPage in mReportBookReportTabControl.TabPages)
			{
				foreach(Control ctrl in tabPage.Controls)
				{
					if(ctrl is SgClReportPanel)
					{
						((SgClReportPanel)ctrl).Close();
						// Only the first report panel found in each tab is closed; the tabs
						// themselves stay.
						break;
					}
				}
			}
		}
		#endregion //Event processing

		#endregion //Methods

		private void ReportTabChanged(object sender, EventArgs e)
		{
			DxIDETabControl tabControl = (DxIDETabControl)sender;
			// No selection, or a tab without a Tag, leaves no selected report; the change event is
			// raised in both cases.
			if(tabControl.SelectedTab == null || tabControl.SelectedTab.Tag == null)
			{
				mSelectedReportPanel = null;
			}else{
				mSelectedReportPanel = (SgClReportPanel)tabControl.SelectedTab.Tag;
			}
			OnSelectedReportChanged(e);
		}
	}
}
