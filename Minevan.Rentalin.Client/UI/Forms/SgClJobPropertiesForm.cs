/*
 * Builds the properties dialog of a job on the base properties dialog: three tab pages over the
 * same job model (general with the access level hidden, schedule, task order), added in that order
 * so the general page is the one selected first. The base class's "Aceptar" validates all three
 * pages before closing with OkPressed set.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.JobProperties;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Propiedades de un trabajo: general, horario y orden de sus tareas.
	/// </summary>
	public class SgClJobPropertiesForm : SgClPropertiesForm
	{
		#region Attributes
		protected SgClGeneralTabPage mGeneralTabPage;
		protected SgClJobScheduleTabPage mScheduleTabPage;
		protected SgClJobTaskOrderTabPage mTaskOrderTabPage;
		#endregion

		#region Constructor
		public SgClJobPropertiesForm(SgJobModel aJobModel)
		{
			Text = "Propiedades de " + aJobModel.Name;

			// TabControl is the base class's tab control, already built because the base
			// constructor runs before this body.
			mGeneralTabPage = new SgClGeneralTabPage(TabControl, aJobModel);
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			mScheduleTabPage = new SgClJobScheduleTabPage(TabControl, aJobModel);
			AddTabPage(mScheduleTabPage);

			mTaskOrderTabPage = new SgClJobTaskOrderTabPage(TabControl, aJobModel);
			AddTabPage(mTaskOrderTabPage);
		}
		#endregion

		#region Properties
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		public SgClJobScheduleTabPage ScheduleTabPage { get { return mScheduleTabPage; } }

		public SgClJobTaskOrderTabPage TaskOrderTabPage { get { return mTaskOrderTabPage; } }
		#endregion
	}
}
