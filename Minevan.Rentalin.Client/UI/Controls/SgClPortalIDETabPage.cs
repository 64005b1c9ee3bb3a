/*
 * Builds the portal tab: a light-blue header strip showing today's date above a white content area
 * split into two side-by-side halves. The left half holds the last-accessed report books panel and
 * the right half the last-published one. Initialize builds everything once from the constructor,
 * and OnLayout resizes the halves to the content area whenever layout runs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls.Portal;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// This class provides the basic portal tab page.
	/// </summary>
	public class SgClPortalIDETabPage : SgClMainIDETabPage
	{
		#region 'Atributes'

		protected DxPanel		mContentPanel;
		protected DxPanel		mHeaderPanel;
		protected DxLabel		mTitleLabel;
		protected DxPanel		mContentLeftPanel;
		protected DxPanel		mContentRightPanel;
		protected SgClLastAccessedReportBooksPanel mLastAccessedReportBooksPanel;
		protected SgClLastPublishedReportBooksPanel mLastPublishedReportBooksPanel;

		#endregion

		#region 'Constructor'

		public SgClPortalIDETabPage(SgClMainIDETabControl aTabControl) : base(aTabControl)
		{
			// Title and icon are set before Initialize builds the child controls.
			Title = "Portal";
			Icon = (Icon)SgClApplication.Application.MainForm.ResourceManager.GetIcon("Portal16");
			
			Initialize();
		}

		#endregion

		#region 'Properties'

		public SgClLastAccessedReportBooksPanel LastAccessedReportBooksPanel
		{
			get { return mLastAccessedReportBooksPanel; }
		}
		
		public SgClLastPublishedReportBooksPanel LastPublishedReportBooksPanel
		{
			get { return mLastPublishedReportBooksPanel; }
		}

		#endregion

		#region 'Protected'

		/// <summary>
		/// This function initializes visually this control.
		/// </summary>
		protected void Initialize()
		{
			this.SuspendLayout();
			
			mHeaderPanel = new DxPanel(this.mTabControl.ContainerForm);
			mHeaderPanel.Dock = DockStyle.Top;
			mHeaderPanel.BackColor = Color.FromArgb(153,204,255);
			mHeaderPanel.Height = 30;
			mHeaderPanel.BorderStyle = BorderStyle.FixedSingle;

			mTitleLabel = new DxLabel(this.mTabControl.ContainerForm);
			mTitleLabel.Top = 8;
			mTitleLabel.Left = 15;
			mTitleLabel.Width = 500;
			mTitleLabel.ForeColor = Color.Black;
			// The header shows today's date in the current culture's long date format.
			mTitleLabel.Text = DateTime.Today.ToLongDateString();
			mTitleLabel.Font = new Font("Verdana", 10, FontStyle.Bold);
			mHeaderPanel.Controls.Add(mTitleLabel);

			mContentPanel = new DxPanel(this.mTabControl.ContainerForm);
			mContentPanel.BackColor = Color.White;
			mContentPanel.Dock = DockStyle.Fill;
			mContentPanel.BackColor = Color.White;

			this.Controls.Add(mContentPanel);

			mContentLeftPanel = new DxPanel(this.mTabControl.ContainerForm);
			mContentLeftPanel.Dock = DockStyle.None;
			// These widths are only starting values; OnLayout sets the real sizes from the content
			// panel.
			mContentLeftPanel.Width = this.mTabControl.ClientSize.Width / 2;
			
			mContentPanel.Controls.Add(mContentLeftPanel);

			mContentRightPanel = new DxPanel(this.mTabControl.ContainerForm);
			mContentRightPanel.Width = this.Width / 2;
			mContentRightPanel.Left = mContentLeftPanel.Width;
			mContentRightPanel.Dock = DockStyle.None;

			mContentPanel.Controls.Add(mContentRightPanel);

			PopulateLeftPanel();
			PopulateRightPanel();

			// The header is added after the fill panel; WinForms docks controls from the end of
			// the collection first, so the header takes the top strip and the content fills the
			// rest.
			this.Controls.Add(mHeaderPanel);
			
			this.ResumeLayout();
		}

		protected void PopulateLeftPanel()
		{
			mLastAccessedReportBooksPanel = new SgClLastAccessedReportBooksPanel(this.mTabControl.ContainerForm);
			mLastAccessedReportBooksPanel.Dock = DockStyle.Fill;

			mContentLeftPanel.Controls.Add(mLastAccessedReportBooksPanel);
		}		

		protected void PopulateRightPanel()
		{
			mLastPublishedReportBooksPanel = new SgClLastPublishedReportBooksPanel(this.mTabControl.ContainerForm);
			mLastPublishedReportBooksPanel.Dock = DockStyle.Fill;

			mContentRightPanel.Controls.Add(mLastPublishedReportBooksPanel);
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout (levent);

			// The left half gets the integer half of the content width and the right half the
			// remainder, so no pixel is lost, e.g. width 801 gives left 400 and a right half of
			// 401 starting at 400.
			mContentLeftPanel.Width = mContentPanel.Width / 2;
			mContentLeftPanel.Height = mContentPanel.Height;
			mContentRightPanel.Left = mContentLeftPanel.Width;
			mContentRightPanel.Width = mContentPanel.Width - mContentRightPanel.Left;
			mContentRightPanel.Height = mContentPanel.Height;
		}

		#endregion
	}
}
