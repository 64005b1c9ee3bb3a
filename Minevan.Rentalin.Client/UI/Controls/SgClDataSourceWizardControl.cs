/*
 * Builds a data-source creation wizard by creating each page, giving it a title and description,
 * and registering it with the base wizard in a fixed order. The three-argument constructor builds
 * the overview, name, optional directory, connection type, parameters and consult pages. The
 * string constructor builds only the type, parameters and consult pages, and only when it is given
 * "yes". On each page change, the typed name is prefixed with mText and copied to the other pages.
 * Once the user is past the name page, the name is checked against the data sources already in the
 * target folder, and a match sends the user back.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.DataSourceWizard;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClDataSourceWizardControl : SgClWizardControl
	{

        protected SgClOverviewWizardPage mOverviewPage;
		protected SgClNameDescriptionWizardPage mNamePage;
		protected SgClDataSourceDirectoryWizardPage mDirectoryPage;
        protected SgClDataSourceConnectionTypeWizardPage mTypePage;
		protected SgClDataSourceParametersWizardPage mParametersPage;
		protected SgClDataSourceConsultWizardPage mConsultPage;
        /// <summary>
        /// Folder whose data sources are checked for a name clash while the directory page is
        /// hidden; the check runs only when this is above zero.
        /// </summary>
        protected int mIdFolder;
        /// <summary>
        /// Decides whether InitControl builds the directory page, and which folder the
        /// duplicate-name check reads.
        /// </summary>
        protected bool mShowDirectory;
        /// <summary>
        /// Prefix placed before the trimmed name in every page's NameCreation.
        /// </summary>
        string mText = "Nombre de la fuente : "; 

		/// <summary>
        /// Creates a new instance of <c>Minevan.Rentalin.Client.UI.Controls.SgClDataSourceWizardControl</c> for data sources.
        /// </summary>
        /// <param name="aContainerForm">The parent form of the new wizard control.</param>
        public SgClDataSourceWizardControl(DxForm aContainerForm, int aIdFolder, bool aShowDirectory)
            : base(aContainerForm)
        {
            // Both fields must be set before InitControl, because it reads mShowDirectory to
            // decide whether to add the directory page.
            mIdFolder = aIdFolder;
            mShowDirectory = aShowDirectory;
            InitControl();
        }

        /// <summary>
        /// mIdFolder and mShowDirectory keep their defaults here, and the name page is never built,
        /// so OnSelectedPageChanged skips all name copying and checks.
        /// </summary>
        public SgClDataSourceWizardControl(DxForm aContainerForm, string justConnection)
            : base(aContainerForm)
        {            
            InitControl(justConnection);
        }

        /// <summary>
        /// Pages are added in call order, which makes the name page the second page;
        /// OnSelectedPageChanged relies on this when it treats index 1 as the name page.
        /// </summary>
        protected void InitControl()
        {
            InitOverviewPage();
            InitNamePage();
            if (mShowDirectory)
            {
                InitDirectoryPage();
            }
            InitTypePage();
            InitParametersPage();
            InitConsultPage();
        }

        protected void InitControl(bool DirectoryMore)
        {
            InitOverviewPage();
            InitNamePage();
            if (mShowDirectory)
            {
                InitDirectoryPage();
            }
            InitTypePage();
            InitParametersPage();
            InitConsultPage();
        }

        /// <summary>
        /// Any value other than "yes" builds no pages at all.
        /// </summary>
        protected void InitControl(string justConnection)
        {
            if (justConnection == "yes")
            {
                InitTypePage();
                InitParametersPage();
                InitConsultPage();
            }            
        }
        protected void InitOverviewPage()
        {
            // "Console" is removed from the application name before it is placed in the welcome
            // text.
            string welcomeText = "Este es el asistente que le guiará durante el proceso de creación de Fuentes de Datos para " + SgClApplication.Application.Name.Replace("Console", "") + "\r\n\r\nPresione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, \"Terminar\" cuando desee finalizar la creación del mismo o \"Cancelar\" para abandonar este asistente en cualquier instante.";
            mOverviewPage = new SgClOverviewWizardPage(this, welcomeText);
			mOverviewPage.Title = "Asistente de fuentes de datos";
			mOverviewPage.Description = "Asistente para la creación de fuentes de datos";
			AddPage(mOverviewPage);
		}

		protected void InitNamePage()
		{
			mNamePage = new SgClNameDescriptionWizardPage(this);
			mNamePage.Title = "Asistente de fuentes - Nombre de la fuente de datos";
			mNamePage.Description = "Introduzca nombre de la fuente a ser creada";
			AddPage(mNamePage);
		}

        protected void InitDirectoryPage()
        {
            mDirectoryPage = new SgClDataSourceDirectoryWizardPage(this);
			mDirectoryPage.Title = "Asistente de fuentes - Directorio";
			mDirectoryPage.Description = "Seleccione el directorio en el cual se encontrara la fuente";
			AddPage(mDirectoryPage);
        }

        protected void InitTypePage()
        {
            mTypePage = new SgClDataSourceConnectionTypeWizardPage(this);
			mTypePage.Title = "Asistente de fuente de datos - Tipo de Base de Datos";
			mTypePage.Description = "Escoja el tipo de base de datos a la que se conectara la fuente de datos";
			AddPage(mTypePage);
        }

        protected void InitParametersPage()
        {
            mParametersPage = new SgClDataSourceParametersWizardPage(this);
			mParametersPage.Title = "Asistente de fuentes de datos - Parámetros";
			mParametersPage.Description = "Introduzca los datos de la fuente a ser creada";
			AddPage(mParametersPage);

		}

        protected void InitConsultPage()
        {
            mConsultPage = new SgClDataSourceConsultWizardPage(this);
			mConsultPage.Title = "Asistente de fuente de datos - Consulta SQL";
			mConsultPage.Description = "Introduzca la consulta SQL a ser realizada";
        }

        public SgClOverviewWizardPage OverviewWizardPage
        {
            get { return mOverviewPage; }
        }

		public SgClNameDescriptionWizardPage NamePage
		{
			get { return mNamePage; }
		}

		/// <summary>
		/// Returns null when the directory page was not built.
		/// </summary>
		public SgClDataSourceDirectoryWizardPage DirectoryWizardPage
		{
			get { return mDirectoryPage; }
		}

		public SgClDataSourceConnectionTypeWizardPage TypeWizardPage
		{
			get { return mTypePage; }
		}

		public SgClDataSourceParametersWizardPage DataSourceParametersWizardPage
		{
			get { return mParametersPage; }
		}

		public SgClDataSourceConsultWizardPage DataSourceConsultWizardPage
		{
			get { return mConsultPage; }
		}

        public SgClDataSourceDirectoryWizardPage DataSourceDirectoryWizardPage
        {
            get { return mDirectoryPage; }
        }

        /// <summary>
        /// Setting this only changes the flag: pages already built are neither added nor removed.
        /// After construction, a change only alters which folder the name check reads.
        /// </summary>
        public bool ShowDirectory
        {
            get { return mShowDirectory; }
            set 
            {
                if (value == mShowDirectory)
                {
                    return;
                }
                mShowDirectory = value;
            }
        }

		/// <summary>
		/// All four of the name, parameters, type and consult pages must exist before anything here
		/// runs.
		/// </summary>
		protected override void OnSelectedPageChanged(EventArgs aEvent)
		{
			//Actualizar los datos de la pagina de parametros de acuerdo a la pagina de nombre
			if (mNamePage != null && mParametersPage != null && mTypePage != null && mConsultPage != null)
			{
                // Every page gets the same label. For example, a typed "  Sales " becomes mText
                // followed by "Sales".
                mParametersPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
                if (mDirectoryPage != null)
                {
                    mDirectoryPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
                }
				mTypePage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
				mConsultPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();

				// An index above 1 means the user has moved past the name page. The check repeats
				// on every such change, not just the first.
				if (SelectedPageIndex > 1)
				{
                    // With the directory page hidden, the fixed mIdFolder is searched. With it
                    // shown, the folder picked on the directory page is searched, and nothing is
                    // checked until a folder is picked.
                    if (mIdFolder > 0 && !mShowDirectory)
                    {
					    //Verificar que el nombre no se repita en la carpeta
					    IList lDataSrcModelList = SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(mIdFolder);
					    foreach(SgDataSourceModel lDataSrc in lDataSrcModelList)
					    {
						    // Only the typed name is trimmed and the comparison is case-sensitive,
						    // so "Sales" and "sales" do not clash.
						    if (mNamePage.NameTextBox.Text.Trim().Equals(lDataSrc.Name))
						    {
							    MessageBox.Show("No se puede crear la fuente de datos con el nombre  de " + lDataSrc.Name + ". Ya existe una\nfuente de datos con el mismo nombre en la carpeta", "Error al crear la fuente de datos", MessageBoxButtons.OK);

							    // Sends the user back to the name page; break stops at the first
							    // match, so only one message is shown.
							    SelectedPageIndex = 1;
							    break;
						    }
					    }
                    }
                    else if (mShowDirectory && mDirectoryPage.SelectedFolder != null)
                    {
                        // Same search as above, but keyed by the ID of the folder chosen on the
                        // directory page.
                        IList lDataSrcModelList = SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(mDirectoryPage.SelectedFolder.ID);

                        foreach (SgDataSourceModel lDataSrc in lDataSrcModelList)
                        {
                            if (mNamePage.NameTextBox.Text.Trim().Equals(lDataSrc.Name))
                            {
                                MessageBox.Show("No se puede crear la fuente de datos con el nombre  de " + lDataSrc.Name + ". Ya existe una\nfuente de datos con el mismo nombre en la carpeta", "Error al crear la fuente de datos", MessageBoxButtons.OK);

                                SelectedPageIndex = 1;
                                break;
                            }
                        }
                    }

				}
			}

			// The base handler runs last, after SelectedPageIndex may have been reset above.
			base.OnSelectedPageChanged(aEvent);
		}

    }
}
