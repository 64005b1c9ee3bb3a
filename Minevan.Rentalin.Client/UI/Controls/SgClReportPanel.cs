/*
 * Abstract base for report panels. It loads the data source model for the report, builds the
 * report toolbar, tracks which panel is selected in its tab page, and offers the save prompt that
 * subclasses call while closing. CreateReportPanel picks the concrete subclass from the report
 * type. Every child control added to the panel gets an Enter handler, so focusing anything inside
 * it makes it the tab page's selected panel.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
namespace Minevan.Rentalin.Client.UI.Controls
{
	public abstract class SgClReportPanel : DxPanel
	{
		protected SgReportModel mReportModel;
		protected SgDataSourceModel mDataSourceModel;
		/// <summary>
		/// Kept in one field so that the same delegate instance is attached to every added child.
		/// </summary>
		protected EventHandler mProcessControlEnterEventHandler;
		protected SgClReportBookIDETabPage mReportBookTabPage;
		protected SgClReportToolBar mToolBar;
		/// <summary>
		/// If the close process has to ask the user about discard chages
		/// </summary>
		protected Boolean mNeedsConfirmationOnClose;

		public abstract String GetIconName();
		public abstract String OwcXmlData { get; }
		public abstract void UpdateModel(SgReportModel aReportModel);
		public abstract void Close();

		public Boolean NeedsConfirmationOnClose 
		{
			get { return mNeedsConfirmationOnClose; }
			set { mNeedsConfirmationOnClose = value; }
		}
		public SgClReportPanel(SgClReportBookIDETabPage aReportBookTabPage, SgReportModel aReportModel) : base(aReportBookTabPage.ContainerForm)
		{
			// Defaults to prompting on close; callers switch this off to close without the save
			// question.
			NeedsConfirmationOnClose = true;
			mReportBookTabPage = aReportBookTabPage;
			mReportModel = aReportModel;
			mDataSourceModel = (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(aReportModel.DataSourceID);
			mProcessControlEnterEventHandler = new System.EventHandler(ProcessControlEnter);
			// Runs before the subclass constructor body, so subclass setup such as Initialize has
			// not happened yet.
			InitializeControl();
		}
		protected void InitializeControl()
		{
			if (base.InvokeRequired) 
			{
				base.Invoke(new System.Windows.Forms.MethodInvoker(ProcessInitializeControl));
				return;
			}
			ProcessInitializeControl();
		}
		protected void ProcessInitializeControl()
		{
			mToolBar = new SgClReportToolBar(mContainerForm, this);
			// Cube properties apply only to XmlaCube data sources.
			if(mReportModel.DataSourceType != SgReportDataSourceType.XmlaCube)
			{
				mToolBar.CubePropertiesButton.Enabled = false;
			}
			Controls.Add(mToolBar);

		}

		public SgReportModel ReportModel { get { return mReportModel; } }
		public SgDataSourceModel DataSourceModel { get { return mDataSourceModel; } }
		public override String ToString()
		{
			return mReportModel.ToString();
		}
		protected override void OnControlAdded(System.Windows.Forms.ControlEventArgs aEvent)
		{
			base.OnControlAdded (aEvent);
			// The toolbar is also a child, so entering it selects this panel as well.
			aEvent.Control.Enter += mProcessControlEnterEventHandler;
		}
		protected void ProcessControlEnter(Object aSource, EventArgs aEvent)
		{
			// The panel's own OnEnter is raised too, because focus landed on a child rather than
			// on the panel.
			base.OnEnter(aEvent);
			// Recreates the toolbar when none is set (the ToolBar setter accepts null), disabling
			// create-chart on chart reports.
			if(mToolBar == null)
			{
				mToolBar = new SgClReportToolBar(mContainerForm, this);
				mToolBar.ShowCreateChartButton = true;
				if(mReportModel.Type == SgReportType.Chart)
				{
					mToolBar.EnableCreateChartButton = false;
				}
				if(mReportModel.DataSourceType != SgReportDataSourceType.XmlaCube)
				{
					mToolBar.CubePropertiesButton.Enabled = false;
				}
				Controls.Add(mToolBar);
			}
			mReportBookTabPage.SelectedReportPanel = this;
		}
		// Factory
		public static SgClReportPanel CreateReportPanel(SgClReportBookIDETabPage aReportBookTabPage, SgReportModel aReportModel)
		{
			// Chart and PivotTable map to their panels; any other type throws ArgumentException.
			switch  (aReportModel.Type)
			{
				case SgReportType.Chart:
					return new SgClPivotChartReportPanel(aReportBookTabPage, aReportModel);
				case SgReportType.PivotTable:
					return new SgClPivotTableReportPanel(aReportBookTabPage, aReportModel);
				default:
					throw new ArgumentException("Unknown report type");
			}
		}
		protected void PostCloseProcessing()
		{
			// There is no prompt when confirmation is off or the application has
			// CancelReportSaving set.
			if (NeedsConfirmationOnClose && !Minevan.Rentalin.Client.App.SgClApplication.Application.CancelReportSaving)
			{
				DialogResult lRes = MessageBox.Show(mContainerForm,
					"¿Desea guardar los cambios?", 
					Minevan.Core.App.DxApplication.Application.Name, MessageBoxButtons.YesNo, 
					MessageBoxIcon.Warning);
				switch (lRes)
				{
					case DialogResult.Yes:
						// Yes runs the UpdateReportInformation action with this panel as both
						// arguments; any other answer returns without saving.
						Minevan.Rentalin.Client.App.SgClApplication.Application.ActionController.GetActionByName(Minevan.Rentalin.Common.Actions.SgActionName.UpdateReportInformation).Execute(this, this);	
						break;
					default:
						return;
				}
			}
		}
		/// <summary>
		/// Hides or shows ToolBar buttons depending on mLoggedUser.Role.Rights
		/// </summary>
		public void ApplyUserRoleRights()
		{
			// Needs a toolbar to exist; InitializeControl creates one from the constructor onward.
			this.mToolBar.ApplyUserRoleRights();
		}

		public SgClReportToolBar ToolBar
		{
			get{return mToolBar;}
			set{mToolBar = value;}
		}
	}
}
