/*
 * Properties tab page that carries the database-information title and adds no controls of its own.
 */
using System.Windows.Forms;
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
	public class SgClReportCubeInfoTabPage : DxIDETabPage
	{
		/// <summary>
		/// Passes the tab control to the base page, then sets only the title.
		/// </summary>
		public SgClReportCubeInfoTabPage(DxIDETabControl aTabControl, SgReportModel aModel) : base(aTabControl)
		{
			InitControl(); 
		}
		
		#region Methods 
		
		private void InitControl()
		{
			Title = "Información de la base de datos";
		}
		
		#endregion
	}
}
