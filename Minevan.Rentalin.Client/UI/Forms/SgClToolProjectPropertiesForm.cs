using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Name and description of a tool project (asked when a project is created).
	/// </summary>
	public class SgClToolProjectPropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for the given project.
		/// </summary>
		public SgClToolProjectPropertiesForm(SgToolProjectModel aModel)
		{
			// Unlike the other properties dialogs, the title is fixed and reads nothing from
			// aModel.
			Text = "Proyecto de herramienta";
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aModel);
			// Only the general page is added, with the access level hidden.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);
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

		#endregion

		#region Attributes

		/// <summary>
		/// The general tab page
		/// </summary>
		protected SgClGeneralTabPage mGeneralTabPage;

		#endregion
	}
}
