using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;

using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Controls {
  /// <summary>
  /// Summary description for SgClReportIDETabPage.
  /// </summary>
  public class SgClReportIDETabPage : DxIDETabPage {
    
    protected SgReportModel         mReportModel;

    protected SgClReportPanel       mReportPanel; 

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aControl"></param>
    public SgClReportIDETabPage(DxIDETabControl aControl, SgReportModel aReportModel)
      : base(aControl) {

      mReportModel = aReportModel;

      InitializeControl();
    }
       

    private void InitializeControl() {
      // The main tab control's selected tab must be a report book tab page, or this cast throws
      // InvalidCastException.
      SgClReportBookIDETabPage lTabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;

      mReportPanel = SgClReportPanel.CreateReportPanel(lTabPage, mReportModel);
      Title = mReportModel.Name;  
      mReportPanel.Dock = DockStyle.Fill;
      Controls.Add(mReportPanel);
    } //end method


    /// <summary>
    /// Updates the report model
    /// </summary>
    /// <param name="aReportModel"></param>
    public void UpdateReportModel(SgReportModel aReportModel) {
      // The model must be non-null. The tab title and the contained panel are both refreshed from
      // it.
      mReportModel = aReportModel;
      Title = mReportModel.Name;
      mReportPanel.UpdateModel(aReportModel);
    }

    /// <summary>
    /// See base class
    /// </summary>
    public SgReportModel ReportModel {
      get { return mReportModel; }
    }
  } //end class
} //end namespace
