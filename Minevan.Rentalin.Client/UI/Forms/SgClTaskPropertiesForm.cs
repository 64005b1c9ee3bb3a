/*
 * Builds a task's properties dialog on top of SgClPropertiesForm. It adds three tab pages, all
 * over the same task model: general data, parameters for its type, and dependencies. Tabs appear
 * in the order they are added.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.TaskProperties;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Propiedades de una tarea: general, parámetros según su tipo y dependencias.
	/// </summary>
	public class SgClTaskPropertiesForm : SgClPropertiesForm
	{
		#region Attributes
		protected SgClGeneralTabPage mGeneralTabPage;
		protected SgClTaskParametersTabPage mParametersTabPage;
		protected SgClTaskDependsOnTabPage mDependsOnTabPage;
		#endregion

		#region Constructor
		public SgClTaskPropertiesForm(SgTaskModel aTaskModel)
		{
			// aTaskModel must not be null, because its Name is read here before any page is built.
			Text = "Propiedades de " + aTaskModel.Name;

			mGeneralTabPage = new SgClGeneralTabPage(TabControl, aTaskModel);
			// The shared general page hides its access-level field for tasks.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			mParametersTabPage = new SgClTaskParametersTabPage(TabControl, aTaskModel);
			AddTabPage(mParametersTabPage);

			mDependsOnTabPage = new SgClTaskDependsOnTabPage(TabControl, aTaskModel);
			AddTabPage(mDependsOnTabPage);
		}
		#endregion

		#region Properties
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		public SgClTaskParametersTabPage ParametersTabPage { get { return mParametersTabPage; } }

		public SgClTaskDependsOnTabPage DependsOnTabPage { get { return mDependsOnTabPage; } }
		#endregion
	}
}
