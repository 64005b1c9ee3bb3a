/*
 * Shows each report of a report book as a separate contained form inside a DxFormContainerPanel,
 * with the report's SgClReportPanel stored in the form's Tag so lookups match forms to models by
 * ReportModel.ID. Closing a form closes its panel, asks the owning report book tab page to remove
 * the report and disposes the form. Selecting a form records its panel as the selected report,
 * gives focus to its pivot table or pivot chart and raises OnSelectedReportChanged.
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
	public class SgClTileReportBookPanel : SgClReportBookPanel
	{
		/// <summary>
		/// Hosts one contained form per report.
		/// </summary>
		protected DxFormContainerPanel mFormContainerPanel;

		#region CONSTRUCTORS

		/// <summary>Constructor</summary>
		/// <since>2.0</since>
		public SgClTileReportBookPanel(DxForm aContainerForm, SgClReportBookIDETabPage aReportBookTabPage) : base(aContainerForm, aReportBookTabPage)
		{
			Initialize();
		}

		#endregion

		#region INITIALIZATION

		/// <summary>Initializes this object</summary>
		/// <since>2.0</since>
		public override void Initialize()
		{
			mFormContainerPanel = new DxFormContainerPanel(mContainerForm);
			// Hooked before Populate, so selection changes caused while populating already reach
			// ReportSelectedChanged.
			mFormContainerPanel.SelectionChanged += new EventHandler(ReportSelectedChanged);
			mFormContainerPanel.Dock = DockStyle.Fill;
			Controls.Add(mFormContainerPanel);
			// Brought to the front so it is docked last and fills the space other docked children
			// leave.
			mFormContainerPanel.BringToFront();
			Populate();
		}

		#endregion

		#region METHODS

		/// <since>2.0</since>
		public override SgClReportPanel GetReportPanelForReportModel(SgReportModel aReportModel)
		{
			foreach(DxForm form in mFormContainerPanel.Forms)
			{
				// Every form's Tag must hold an SgClReportPanel; null is returned when no ID
				// matches.
				if (((SgClReportPanel)form.Tag).ReportModel.ID == aReportModel.ID)
					return (SgClReportPanel)form.Tag;
			}
			return null;
		}

		/// <summary>Adds a report panel to this panel</summary>
		/// <since>2.0</since>
		public override void AddReportPanel(SgClReportPanel aReportPanel)
		{
			DxContainedForm containerForm = new DxContainedForm();
			aReportPanel.Dock = DockStyle.Fill;
			containerForm.Controls.Add(aReportPanel);
			containerForm.Tag = aReportPanel;
			containerForm.Text = aReportPanel.ReportModel.Name;
			// Ties the report's lifetime to its form: closing the form removes the report through
			// form_Closed.
			containerForm.Closed += new System.EventHandler(form_Closed);
			containerForm.Icon = SgClApplication.Application.MainForm.ResourceManager.GetIcon(aReportPanel.GetIconName());
			mFormContainerPanel.AddForm(containerForm);
		}

		/// <since>2.0</since>
		public override void SelectReport(SgReportModel aReportModel)
		{
			SgClReportPanel reportPanel;
			foreach(DxForm form in mFormContainerPanel.Forms)
			{
				reportPanel = (SgClReportPanel)form.Tag;
				if (reportPanel.ReportModel.ID == aReportModel.ID)
				{
					// Brings the existing form above the others instead of adding a second one.
					form.BringToFront();
					return;
				}
			}
			//Si llego aqui, no tiene panel todavia
			mReportBookTabPage.AddReportModel(aReportModel);
		}

		/// <since>2.0</since>
		public override void RemoveReportModel(SgReportModel aReportModel, bool aNeedsConfirmationOnClose)
		{
			SgClReportPanel reportPanel;
			foreach(DxContainedForm form in mFormContainerPanel.Forms)
			{
				reportPanel = (SgClReportPanel)form.Tag;
				if(aReportModel.ID == reportPanel.ReportModel.ID)
				{
					// The caller's confirmation choice is set on the panel before RemoveForm, so
					// it is already in place for whatever the removal triggers.
					reportPanel.NeedsConfirmationOnClose = aNeedsConfirmationOnClose;
					mFormContainerPanel.RemoveForm(form);
					// Stopping right after RemoveForm avoids enumerating Forms after it has
					// changed.
					break;
				}
			}
		}

		/// <since>2.0</since>
		public override void EditReportModel(SgReportModel aReportModel)
		{
			SgClReportPanel reportPanel, newReportPanel;
			foreach(DxForm form in mFormContainerPanel.Forms)
			{
				reportPanel = (SgClReportPanel)form.Tag;
				if (reportPanel.ReportModel.ID == aReportModel.ID)
				{
					form.Text = aReportModel.Name;
					// Same type: the panel takes the new model in place. Otherwise
					// CreateReportPanel builds a panel of the new type, which replaces the old one
					// as child, as Tag and as the ReportPanelHashtable entry for this ID.
					if (reportPanel.ReportModel.Type == aReportModel.Type)
					{
						reportPanel.UpdateModel(aReportModel);
						break;
					}
					
					form.Controls.Remove(reportPanel);
					newReportPanel = SgClReportPanel.CreateReportPanel(mReportBookTabPage, aReportModel);
					newReportPanel.Dock = DockStyle.Fill;
					form.Controls.Add(newReportPanel);
					form.Tag = newReportPanel;
					mReportBookTabPage.ReportPanelHashtable.Remove(aReportModel.ID);
					mReportBookTabPage.ReportPanelHashtable.Add(aReportModel.ID, newReportPanel);
					break;
				}
			}
		}

		/// <since>2.0</since>
		public DxFormContainerPanel FormContainerPanel
		{
			get {return this.mFormContainerPanel; }
		}

		#region METHODS

		/// <since>2.0</since>
		private void form_Closed(object sender, EventArgs e)
		{
			DxForm lContainedForm = (DxForm)sender;
			SgClReportPanel reportPanel = (SgClReportPanel)lContainedForm.Tag;
			reportPanel.Close();
			// Passing true to RemoveReport asks for confirmation on close.
			mReportBookTabPage.RemoveReport(reportPanel.ReportModel, true);
			lContainedForm.Dispose();
		}

		/// <since>2.0</since>
		public override void CloseReports()
		{
			// Each pass handles only the first form and then restarts, so the collection is never
			// enumerated after RemoveReport has changed it. The loop ends only once those calls
			// have emptied Forms.
			while(mFormContainerPanel.Forms.Count > 0) 
			{
				foreach(DxForm form in mFormContainerPanel.Forms)
				{
					SgClReportPanel reportPanel = (SgClReportPanel)form.Tag;
					reportPanel.Close();
					mReportBookTabPage.RemoveReport(reportPanel.ReportModel, true);
					break;
				}
			}
		}

		#endregion

		#endregion

        private void ReportSelectedChanged(object sender, EventArgs e)
		{
			if(((DxFormContainerPanel)sender).SelectedForm == null)
			{
				mSelectedReportPanel = null;
			}else{
				mSelectedReportPanel = (SgClReportPanel)((DxFormContainerPanel)sender).SelectedForm.Tag;
				// Any selected panel that is not a pivot table is cast to a pivot chart, so only
				// those two panel types may be hosted here.
				if(mSelectedReportPanel is SgClPivotTableReportPanel)
				{
					((SgClPivotTableReportPanel)mSelectedReportPanel).PivotTable.Select();
				}else{
					((SgClPivotChartReportPanel)mSelectedReportPanel).PivotChart.Select();
				}
			}
			OnSelectedReportChanged(e);
		}

	}
}
