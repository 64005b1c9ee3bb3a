using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Properties dialog of a tool project file: its general data and its change history
	/// (current owner and the modifications checked in).
	/// </summary>
	public class SgClToolProjectFilePropertiesForm : SgClPropertiesForm
	{
		#region Constructors and initialization methods

		/// <summary>
		/// Creates the dialog for the given project file.
		/// </summary>
		public SgClToolProjectFilePropertiesForm(SgToolProjectFileModel aModel)
		{
			// aModel must not be null; its FilePath names the dialog.
			Text = "Propiedades del archivo " + aModel.FilePath;
			// Uses the base form's mTabControl; the base constructor has already run when this
			// body starts.
			mGeneralTabPage = new SgClGeneralTabPage(mTabControl, aModel);
			mGeneralTabPage.ShowAccessLevel = false;
			// Name and description are shown but cannot be edited in this dialog; only the access
			// level is hidden.
			mGeneralTabPage.NameTextBox.ReadOnly = true;
			mGeneralTabPage.DescriptionTextArea.ReadOnly = true;
			AddTabPage(mGeneralTabPage);

			mFileChangeHistoryTabPage = new SgClFileChangeHistoryTabPage(mTabControl, aModel);
			AddTabPage(mFileChangeHistoryTabPage);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The general tab page.
		/// </summary>
		public SgClGeneralTabPage GeneralTabPage
		{
			get { return mGeneralTabPage; }
		}

		/// <summary>
		/// The change history tab page.
		/// </summary>
		public SgClFileChangeHistoryTabPage FileChangeHistoryTabPage
		{
			get { return mFileChangeHistoryTabPage; }
		}

		#endregion

		#region Attributes

		/// <summary>
		/// The general tab page
		/// </summary>
		protected SgClGeneralTabPage mGeneralTabPage;

		/// <summary>
		/// The change history tab page
		/// </summary>
		protected SgClFileChangeHistoryTabPage mFileChangeHistoryTabPage;

		#endregion
	}
}
