/*
 * Hosts the main tab pages, showing itself while it holds pages and hiding when the last one is
 * removed. It listens to the report book model manager. When a report book model is removed, its
 * tab is found by ID and removed on the control's own thread, with the application's
 * CancelReportSaving flag raised for the duration. When one is edited, the matching tab takes the
 * new name and model. Closing a tab runs the named close-report-book action on the selected page,
 * and every selection change refreshes the main toolbar.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Core.Data;


namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClMainIDETabControl : DxIDETabControl
	{
        /// <summary>
        /// Signature matching ProcessRemoveTabPage, so removal can be marshalled through
        /// Control.Invoke.
        /// </summary>
        private delegate void AddRemoveTabPageInvoker(SgClReportBookIDETabPage aIDETabPage);

        public SgClMainIDETabControl(DxForm aContainerForm) : base(aContainerForm)
		{
			PositionTop     = true;

            ShowArrows      = true;
            ShowClose       = true;

            this.Visible    = false;

            this.BoldSelectedPage = true;

            SgMainModel.MainModel.ReportBookModelManager.ModelRemoved += new DxModelUpdateEventHandler(this.ProcessReportBookModelRemoved);
            SgMainModel.MainModel.ReportBookModelManager.ModelEdited  += new DxModelUpdateEventHandler(this.ProcessReportBookModelEdited);
        }

        public SgClReportBookIDETabPage GetTabPageByReportBookModel(SgReportBookModel aModel)
        {
            // Each page must be a SgClMainIDETabPage, since foreach casts every element. The first
            // report book page whose model ID matches is returned, or null if none does.
            foreach (SgClMainIDETabPage lIDETabPage in this.TabPages)
            {
                if (lIDETabPage is SgClReportBookIDETabPage)
                {
                    SgClReportBookIDETabPage lBookIDETabPage = (SgClReportBookIDETabPage) lIDETabPage;

                    if (lBookIDETabPage.ReportBookModel.ID == aModel.ID)
                        return lBookIDETabPage;
                }
            }

            return null;
        }

        protected override void OnInsertedPage(int aIndex, object aPage)
        {
            base.OnInsertedPage (aIndex, aPage);

            if (!this.Visible)
                this.Visible = true;

            // A newly inserted page becomes the selected tab and the control is raised above its
            // siblings.
            this.SelectedTab = (DxIDETabPage) aPage;
            this.BringToFront();
        }

        protected override void OnRemovedPage(int index, object value)
        {
            base.OnRemovedPage (index, value);

            if(this.TabPages.Count == 0)
                this.Visible = false;

            // Disposes the page once it leaves the collection.
            DxIDETabPage lTabPage = (DxIDETabPage)value;
            lTabPage.Dispose();
        }

        public override void OnClosePressed(EventArgs aEvent)
        {
            base.OnClosePressed (aEvent);

            IDxAction lAction = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SgCloseReportBookActionName);

            lAction.Execute(this, this.SelectedTab);
        }

        public override void OnSelectionChanged(EventArgs aEvent)
        {
            base.OnSelectionChanged (aEvent);

            // Skips the toolbar refresh when there is no main form.
            if (SgClApplication.Application.MainForm != null)
                SgClApplication.Application.MainForm.ToolBar.UpdateControls();
        }

        public void RemoveReportBookModelTabPage(SgReportBookModel aReportBookModel)
        {
            SgReportBookModel lModel          = aReportBookModel;
            SgClReportBookIDETabPage lIDETabPage = this.GetTabPageByReportBookModel(lModel);

            if (lIDETabPage != null)
            {
                // Calls from a thread other than the one that created the control are run
                // synchronously on the UI thread through Invoke.
                if (this.InvokeRequired)
                {
                    AddRemoveTabPageInvoker lInvoker = new AddRemoveTabPageInvoker(this.ProcessRemoveTabPage);
                    this.Invoke(lInvoker, new object[] {lIDETabPage});
                }
                else
                    this.ProcessRemoveTabPage(lIDETabPage);
            }
        }

        protected void ProcessReportBookModelRemoved(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel lModel          = (SgReportBookModel) aEvent.Model;
            SgClReportBookIDETabPage lIDETabPage = this.GetTabPageByReportBookModel(lModel);

            if (lIDETabPage != null)
            {
                if (this.InvokeRequired)
                {
                    AddRemoveTabPageInvoker lInvoker = new AddRemoveTabPageInvoker(this.ProcessRemoveTabPage);
                    this.Invoke(lInvoker, new object[] {lIDETabPage});
                }
                else
                    this.ProcessRemoveTabPage(lIDETabPage);
            }
        }

        protected void ProcessRemoveTabPage(SgClReportBookIDETabPage aIDETabPage)
        {
            // Raises CancelReportSaving while the page is detached, removed and disposed, and
            // clears it afterwards.
            SgClApplication.Application.CancelReportSaving = true;

            aIDETabPage.RemoveReportBookTabPage(this, aIDETabPage);

            this.TabPages.Remove(aIDETabPage);  

            aIDETabPage.Dispose();    
             
            SgClApplication.Application.CancelReportSaving = false;
        }

        protected void ProcessReportBookModelEdited(object aSource, DxModelUpdatedEventArgs aEvent)
        {
            SgReportBookModel lModel            = (SgReportBookModel) aEvent.Model;
            // Looks up the manager's current model by ID and finds its tab, then gives the tab the
            // event's name and model.
            SgReportBookModel lEditedModel      = (SgReportBookModel) SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lModel.ID);
            SgClReportBookIDETabPage lIDETabPage   = this.GetTabPageByReportBookModel(lEditedModel);

            if (lIDETabPage != null)
            {
                lIDETabPage.Title       = lModel.Name;
                lIDETabPage.ReportBookModel = lModel;
            }
        }
	}
}
