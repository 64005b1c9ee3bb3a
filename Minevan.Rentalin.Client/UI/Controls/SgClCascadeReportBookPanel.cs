/*
 * Shows each report of a report book as a contained form inside one form container panel. Every
 * contained form keeps its report panel in Tag, and all lookups walk the container's forms and
 * match panels by report model ID. A change of selection in the container updates the selected
 * panel and raises the base class event. Closing a form closes its panel and tells the tab page to
 * remove the report. EditReportModel keeps the tab page's ReportPanelHashtable in step when it
 * swaps a panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.Magic.Collections;
using Crownwood.Magic.Docking;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public class SgClCascadeReportBookPanel : SgClReportBookPanel
    {
        protected DxFormContainerPanel mFormContainerPanel;

        public SgClCascadeReportBookPanel(DxForm aContainerForm, SgClReportBookIDETabPage aReportBookTabPage)
            : base(aContainerForm, aReportBookTabPage)
        {
            this.Initialize();
        }
        public DxFormContainerPanel FormContainerPanel
        {
            get
            {
                return mFormContainerPanel;
            }
        }
        /// <summary>
        /// Called from the constructor, after the base constructor has added the toolbar. Populate
        /// then adds a form for every panel already in the tab page's table.
        /// </summary>
        public override void Initialize()
        {
            mFormContainerPanel = new DxFormContainerPanel(this.mContainerForm);            
            mFormContainerPanel.Dock = DockStyle.Fill;
            this.Controls.Add(mFormContainerPanel);
            // WinForms docks controls from the back of the z-order to the front. Bringing the fill
            // panel to the front docks it last, so it takes only the space left below the top
            // toolbar.
            mFormContainerPanel.BringToFront();
            mFormContainerPanel.SelectionChanged += new EventHandler(this.ReportSelectedChanged);
            Populate();
        }

        /// <summary>
        /// Returns null when no open form holds a panel with that report ID.
        /// </summary>
        public override SgClReportPanel GetReportPanelForReportModel(SgReportModel aReportModel)
        {

            foreach (DxForm lContainedForm in this.mFormContainerPanel.Forms)
            {
                SgClReportPanel lReportPanel = (SgClReportPanel)lContainedForm.Tag;
                if (lReportPanel.ReportModel.ID == aReportModel.ID)
                {
                    return lReportPanel;
                }
            }
            return null;
        }

        /// <summary>
        /// The form's Tag is set to the panel, and every later lookup by ID depends on it. Closing
        /// the form is routed to form_Closed.
        /// </summary>
        public override void AddReportPanel(SgClReportPanel aReportPanel)
        {
            DxContainedForm lContainedForm = new DxContainedForm();
            aReportPanel.Dock = DockStyle.Fill;
            lContainedForm.Controls.Add(aReportPanel);
            lContainedForm.Tag = aReportPanel;


            lContainedForm.Text = aReportPanel.ReportModel.Name;
            lContainedForm.Closed += new EventHandler(form_Closed);
            lContainedForm.Icon = SgClApplication.Application.MainForm.ResourceManager.GetIcon(aReportPanel.GetIconName());
            mFormContainerPanel.AddForm(lContainedForm);
        }

        /// <summary>
        /// Brings an already open report to the front. If no form matches, the model is handed to
        /// the tab page to open it.
        /// </summary>
        public override void SelectReport(SgReportModel aReportModel)
        {
            foreach (DxForm lContainedForm in this.mFormContainerPanel.Forms)
            {
                SgClReportPanel lReportPanel = (SgClReportPanel)lContainedForm.Tag;
                if (lReportPanel.ReportModel.ID == aReportModel.ID)
                {
                    lContainedForm.BringToFront();                            
                    return;
                }
            }
            mReportBookTabPage.AddReportModel(aReportModel); 
        }

        /// <summary>
        /// The confirmation flag is set on the panel before its form is removed, so the close
        /// handling can read it. The loop stops at the first match.
        /// </summary>
        public override void RemoveReportModel(SgReportModel aReportModel, bool aNeedsConfirmationOnClose)
        {
            foreach (DxContainedForm lContainedForm in this.mFormContainerPanel.Forms)
            {
                SgClReportPanel lReportPanel = (SgClReportPanel)lContainedForm.Tag;
                if (aReportModel.ID == lReportPanel.ReportModel.ID)
                {
                    lReportPanel.NeedsConfirmationOnClose = aNeedsConfirmationOnClose;
                    this.mFormContainerPanel.RemoveForm(lContainedForm);
                    break;
                }
            }
        }

        /// <summary>
        /// The form title is always refreshed. If the report type is unchanged, the panel is
        /// updated in place. If it changed, the old panel is swapped for a new one built for the
        /// new type, and the tab page's table entry for that ID is replaced so it points at the
        /// panel now shown.
        /// </summary>
        public override void EditReportModel(SgReportModel aReportModel)
        {
            foreach (DxForm lContainedForm in this.mFormContainerPanel.Forms)
            {
                SgClReportPanel lReportPanel = (SgClReportPanel)lContainedForm.Tag;
                if (aReportModel.ID == lReportPanel.ReportModel.ID)
                {
                    lContainedForm.Text = aReportModel.Name;
                    if (lReportPanel.ReportModel.Type == aReportModel.Type)
                    {
                        lReportPanel.UpdateModel(aReportModel);
                        break;
                    }
                    lContainedForm.Controls.Remove(lReportPanel);
                    SgClReportPanel lNewReportPanel = SgClReportPanel.CreateReportPanel(this.mReportBookTabPage, aReportModel);
                    lNewReportPanel.Dock = DockStyle.Fill;
                    lContainedForm.Controls.Add(lNewReportPanel);
                    lContainedForm.Tag = lNewReportPanel;

                    this.mReportBookTabPage.ReportPanelHashtable.Remove(aReportModel.ID);
                    this.mReportBookTabPage.ReportPanelHashtable.Add(aReportModel.ID, lNewReportPanel);
                    break;
                }
            }
        }

        /// <summary>
        /// Closes the panel, asks the tab page to remove the report with confirmation requested,
        /// then disposes the form.
        /// </summary>
        private void form_Closed(object sender, EventArgs e)
        {
            DxForm lContainedForm = (DxForm)sender;
            SgClReportPanel lReportPanel = (SgClReportPanel)lContainedForm.Tag;
            lReportPanel.Close();
            mReportBookTabPage.RemoveReport(lReportPanel.ReportModel, true);
            lContainedForm.Dispose();
        }

        /// <summary>
        /// Each pass handles only the first form and breaks out before the collection can change
        /// under the enumerator. The outer loop ends only when the form count reaches zero, so each
        /// RemoveReport call must lead to its form leaving the container.
        /// </summary>
        public override void CloseReports()
        {
            while (this.mFormContainerPanel.Forms.Count > 0)
            {
                foreach (DxForm lContainedForm in this.mFormContainerPanel.Forms)
                {
                    SgClReportPanel lReportPanel = (SgClReportPanel)lContainedForm.Tag;
                    lReportPanel.Close();
                    mReportBookTabPage.RemoveReport(lReportPanel.ReportModel, true);
                    break;
                }
            }
        }

        /// <summary>
        /// A null selected form gives a null selected panel; otherwise the panel is read from the
        /// selected form's Tag.
        /// </summary>
        private void ReportSelectedChanged(object sender, EventArgs e)
        {
            if (((DxFormContainerPanel)sender).SelectedForm == null)
            {
                mSelectedReportPanel = null;
            }
            else
            {
                mSelectedReportPanel = (SgClReportPanel)((DxFormContainerPanel)sender).SelectedForm.Tag;
            }
            this.OnSelectedReportChanged(e);
        }
    }
}
