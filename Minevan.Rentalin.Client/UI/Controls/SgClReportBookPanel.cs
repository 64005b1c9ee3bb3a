/*
 * Base class for panels that show the reports of one report book; subclasses decide the layout.
 * The constructor keeps the tab page and docks a shared toolbar at the top. The tab page's
 * ReportPanelHashtable holds the report panels keyed by report ID. Populate passes each of those
 * panels to the subclass's AddReportPanel. Subclasses update the selected panel and call
 * OnSelectedReportChanged to notify listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public abstract class SgClReportBookPanel : DxPanel
    {
        protected SgClReportBookIDETabPage mReportBookTabPage;
        protected SgClReportBookPanelToolBar mToolBar;
        protected SgClReportPanel mSelectedReportPanel;

        public event EventHandler SelectedReportChanged;

        public abstract void Initialize();
        public abstract void AddReportPanel(SgClReportPanel aReportPanel);
        public abstract void RemoveReportModel(SgReportModel aReportModel, bool NeedsConfirmationOnClose);
        public abstract void EditReportModel(SgReportModel aReportModel);
        public abstract void SelectReport(SgReportModel aReportModel);
        public abstract SgClReportPanel GetReportPanelForReportModel(SgReportModel aReportModel);
        public abstract void CloseReports();
        public SgClReportBookPanel(DxForm aContainerForm, SgClReportBookIDETabPage aReportBookTabPage)
            : base(aContainerForm)
        {            
            this.mReportBookTabPage = aReportBookTabPage;
            this.mToolBar = new SgClReportBookPanelToolBar(aContainerForm, this);
            this.mToolBar.Dock = DockStyle.Top;
            this.Controls.Add(this.mToolBar);
        }

        /// <summary>
        /// Turns click handling on or off for every panel in the tab page's table. Each panel is
        /// treated as either a pivot table or a pivot chart panel; any other type fails the cast in
        /// the else branch.
        /// </summary>
        public void ActivatePivotForms(bool aActivate)
        {
            Hashtable lReportPanelHashtable = this.mReportBookTabPage.ReportPanelHashtable;
            ICollection lReportModelPanels = lReportPanelHashtable.Values;

            foreach (SgClReportPanel lSgClReportPanel in lReportModelPanels)
            {
               if (lSgClReportPanel is SgClPivotTableReportPanel) {
                    ((SgClPivotTableReportPanel)lSgClReportPanel).PivotTable.ClickEventEnable(aActivate);
                }else {
                   ((SgClPivotChartReportPanel)lSgClReportPanel).PivotChart.ClickEventEnable(aActivate);
                }
            }
        }
 
        /// <summary>
        /// Hashtable value order is not defined, so after the loop the selected panel is whichever
        /// one came last in enumeration. An empty table leaves the selection unchanged.
        /// </summary>
        public override void Populate()
        {
            ICollection lReportModels = this.mReportBookTabPage.ReportPanelHashtable.Values;
            foreach (SgClReportPanel panel in lReportModels)
            {
                mSelectedReportPanel = panel;
                this.AddReportPanel(panel);
            }
        }

        public SgReportBookModel ReportBookModel
        {
            get
            {
                return this.mReportBookTabPage.ReportBookModel;
            }
        }

        public SgClReportBookPanelToolBar ToolBar
        {
            get
            {
                return this.mToolBar;
            }
        }

        public SgClReportPanel SelectedReportPanel
        {
            get
            {
                return mSelectedReportPanel;
            }
        }

        /// <summary>
        /// Listeners are called synchronously with this panel as sender; if none are attached,
        /// nothing happens.
        /// </summary>
        public virtual void OnSelectedReportChanged(EventArgs aEvent)
        {
            if (SelectedReportChanged != null)
            {
                SelectedReportChanged(this, aEvent);
            }
        }

        /// <summary>
        /// Passes the rights update on to the toolbar, the only part of this base panel that
        /// depends on role rights.
        /// </summary>
        public void ApplyUserRoleRights()
        {
            this.mToolBar.ApplyUserRoleRights();
        }
    }
}
