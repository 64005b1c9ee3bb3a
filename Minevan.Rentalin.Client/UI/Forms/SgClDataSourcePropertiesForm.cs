using System;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.DataSourceProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties of a data source: "General" (name, description), "Parámetros" (the connection, which
	/// "Cambiar tipo de fuente" replaces through the connection wizard), "Consulta SQL" and the report books
	/// that use the data source.
	/// </summary>
	public class SgClDataSourcePropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for aDataSourceModel.
		/// </summary>
		public SgClDataSourcePropertiesForm(SgDataSourceModel aDataSourceModel)
		{
			// The model must be set before InitControl, because the title and every tab page read
			// it. A null model throws at the title, before any page is built.
			mDataSourceModel = aDataSourceModel;
			InitControl();
		}

		/// <summary>
		/// Adds the tab pages. The parameters page comes before the query page, which runs the query on the
		/// connection of the parameters page when it is built.
		/// </summary>
		private void InitControl()
		{
			Text = "Propiedades de la fuente de datos " + mDataSourceModel.Name;

			// mTabControl already exists here because the base constructor runs first and builds
			// it. The pages go in as tabs in the order added, and AddTabPage selects the first
			// one, "General".
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, mDataSourceModel);
			// The access level is hidden on this page and cannot be edited here.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			mDataSourceParametersTabPage = new SgClDataSourceParametersTabPage(mTabControl, mDataSourceModel);
			AddTabPage(mDataSourceParametersTabPage);

			// Keep this after the parameters page so the tab order stays the same.
			mConsultTabPage = new SgClDataSourceConsultTabPage(mTabControl, mDataSourceModel);
			AddTabPage(mConsultTabPage);

			mReportBooksTabPage = new SgClDataSourceReportBooksTabPage(mTabControl, mDataSourceModel);
			AddTabPage(mReportBooksTabPage);
		}

		#endregion

		#region Properties

		/// <summary>
		/// "General" tab page: name and description.
		/// </summary>
		public SgClGeneralTabPage GeneralTabPage
		{
			get { return mGeneralTabPage; }
		}

		/// <summary>
		/// "Parámetros" tab page: the connection of the data source.
		/// </summary>
		public SgClDataSourceParametersTabPage DataSourceParametersTabPage
		{
			get { return mDataSourceParametersTabPage; }
		}

		/// <summary>
		/// "Consulta SQL" tab page.
		/// </summary>
		public SgClDataSourceConsultTabPage ConsultTabPage
		{
			get { return mConsultTabPage; }
		}

		/// <summary>
		/// Tab page of the report books that use the data source.
		/// </summary>
		public SgClDataSourceReportBooksTabPage ReportBooksTabPage
		{
			get { return mReportBooksTabPage; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The data source shown
		/// </summary>
		protected SgDataSourceModel mDataSourceModel;

		/// <summary>
		/// "General" tab page
		/// </summary>
		protected SgClGeneralTabPage mGeneralTabPage;

		/// <summary>
		/// "Parámetros" tab page
		/// </summary>
		protected SgClDataSourceParametersTabPage mDataSourceParametersTabPage;

		/// <summary>
		/// "Consulta SQL" tab page
		/// </summary>
		protected SgClDataSourceConsultTabPage mConsultTabPage;

		/// <summary>
		/// Report books tab page
		/// </summary>
		protected SgClDataSourceReportBooksTabPage mReportBooksTabPage;

		#endregion
	}
}
