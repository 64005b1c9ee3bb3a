using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.UserProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties dialog of a user: the user's parameters (names, e-mail, state, role and
	/// the "Cambiar contraseña" button).
	/// </summary>
	public class SgClUserPropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for the given user.
		/// </summary>
		public SgClUserPropertiesForm(SgUserModel aModel)
		{
			Text = "Propiedades del usuario " + aModel.ToString();
			mUserParametersTabPage = new SgClUserParametersTabPage(mTabControl, aModel);
			AddTabPage(mUserParametersTabPage);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The parameters tab page; its ParametersPage holds the edited values.
		/// </summary>
		public SgClUserParametersTabPage UserParametersTabPage
		{
			get { return mUserParametersTabPage; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The parameters tab page
		/// </summary>
		protected SgClUserParametersTabPage mUserParametersTabPage;

		#endregion
	}
}
