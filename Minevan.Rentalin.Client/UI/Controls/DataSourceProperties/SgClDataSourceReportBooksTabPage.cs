/*
 * Lists the report books that contain reports bound to one data source and lets the user open the
 * selected book. LoadModelInfo runs once while the controls are built. It walks every report model
 * and adds a row for the report book of each report whose DataSourceID matches. The Open button is
 * permission-checked and starts disabled. Selecting a row enables it, and clicking it runs the
 * report design edit action on the row's book.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.Actions;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Managers;

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceProperties
{
	public class SgClDataSourceReportBooksTabPage : DxIDETabPage
	{
		protected SgDataSourceModel mDataSourceModel;
		protected DxListView		mReportBooksListView;
		protected DxLabel			mReportBooksLabel;
		protected SgClPButton		mOpenReportBookButton;

		public SgClDataSourceReportBooksTabPage(DxIDETabControl aTabControl, SgDataSourceModel aModel):base(aTabControl)
		{
			mDataSourceModel = aModel;
			InitControl();
		}
		private void InitControl()
		{
			Title = "Libro de reportes y reportes asociadas";

			mReportBooksLabel = new DxLabel(ContainerForm);
			mReportBooksLabel.Text = "Reportes asociados:";
			mReportBooksLabel.Left = 8;
			mReportBooksLabel.Top = 18;
			mReportBooksLabel.Width = 80;
			// Grows the label by 5 pixels over its default height.
			mReportBooksLabel.Height += 5;
			Controls.Add(mReportBooksLabel);

			mReportBooksListView = new DxListView(ContainerForm);
			// List top-aligns with its label, 128 pixels from the left like the other property
			// pages' inputs.
			mReportBooksListView.Top = mReportBooksLabel.Top;
			mReportBooksListView.Left = 128;
			mReportBooksListView.Width = 250;
			mReportBooksListView.Height = 200;
			mReportBooksListView.View = View.Details;
			mReportBooksListView.AllowColumnReorder =false;
			mReportBooksListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			mReportBooksListView.SelectedIndexChanged +=new EventHandler(mReportBooksListView_SelectedIndexChanged);
			Controls.Add(mReportBooksListView);

			mOpenReportBookButton = new SgClPButton(ContainerForm);
			mOpenReportBookButton.Text = "Abrir";
			// Places the button 5 pixels below the list, right edge flush with the list's: left =
			// 128 + 250 - button width.
			mOpenReportBookButton.Top = mReportBooksListView.Top + mReportBooksListView.Height + 5;
			mOpenReportBookButton.Left = mReportBooksListView.Left + mReportBooksListView.Width - mOpenReportBookButton.Width;
			// Permission is looked up by the ReportBookOpen permission ID and checked at once,
			// before the click handler is attached.
			mOpenReportBookButton.Permission = (SgPermissionModel) SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpen);
			mOpenReportBookButton.VerifyPermission();
			mOpenReportBookButton.Click += new EventHandler(OpenReportBook);
			Controls.Add(mOpenReportBookButton);

			LoadModelInfo();
			// Disabled after loading because no row is selected yet; the SelectedIndexChanged
			// handler turns it on.
			mOpenReportBookButton.Enabled = false;
		}
		private void LoadModelInfo()
		{
			// Single column, 10 pixels narrower than the list (240 of 250).
			mReportBooksListView.Columns.Add(("Reporte"),mReportBooksListView.Width - 10,HorizontalAlignment.Left);

			SgClMainModel clMainModel = (SgClMainModel)SgClApplication.Application.MainModel;
			ISgReportModelManager reportModelManager		= clMainModel.ReportModelManager;
			ISgReportBookModelManager reportBookModelManager	= clMainModel.ReportBookModelManager;

			// Scans all reports, not just this source's; a book holding several matching reports
			// is added once per report.
			IList reportModelList = reportModelManager.GetModels();
			foreach (SgReportModel reportModel in reportModelList)
			{
				if(reportModel.DataSourceID == mDataSourceModel.ID)
				{
					SgReportBookModel reportBookModel = (SgReportBookModel) reportBookModelManager.GetModelByID(reportModel.ReportBookID);
					AddReportBookModel(reportBookModel);
				}
			}
		}

		private void AddReportBookModel(SgReportBookModel aReportBookModel)
		{
			ArrayList itemArray = new ArrayList();
			itemArray.Add(aReportBookModel.Name);
			
			// Converts the one-element list to a string[] by passing the string type to ToArray,
			// as the ListViewItem constructor requires.
			ListViewItem newItem = new ListViewItem((string[])itemArray.ToArray("hola".GetType()));
			// The book model rides on the row's Tag so OpenReportBook can hand it to the design
			// action.
			newItem.Tag = aReportBookModel;

			mReportBooksListView.AddItem(newItem);
		}
		protected	void	OpenReportBook(Object aSource, EventArgs aEvent)
		{
			// Does nothing without a selection; only the first selected row is opened.
			if (this.mReportBooksListView.SelectedItems.Count>0)
			{
				ListViewItem selectedItem = this.mReportBooksListView.SelectedItems[0];	
				IDxAction reportDesignAction = SgClApplication.Application.ActionController.GetActionByName(SgActionName.ReportDesignEdit);
				reportDesignAction.Execute(this, selectedItem.Tag);
			}
		}
		protected void mReportBooksListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.mOpenReportBookButton.Enabled =  (this.mReportBooksListView.SelectedIndices.Count > 0) ;
		}
	}
}
