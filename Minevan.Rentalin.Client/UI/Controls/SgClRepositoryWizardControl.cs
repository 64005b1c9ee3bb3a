/*
 * Runs a four-page wizard for creating a repository inside a given folder: overview, name,
 * database type and connection parameters, added in that order so their indices are 0 to 3.
 * Whenever the page changes, the typed name is copied as a caption to the type and parameters
 * pages. On pages past the name page, the name is also checked against the repositories already in
 * the folder, and a clash sends the user back to the name page.
 */
using System;
using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.RepositoryWizard;

using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClRepositoryWizardControl : SgClWizardControl
	{
		#region Protected Attributes.

		protected SgClOverviewWizardPage mOverviewPage;
		protected SgClNameDescriptionWizardPage mNamePage;
		protected SgClRepositoryConnectionTypeWizardPage mTypePage;
		protected SgClRepositoryParametersWizardPage mParametersPage;
		/// <summary>
		/// Folder the repository will be created in; its ID limits the duplicate-name check to that
		/// folder.
		/// </summary>
		protected SgFolderModel mFolderModel;

		/// <summary>
		/// Caption prefix: with the name "Ventas", the pages show "Nombre del repositorio :
		/// Ventas".
		/// </summary>
		private string mText = "Nombre del repositorio : ";
		#endregion Protected Attributes.

		#region Constructor.

		public SgClRepositoryWizardControl( DxForm aContainerForm, SgFolderModel aFolderModel ) : base( aContainerForm )
		{
			mFolderModel = aFolderModel;
			InitControl();
		}

		#endregion Constructor.

		#region Protected Methods.

		/// <summary>
		/// The call order here fixes the page indices that OnSelectedPageChanged compares against.
		/// </summary>
		protected void InitControl()
		{
			InitOverviewPage();
			InitNamePage();
			InitTypePage();
			InitParametersPage();
		}

		protected void InitOverviewPage()
		{
			// The application name is inserted with every "Console" removed from it.
			string lOverviewText = "Este es el asistente que le guiará durante el proceso de creación de repositorios " + 
				SgClApplication.Application.Name.Replace( "Console", "" ) + "\r\n\r\n" +
				"Presione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, " +
				"\"Terminar\" cuando desee finalizar la creación del mismo o \"Cancelar\" para abandonar este "  +
				"asistente en cualquier instante.";
			
			mOverviewPage = new SgClOverviewWizardPage( this, lOverviewText );
			mOverviewPage.Title = "Asistente de repositorio";
			mOverviewPage.Description = "Asistente para la creación de repositorios";
			base.AddPage( mOverviewPage );
		}

		protected void InitNamePage()
		{
			mNamePage = new SgClNameDescriptionWizardPage( this );
			mNamePage.Title = "Asistente de repositorios - Nombre del repositorio";
			mNamePage.Description = "Introduzca nombre del repositorio a ser creado";
			base.AddPage( mNamePage ); 
		}

		protected void InitTypePage()
		{
			mTypePage = new SgClRepositoryConnectionTypeWizardPage( this );
			mTypePage.Title = "Asistente de repositorios - Tipo de Base de Datos";
			mTypePage.Description = "Escoja el tipo de base de datos del DBMS a cargo de administrar el repositorio";
			base.AddPage( mTypePage );
		}


		protected void InitParametersPage()
		{
			mParametersPage = new SgClRepositoryParametersWizardPage( this );
			mParametersPage.Title = "Asistente de fuentes de datos - Parámetros";
			mParametersPage.Description = "Introduzca los datos de la fuente a ser creada";
			base.AddPage( mParametersPage );
		}
		#endregion Protected Methods.

		#region Public Properties.


		public SgClOverviewWizardPage OverviewWizardPage
		{
			get { return this.mOverviewPage; } 
		}

		public SgClNameDescriptionWizardPage NamePage 
		{
			get { return this.mNamePage; } 
		}

		public SgClRepositoryConnectionTypeWizardPage TypeWizardPage 
		{
			get { return this.mTypePage; }
		}

		public SgClRepositoryParametersWizardPage RepositoryParametersWizardPage
		{
			get { return this.mParametersPage; }
		}

		#endregion Public Properties.

		/// <summary>
		/// Does nothing until all three pages exist. The name is trimmed before use, so "  Ventas "
		/// and "Ventas" clash, but the comparison is case-sensitive, so "ventas" does not. On a
		/// clash, a message is shown and index 1, the name page, is selected; the loop stops at the
		/// first match. The base handler runs in every case.
		/// </summary>
		protected override void OnSelectedPageChanged( EventArgs aEvent )
		{
			if( mNamePage != null && mTypePage != null && mParametersPage != null)
			{
				mTypePage.NameCreation = mText + this.mNamePage.NameTextBox.Text.Trim();
				mParametersPage.NameCreation = mText + this.mNamePage.NameTextBox.Text.Trim();
				if( this.SelectedPageIndex > 1)
				{
					foreach( SgRepositoryModel lRepositoryModel in SgMainModel.MainModel.RepositoryModelManager.GetModelsByFolderID( mFolderModel.ID ))
					{
						if ( lRepositoryModel.Name.Equals(this.mNamePage.NameTextBox.Text.Trim()))
						{
							MessageBox.Show("No se puede crear el repositorio con el nombre de " + lRepositoryModel.Name + ".\n" +
								"Ya existe un repositorio en esta carpeta con ese nombre","Error al crear el repositorio",MessageBoxButtons.OK);
							this.SelectedPageIndex = 1;
							break;
						}
					}
				}
			}
			base.OnSelectedPageChanged (aEvent);
		}
	}
}
