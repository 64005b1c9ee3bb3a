/*
 * Builds the properties dialog of one data mart: the general page, a target repository page
 * assembled here from a label and a drop-down list, the source repositories page and the
 * additional properties page. The target choice is not written to the model. TargetRepositoryID
 * reports it instead, falling back to the model's current target when nothing is selected.
 */
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.DataMartProperties;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Propiedades de un módulo de información: general, repositorio destino, repositorios fuente y propiedades adicionales.
	/// </summary>
	public class SgClDataMartPropertiesForm : SgClPropertiesForm
	{
		#region Attributes
		/// <summary>
		/// Kept only for the fallback in TargetRepositoryID.
		/// </summary>
		protected SgDataMartModel mDataMartModel;
		protected SgClGeneralTabPage mGeneralTabPage;
		protected DxIDETabPage mTargetTabPage;
		protected DxComboBox mTargetComboBox;
		protected SgClDataMartSourceRepositoriesTabPage mSourceRepositoriesTabPage;
		protected SgClDataMartParamsTabPage mDataMartParamsTabPage;
		#endregion

		#region Constructor
		public SgClDataMartPropertiesForm(SgDataMartModel aDataMartModel)
		{
			mDataMartModel = aDataMartModel;
			Text = "Propiedades de " + aDataMartModel.Name;

			mGeneralTabPage = new SgClGeneralTabPage(TabControl, aDataMartModel);
			mGeneralTabPage.ShowAccessLevel = false;
			AddTabPage(mGeneralTabPage);

			mTargetTabPage = new DxIDETabPage(TabControl);
			mTargetTabPage.Title = "Repositorio destino";
			DxLabel lTargetLabel = new DxLabel(this);
			lTargetLabel.Top = 18;
			lTargetLabel.Left = 8;
			lTargetLabel.Text = "Repositorio destino:";
			mTargetTabPage.Controls.Add(lTargetLabel);
			mTargetComboBox = new DxComboBox(this);
			mTargetComboBox.Top = 18;
			mTargetComboBox.Left = 128;
			mTargetComboBox.Width = 250;
			// DropDownList allows no typed text, so SelectedItem is either one of the repository
			// models added below or null.
			mTargetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Each repository model is added as an item and shown by its ToString. The one whose
			// ID equals the current target is preselected, so a target ID matching no repository
			// leaves the list with no selection.
			foreach (SgRepositoryModel lRepository in SgMainModel.MainModel.RepositoryModelManager.GetModels())
			{
				mTargetComboBox.Items.Add(lRepository);
				if (lRepository.ID == aDataMartModel.TargetRepositoryID)
					mTargetComboBox.SelectedItem = lRepository;
			}
			mTargetTabPage.Controls.Add(mTargetComboBox);
			AddTabPage(mTargetTabPage);

			mSourceRepositoriesTabPage = new SgClDataMartSourceRepositoriesTabPage(TabControl, aDataMartModel);
			AddTabPage(mSourceRepositoriesTabPage);

			mDataMartParamsTabPage = new SgClDataMartParamsTabPage(TabControl, aDataMartModel);
			AddTabPage(mDataMartParamsTabPage);
		}
		#endregion

		#region Properties
		public SgClGeneralTabPage GeneralTabPage { get { return mGeneralTabPage; } }

		public SgClDataMartSourceRepositoriesTabPage SourceRepositoriesTabPage { get { return mSourceRepositoriesTabPage; } }

		public SgClDataMartParamsTabPage DataMartParamsTabPage { get { return mDataMartParamsTabPage; } }

		/// <summary>Combo del repositorio destino.</summary>
		public DxComboBox TargetComboBox { get { return mTargetComboBox; } }

		/// <summary>ID del repositorio destino elegido (el actual si no se eligió otro).</summary>
		public int TargetRepositoryID
		{
			get
			{
				SgRepositoryModel lRepository = mTargetComboBox.SelectedItem as SgRepositoryModel;
				// Example: with current target 4, picking repository 7 gives 7; with no selection
				// it gives 4.
				return lRepository == null ? mDataMartModel.TargetRepositoryID : lRepository.ID;
			}
		}
		#endregion
	}
}
