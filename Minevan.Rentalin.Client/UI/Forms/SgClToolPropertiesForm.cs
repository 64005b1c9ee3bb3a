using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.ToolProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties dialog of a tool: name and description, then its file and data sources.
	/// </summary>
	public class SgClToolPropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for the given tool.
		/// </summary>
		public SgClToolPropertiesForm(SgToolModel aModel)
		{
			// aModel must not be null; its Name goes into the title before any tab is built.
			Text = "Propiedades de la herramienta " + aModel.Name;
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aModel);
			// The access level is not edited for tools.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			// Added second, so the file and data sources come after name and description in the
			// tab order.
			mToolParametersTabPage = new SgClToolParametersTabPage(mTabControl, aModel);
			AddTabPage(mToolParametersTabPage);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The general tab page (name and description).
		/// </summary>
		public SgClGeneralTabPage GeneralTabPage
		{
			get { return mGeneralTabPage; }
		}

		/// <summary>
		/// The parameters tab page; a file typed in it replaces the tool's file.
		/// </summary>
		public SgClToolParametersTabPage ToolParametersTabPage
		{
			get { return mToolParametersTabPage; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The general tab page
		/// </summary>
		protected SgClGeneralTabPage mGeneralTabPage;

		/// <summary>
		/// The parameters tab page
		/// </summary>
		protected SgClToolParametersTabPage mToolParametersTabPage;

		#endregion
	}
}
