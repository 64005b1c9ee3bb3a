/*
 * Hosts a user parameters page in an IDE tab titled for parameters. The page is built from the
 * user model given to the constructor and exposed to callers.
 */
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Client.UI.Controls.UserProperties
{
	/// <summary>
	/// Contenedor de los parámetros del usuario.
	/// </summary>
	public class SgClUserParametersTabPage: DxIDETabPage
	{
		protected SgUserModel				mUserModel;
		protected SgClUserParametersPage	mParametersPage;

		public SgClUserParametersTabPage(DxIDETabControl aTabControl, SgUserModel aModel) : base(aTabControl)
		{
			mUserModel	= aModel;
			this.InitControl();
		}

		private void InitControl()
		{
			this.Title	= "Parámetros";
			this.InitParametersPanel(mUserModel);
		}

		private void InitParametersPanel(SgUserModel aModel)
		{
			// Removes any earlier page first, so rebuilding the panel replaces that page instead
			// of stacking a second one beside it.
			this.Controls.Remove(mParametersPage);
			mParametersPage	= new SgClUserParametersPage(this.ContainerForm, aModel);
			mUserModel		= aModel;
			this.Controls.Add(mParametersPage);
		}
		
		public SgClUserParametersPage ParametersPage
		{
			get
			{
				return mParametersPage;
			}
		}
	}
}
