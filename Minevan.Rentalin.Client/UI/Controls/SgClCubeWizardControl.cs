/*
 * Builds a six-page wizard for creating a cube database in one data mart, on top of the shared
 * wizard header and banner. The constructor stores the data mart model and creates the pages, and
 * each page is reachable through a read-only property. On every page change the trimmed name typed
 * on the name page is pushed into the other pages' header text. Once the user moves past the name
 * page, that name is checked against the cubes already in the data mart.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

using Minevan.Rentalin.Client.UI.Controls.CubeWizard;

namespace Minevan.Rentalin.Client.UI.Controls {
	public class SgClCubeWizardControl  : SgClWizardControl
	{

		#region Miembros

		/// <summary>
		/// Supplies the ID used to list the existing cubes when checking for duplicate names.
		/// </summary>
		protected SgDataMartModel mDataMartModel;
		protected SgClOverviewWizardPage mOverviewPage;
		protected SgClNameDescriptionWizardPage mNamePage;
		protected SgClCubeParametersWizardPage mParametersPage;
		protected SgClCubeParamsWizardPage mParamsPage;
		protected SgClCubeInformationWizardPage mInformationPage;
		protected SgClCubeSuggestionsWizardPage mSuggestionsPage;
		/// <summary>
		/// Prefix put before the typed name in each page's header line, e.g. "  Ventas " becomes
		/// "Nombre de la base de datos: Ventas".
		/// </summary>
		private String mText = "Nombre de la base de datos: ";

		#endregion

		/// <summary>
		/// The base constructor runs first and builds the header and banner, so the pages created
		/// here sit inside an existing frame.
		/// </summary>
		public SgClCubeWizardControl ( DxForm aContainerForm, SgDataMartModel aDataMartModel ) : base ( aContainerForm ) {
			mDataMartModel = aDataMartModel;
			InitControl();
		}

		/// <summary>
		/// This hides the base InitControl rather than overriding it, so each constructor runs only
		/// its own version. The AddPage order sets the page indexes: overview 0, name 1, then
		/// parameters, information, suggestions and params.
		/// </summary>
		protected void InitControl() {
			InitOverviewPage();
			InitNamePage();	
			InitParametersPage();	
			InitInformationPage();
			InitSuggestionsPage();
			InitParamsPage();
		}

		protected void InitOverviewPage() {
			string lMessage = "Este es el asistente que le guiará durante el proceso de " +
				"creación de bases de datos del módulo de información para "+ 
				Minevan.Rentalin.Client.App.SgClApplication.Application.Name.Replace("Console","")+ "" +
				"\r\n\r\nPresione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, "+
				"\"Terminar\" cuando desee finalizar la creación de la base de datos o \"Cancelar\" para abandonar este asistente"+
				" en cualquier instante.";

			this.mOverviewPage = new SgClOverviewWizardPage(this, lMessage);
			this.mOverviewPage.Title = "Asistente de bases de datos";
			this.mOverviewPage.Description = "Asistente para la creación de bases de datos";
			this.AddPage(this.mOverviewPage);
		}

		protected void InitNamePage() {
			this.mNamePage = new SgClNameDescriptionWizardPage(this);
			this.mNamePage.Title = "Asistente de bases de datos - Nombre de la base";
			this.mNamePage.Description = "Introduzca nombre de la base de datos a ser creada";
			this.AddPage(this.mNamePage);
		}
		
		protected void InitParametersPage() {
			this.mParametersPage = new SgClCubeParametersWizardPage(this);
			this.mParametersPage.Title = "Asistente de bases de datos - Creación";
			this.mParametersPage.Description = "Estos datos son necesarios para la creación automática de las bases de datos";
			this.AddPage(this.mParametersPage);
		}

		protected void InitInformationPage() {
			this.mInformationPage = new SgClCubeInformationWizardPage(this);
			this.mInformationPage.Title = "Asistente de base de datos - Información";
			this.mInformationPage.Description = "Información de uso de la base de datos";
			this.AddPage(this.mInformationPage);
		}

		protected void InitSuggestionsPage() {
			this.mSuggestionsPage = new SgClCubeSuggestionsWizardPage(this);
			this.mSuggestionsPage.Title = "Asistente de bases de datos - Sugerencias";
			this.mSuggestionsPage.Description = "Sugerencias a tomar en cuenta al momento de crear reportes de esta base de datos";
			this.AddPage(this.mSuggestionsPage);
		}
		
		protected void InitParamsPage() {
			this.mParamsPage = new SgClCubeParamsWizardPage(this);
			this.mParamsPage.Title = "Asistente de bases de datos - Propiedades adicionales";
			this.mParamsPage.Description = "Adicione propiedades adicionales a la base de datos";
			this.AddPage(this.mParamsPage);
		}

		#region Propiedaes de Instancia

		public SgClOverviewWizardPage OverviewWizardPage {
			get {
				return mOverviewPage;
			}
		}

		public SgClNameDescriptionWizardPage NameWizardPage {
			get {
				return mNamePage;
			}
		}

		public SgClCubeParametersWizardPage ParametersWizardPage {
			get {
				return mParametersPage;
			}
		}
		
		public SgClCubeParamsWizardPage ParamsWizardPage {
			get {
				return mParamsPage;
			}
		}

		public SgClCubeInformationWizardPage InformationWizardPage {
			get {
				return mInformationPage;
			}
		}

		public SgClCubeSuggestionsWizardPage SuggestionsWizardPage {
			get {
				return mSuggestionsPage;
			}
		}
				

		#endregion

		#region Metodos de Instancia

		protected override void OnSelectedPageChanged( EventArgs aEvent ) {
			// Skips the sync until every page field has been assigned by InitControl. The overview
			// page gets no name text.
			if (mNamePage != null && mParametersPage != null && mParamsPage != null && mInformationPage != null && mSuggestionsPage != null) {
				mParametersPage.NameCreation = mText + this.mNamePage.NameTextBox.Text.Trim();
				mParamsPage.NameCreation = mText + this.mNamePage.NameTextBox.Text.Trim();
				// Information and suggestions copy the parameters page value, so all four pages
				// show the same text.
				mInformationPage.NameCreation = mParametersPage.NameCreation;
				mSuggestionsPage.NameCreation = mParametersPage.NameCreation;
				// Index 1 is the name page, so the duplicate check runs only after the user has
				// left it.
				if (this.SelectedPageIndex > 1)
				{
					foreach( SgCubeModel lCubeModel in SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(mDataMartModel.ID) )
					{
						// The comparison is case-sensitive and trims only the typed text, so
						// "ventas" does not clash with an existing "Ventas".
						if (lCubeModel.Name.Equals(this.mNamePage.NameTextBox.Text.Trim()))
						{
							MessageBox.Show("No se puede crear la base de datos con el nombre de "+ lCubeModel.Name +".\nYa existe una base de datos con ese nombre en el modulo seleccionado","Error al crear la base de datos",MessageBoxButtons.OK);
							// Sends the user back to the name page. Index 1 fails the test above,
							// so if this assignment raises the handler again the scan does not
							// repeat.
							this.SelectedPageIndex = 1;
							break;
						}
					}
				}
			}
			// Runs after the NameCreation values are set, because the base handler copies the
			// selected page's NameCreation into the header label.
			base.OnSelectedPageChanged (aEvent);
		}
				
		#endregion

	}
}
