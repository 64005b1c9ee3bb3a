/*
 * Builds the properties dialog of one cube as five pages on the base properties form's tab
 * control, all bound to the same cube model, and exposes each page through a read-only property.
 * The pages appear in the order they are added: general, parameters, information, suggestions and
 * additional properties.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.CubeProperties;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Propiedades de una base de datos (cubo): general, creación, información, sugerencias y propiedades adicionales.
	/// </summary>
	public class SgClCubePropertiesForm : SgClPropertiesForm
	{
		#region Attributes
		protected SgClGeneralTabPage mGeneralTabPage;
		protected SgClCubeParametersTabPage mCubeParametersTabPage;
		protected SgClCubeInformationTabPage mCubeInformationTabPage;
		protected SgClCubeSuggestionsTabPage mCubeSuggestionsTabPage;
		protected SgClCubeParamsTabPage mCubeParamsTabPage;
		#endregion

		#region Constructor
		public SgClCubePropertiesForm(SgCubeModel aCubeModel)
		{
			// The cube model must be non-null: its Name is read before any page is built.
			Text = "Propiedades de " + aCubeModel.Name;

			mGeneralTabPage = new SgClGeneralTabPage(TabControl, aCubeModel);
			// The general page is told not to show the access level for a cube.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			mCubeParametersTabPage = new SgClCubeParametersTabPage(TabControl, aCubeModel);
			AddTabPage(mCubeParametersTabPage);

			mCubeInformationTabPage = new SgClCubeInformationTabPage(TabControl, aCubeModel);
			AddTabPage(mCubeInformationTabPage);

			mCubeSuggestionsTabPage = new SgClCubeSuggestionsTabPage(TabControl, aCubeModel);
			AddTabPage(mCubeSuggestionsTabPage);

			mCubeParamsTabPage = new SgClCubeParamsTabPage(TabControl, aCubeModel);
			AddTabPage(mCubeParamsTabPage);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Read-only accessors let code holding the form reach each page after construction; the
		/// form itself reads nothing back from them.
		/// </summary>
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		public SgClCubeParametersTabPage CubeParametersTabPage { get { return mCubeParametersTabPage; } }

		public SgClCubeInformationTabPage CubeInformationTabPage { get { return mCubeInformationTabPage; } }

		public SgClCubeSuggestionsTabPage CubeSuggestionsTabPage { get { return mCubeSuggestionsTabPage; } }

		public SgClCubeParamsTabPage CubeParamsTabPage { get { return mCubeParamsTabPage; } }
		#endregion
	}
}
