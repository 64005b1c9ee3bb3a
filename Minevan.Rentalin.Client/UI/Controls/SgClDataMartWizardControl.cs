/*
 * Builds a wizard for creating an information module in a given folder. InitControl creates every
 * page. It adds the overview, name, sources, target and parameters pages in that order. The
 * directory page is only built there, and it is added or removed through ShowDirectory. On each
 * page change, the name typed on the name page is copied, with a label prefix, into the later
 * pages. Moving past the name page with a name already used in the folder shows an error and sends
 * the user back.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Actions;
using Minevan.Rentalin.Client.UI.Controls.Permissions;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClDataMartWizardControl : SgClWizardControl
	{
		protected SgClOverviewWizardPage mOverviewPage;
		protected Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartNameDescriptionWizardPage mNamePage;
		protected Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartDirectoryWizardPage mDirectoryPage;
		protected Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartSourcesWizardPage mSourcesPage;
		protected Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartTargetWizardPage mTargetPage;
		protected Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartTablesWizardPage mTablesPage;
		protected Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartParamsWizardPage mParamsPage;
		/// <summary>
		/// Folder the module is created in; its ID selects the existing modules whose names the new
		/// name must not repeat.
		/// </summary>
		protected SgFolderModel mFolderModel;

		protected bool mShowDirectory;
		/// <summary>
		/// Toggles whether the directory page is part of the wizard; it starts false, so that page
		/// is hidden until this is set to true.
		/// </summary>
		public bool ShowDirectory
		{
			get { return mShowDirectory; }
			set
			{
				// The equality guard keeps the directory page from being added twice, or removed
				// when it was never added.
				if(value == mShowDirectory) { return; }
				mShowDirectory = value;
				if(mShowDirectory) { AddPage(mDirectoryPage); }
				else { RemovePage(mDirectoryPage); }
			}
		}

		/// <summary>
		/// Label prefix put before the trimmed module name in each page's NameCreation; for the
		/// name "Ventas" every page gets "Nombre del módulo : Ventas".
		/// </summary>
		private string mText = "Nombre del módulo : ";
		public SgClDataMartWizardControl(DxForm aContainerForm, SgFolderModel aFolderModel) : base(aContainerForm) 
		{
			mFolderModel = aFolderModel;
			InitControl();
		}

		/// <summary>
		/// Pages are added in the order of these calls, so the overview comes first and the name
		/// page second; OnSelectedPageChanged treats index 1 as the name page.
		/// </summary>
		protected void InitControl()
		{
			InitOverviewPage();
			InitNamePage();
			InitSourcesPage();
			InitTargetPage();
			InitParamsPage();
			InitDirectoryPage();
		}

		protected void InitOverviewPage()
		{
			// Every occurrence of "Console" is stripped from the application name before it goes
			// into the welcome text.
			string vText = "Este es el asistente que le guiará durante el proceso de creación de módulo de información para " + SgClApplication.Application.Name.Replace("Console", "") + "\r\n\r\nPresione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, \"Terminar\" cuando desee finalizar la creación del mismo o \"Cancelar\" para abandonar este asistente en cualquier instante.";
			mOverviewPage = new SgClOverviewWizardPage(this, vText); 
			mOverviewPage.Title = "Asistente de módulos";
			mOverviewPage.Description = "Asistente para la creación de módulo de información";
			AddPage(mOverviewPage);
		}

		protected void InitNamePage()
		{
			mNamePage = new DataMartWizard.SgClDataMartNameDescriptionWizardPage(this);
			mNamePage.Title = "Asistente de módulos - Nombre del módulo";
			mNamePage.Description = "Introduzca el nombre del módulo de información a ser creado";
			AddPage(mNamePage);
		}

		/// <summary>
		/// Unlike the other Init methods this does not call AddPage; the ShowDirectory setter
		/// decides whether the page is shown.
		/// </summary>
		protected void InitDirectoryPage()
		{
			mDirectoryPage = new DataMartWizard.SgClDataMartDirectoryWizardPage(this);
			mDirectoryPage.Title = "Asistente de módulos - Directorio";
			mDirectoryPage.Description = "Seleccione el directorio en el cual se encontrara el módulo de información";
		}

		protected void InitSourcesPage()
		{
			mSourcesPage = new DataMartWizard.SgClDataMartSourcesWizardPage(this);
			mSourcesPage.Title = "Asistente de módulos - Repositorios fuente";
			mSourcesPage.Description = "Agregue las bases de datos de las que obtendrá datos el módulo de información";
			AddPage(mSourcesPage);
		}

		protected void InitTargetPage()
		{
			mTargetPage = new DataMartWizard.SgClDataMartTargetWizardPage(this);
			mTargetPage.Title = "Asistente de módulos - Repositorio destino";
			mTargetPage.Description = "Escoja la base de datos en la que se encontrara el módulo de información";
			AddPage(mTargetPage);
		}

		protected void InitParamsPage()
		{
			mParamsPage = new DataMartWizard.SgClDataMartParamsWizardPage(this);
			mParamsPage.Title = "Asistente de módulos - Propiedades";
			mParamsPage.Description = "Adicione propiedades adicionales al modulo de información";
			AddPage(mParamsPage);
		}

		public SgClOverviewWizardPage OverviewWizardPage
		{
			get { return mOverviewPage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartNameDescriptionWizardPage NamePage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartNameDescriptionWizardPage )mNamePage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartDirectoryWizardPage DirectoryWizardPage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartDirectoryWizardPage )mDirectoryPage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartSourcesWizardPage DataMartSourcesWizardPage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartSourcesWizardPage )mSourcesPage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartTargetWizardPage DataMartTargetWizardPage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartTargetWizardPage )mTargetPage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartDirectoryWizardPage DataMartDirectoryWizardPage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartDirectoryWizardPage )mDirectoryPage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartTablesWizardPage DataMartTablesWizardPage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartTablesWizardPage )mTablesPage; }
		}
		public Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartParamsWizardPage DataMartParamsWizardPage
		{
			get { return ( Minevan.Rentalin.Client.UI.Controls.DataMartWizard.SgClDataMartParamsWizardPage )mParamsPage; }
		}

		/// <summary>
		/// Runs before the base handler on each page switch, so the pages get the name as it stands
		/// at that moment and the uniqueness check happens before the switch is passed on.
		/// </summary>
		protected override void OnSelectedPageChanged(EventArgs aEvent)
		{
			// Until all these page fields are assigned, as during InitControl, the handler does
			// nothing but call the base.
			if(mNamePage != null && mDirectoryPage != null && mSourcesPage != null && mTargetPage != null && mParamsPage != null)
			{
				mDirectoryPage.NameCreation = this.mText + mNamePage.NameTextBox.Text.Trim();
				mSourcesPage.NameCreation = this.mText + mNamePage.NameTextBox.Text.Trim();
				mTargetPage.NameCreation = this.mText + mNamePage.NameTextBox.Text.Trim();
				mParamsPage.NameCreation = this.mText + mNamePage.NameTextBox.Text.Trim();
				// Only a move to an index above 1 runs the check, so sitting on the overview or
				// name page never warns.
				if(this.SelectedPageIndex > 1)
				{
					//Se determina si el nombre del módulo es único en la carpeta
					foreach(SgDataMartModel vModel in SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(this.mFolderModel.ID))
					{
						// string.Equals is ordinal and case-sensitive, and only the typed text is
						// trimmed: with an existing "Ventas", typing "Ventas " matches but
						// "ventas" does not.
						if(vModel.Name.Equals(mNamePage.NameTextBox.Text.Trim()))
						{
							MessageBox.Show("No se puede crear el módulo de información con el nombre de " + vModel.Name + ".\nYa existe un módulo de información con ese nombre en la carpeta seleccionado","Error al crear el módulo de información",MessageBoxButtons.OK);
							// Returns to the name page; break stops at the first match so only one
							// message is shown, and a following change to index 1 skips this
							// check.
							this.SelectedPageIndex = 1;
							break;
						}
					}
				}
			}
			base.OnSelectedPageChanged(aEvent);
		}
	}
}
