/*
 * Report-properties data source page that reuses the wizard's data source page and holds the
 * report being edited.
 */
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard.DataSourceConfigPanels;

namespace Minevan.Rentalin.Client.UI.Controls.ReportProperties
{
	/// <summary>
	/// Summary description for ReportGeneralTabPage.
	/// </summary>
	public class SgClReportDataSourcePage : SgClReportDataSourceWizardPage
	{	
		#region Atributos
		
		protected SgReportModel mReportModel;		
		
		#endregion
		
		#region Constructor
		
		/// <summary>
		/// The base page gets a newly built wizard control over the container form and a report
		/// book model built with 0. Its panel choice therefore comes from that control's type page.
		/// </summary>
		public SgClReportDataSourcePage(DxForm aContainerForm, SgReportModel aModel) : base(new SgClReportWizardControl(aContainerForm, new SgReportBookModel(0))) 
		{
			mReportModel= aModel;
		}
		#endregion
	}
}
