using System;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.RepositoryProperties;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties of a repository: "General" (name, description) and "Repositorio" (DBMS and connection).
	/// </summary>
	public class SgClRepositoryPropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for aRepositoryModel.
		/// </summary>
		public SgClRepositoryPropertiesForm(SgRepositoryModel aRepositoryModel)
		{
			// Stored before InitControl, which reads it for the title and for both pages.
			mRepositoryModel = aRepositoryModel;
			InitControl();
		}

		/// <summary>
		/// Adds the tab pages.
		/// </summary>
		private void InitControl()
		{
			Text = "Propiedades del repositorio " + mRepositoryModel.Name;

			// Pages are added in tab order: General first, then Repositorio.
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, mRepositoryModel);
			// A repository has no access level to offer, so the general page hides it.
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			// Both pages get the same model instance.
			mPropertiesTabPage = new SgClRepositoryPropertiesTabPage(mTabControl, mRepositoryModel);
			AddTabPage(mPropertiesTabPage);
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
		/// "Repositorio" tab page: DBMS and connection.
		/// </summary>
		public SgClRepositoryPropertiesTabPage PropertiesTabPage
		{
			get { return mPropertiesTabPage; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The repository shown
		/// </summary>
		protected SgRepositoryModel mRepositoryModel;

		/// <summary>
		/// "General" tab page
		/// </summary>
		protected SgClGeneralTabPage mGeneralTabPage;

		/// <summary>
		/// "Repositorio" tab page
		/// </summary>
		protected SgClRepositoryPropertiesTabPage mPropertiesTabPage;

		#endregion
	}
}
