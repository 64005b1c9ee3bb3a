/*
 * Builds and runs a report-creation wizard: InitControl adds pages in a fixed order (overview,
 * name, optional directory, type, data-source type, data source, parameters), so the overview is
 * page 0 and the name page is page 1. On every page change, OnSelectedPageChanged copies the
 * trimmed report name, with a label prefix, into each later page. Once the user is past page 1, it
 * checks that name against the reports already in the target book and returns to the name page on
 * a match. The target book is the one given to the constructor when not null, otherwise the book
 * picked on the directory page. The public properties expose each page so callers can read what
 * was entered.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.ReportWizard;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClReportWizardControl : SgClWizardControl
	{
		/// <summary>
		/// Book the report goes into; when not null it is the only book used for the duplicate-name
		/// check, and the directory page is not consulted.
		/// </summary>
		protected Minevan.Rentalin.Common.Data.SgReportBookModel        mReportBookModel;
		protected Minevan.Rentalin.Client.UI.Controls.SgClOverviewWizardPage                   mOverviewPage;
		protected Minevan.Rentalin.Client.UI.Controls.SgClNameDescriptionWizardPage            mNamePage;
		protected Minevan.Rentalin.Client.UI.Controls.ReportWizard.SgClReportConfigWizardPage           mConfigPage;
		protected Minevan.Rentalin.Client.UI.Controls.ReportWizard.SgClReportDataSourceTypeWizardPage   mDataSourceTypePage;
		protected Minevan.Rentalin.Client.UI.Controls.ReportWizard.SgClReportDataSourceWizardPage       mDataSourcePage;
		protected Minevan.Rentalin.Client.UI.Controls.ReportWizard.SgClReportDirectoryWizardPage        mDirectoryPage;
		protected Minevan.Rentalin.Client.UI.Controls.ReportWizard.SgClReportParamsWizardPage           mParamsPage;
		/// <summary>
		/// Decides whether InitControl builds the directory page; when false, mDirectoryPage stays
		/// null.
		/// </summary>
		protected bool                                             mShowDirectoryPage;

		/// <summary>
		/// Counts the pages after the overview: 5 without the directory page, 6 with it.
		/// </summary>
		protected int                                              mStepsCount;

		/// <summary>
		/// Prefix put before the report name on later pages; a name typed as "  Ventas " is shown
		/// as "Nombre del reporte : Ventas".
		/// </summary>
		private string mText = "Nombre del reporte : ";


		/// <summary>
		/// Both fields are set before InitControl because it reads mShowDirectoryPage to decide
		/// which pages to build.
		/// </summary>
		public SgClReportWizardControl(DxForm aContainerForm, SgReportBookModel aReportBookModel, bool aShowDirectoryPage) : base(aContainerForm)
		{
			mShowDirectoryPage = aShowDirectoryPage;
			mReportBookModel = aReportBookModel;

			InitControl();
		}

		/// <summary>
		/// Same as the other constructor, but the directory page is never built.
		/// </summary>
		public SgClReportWizardControl(DxForm aContainerForm, SgReportBookModel aReportBookModel) : base(aContainerForm)
		{
			mShowDirectoryPage = false;
			mReportBookModel = aReportBookModel;

			InitControl();
		}

		/// <summary>
		/// The order of the AddPage calls fixes the page indices. With the directory page it sits
		/// at index 2 and pushes the later pages up by one.
		/// </summary>
		protected void InitControl()
		{
			mStepsCount = mShowDirectoryPage ? 6 : 5;

			InitOverviewPage();

			InitNamePage();

			if (mShowDirectoryPage)
			{
				InitDirectoryPage();
			}

			InitConfigPage();

			InitDataSourceTypePage();

			InitDataSourcePage();

			InitParametersPage();
		}

		protected void InitOverviewPage()
		{
			string text = "Durante el proceso de creación de un reporte deberá:\n\n" +
				"\t\t- Especificar el nombre y descripción del reporte\n" +
				"\t\t- Especificar el tipo de reporte a ser creada\n" +
				"\t\t- Especificar el tipo de fuente de datos de donde el reporte obtendrá la información\n" +
				"\t\t- Especificar la fuente de datos\n\r\n\r\n" +
				"Presione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, \"Terminar\" cuando desee finalizar la creación del reporte o \"Cancelar\" para abandonar este asistente en cualquier instante.";
			mOverviewPage = new SgClOverviewWizardPage(this, text);
			mOverviewPage.Title = "Asistente de reporte";
			mOverviewPage.Description = "Este asistente le guiará durante el proceso de creación de reporte";
			base.AddPage(mOverviewPage);
		}

		protected void InitNamePage()
		{
			mNamePage = new SgClNameDescriptionWizardPage(this);
			mNamePage.Title = "Asistente de reporte - Nombre del reporte";
			mNamePage.Description = string.Format("Introduzca nombre del reporte a ser creado");
			base.AddPage(mNamePage);
		}

		protected void InitConfigPage()
		{
			mConfigPage = new SgClReportConfigWizardPage(this);
			mConfigPage.Title = "Asistente de reporte - Tipo de reporte";
			mConfigPage.Description = string.Format("Seleccione el tipo de reporte a ser creado");
			base.AddPage(mConfigPage);
		}

		protected void InitDataSourceTypePage()
		{
			mDataSourceTypePage = new SgClReportDataSourceTypeWizardPage(this);
			mDataSourceTypePage.Title = "Asistente de reporte - Tipo de fuente de datos";
			mDataSourceTypePage.Description = string.Format("Seleccione el tipo de fuente de datos");
			base.AddPage(mDataSourceTypePage);
		}

		protected void InitDataSourcePage()
		{
			mDataSourcePage = new SgClReportDataSourceWizardPage(this);
			mDataSourcePage.Title = "Asistente de reporte - Fuente de datos";
			mDataSourcePage.Description = string.Format("Seleccione la fuente de datos\n de donde el reporte obtendrá la información");
			base.AddPage(mDataSourcePage);
		}

		protected void InitParametersPage()
		{
			mParamsPage = new SgClReportParamsWizardPage(this);
			mParamsPage.Title = "Asistente de reporte - Propiedades";
			mParamsPage.Description = String.Format("Adicione propiedades adicionales al reporte");
			base.AddPage(mParamsPage);
		}

		protected void InitDirectoryPage()
		{
			mDirectoryPage = new SgClReportDirectoryWizardPage(this);
			mDirectoryPage.Title = "Asistente de reporte - Directorio";
			mDirectoryPage.Description = string.Format("Seleccione el libro donde el reporte estará contenido");
			base.AddPage(mDirectoryPage);
		}

		/// <summary>
		/// When the event's page index is 2, asks the user to confirm and cancels the change unless
		/// they answer Yes. Index 2 is the directory page when it is shown, otherwise the report
		/// type page.
		/// </summary>
		protected void ProcessSelectedPageChanging(object aSource, DxWizardControlCancelEventArgs aEvent)
		{
			if (aEvent.SelectedPageIndex == 2)
			{
				DialogResult result = MessageBox.Show(mContainerForm, @"¿Desea ir a otra página?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				aEvent.Cancel = result != DialogResult.Yes;
			}
		}

		public bool ShowDirectoryPage
		{
			get { return mShowDirectoryPage; }
		}

		public SgClOverviewWizardPage OverviewWizardPage
		{
			get { return mOverviewPage; }
		}

		public SgClNameDescriptionWizardPage NameWizardPage
		{
			get { return mNamePage; }
		}

		public SgClReportConfigWizardPage ConfigWizardPage
		{
			get { return mConfigPage; }
		}

		public SgClReportDataSourceTypeWizardPage DataSourceTypeWizardPage
		{
			get { return mDataSourceTypePage; }
		}

		public SgClReportDataSourceWizardPage DataSourceWizardPage
		{
			get { return mDataSourcePage; }
		}

		public SgClReportDirectoryWizardPage DirectoryWizardPage
		{
			get { return mDirectoryPage; }
		}

		public SgReportBookModel ReportBookModel
		{
			get { return mReportBookModel; }
		}

		/// <summary>
		/// Reads the folder chosen on the directory page, which exists only when the wizard was
		/// built with aShowDirectoryPage true.
		/// </summary>
		public SgFolderModel FolderModel
		{
			get 
			{
				return mDirectoryPage.SelectedFolder;
			}
		}

		public SgClReportParamsWizardPage ParamsWizardPage
		{
			get { return mParamsPage; }
		}

		/// <summary>
		/// Runs on every page change. It refreshes the name label on each page, then checks for a
		/// duplicate report name before letting the base class handle the change.
		/// </summary>
		protected override void OnSelectedPageChanged(EventArgs aEvent)
		{
			// The block needs all five always-built pages; the directory page is tested on its own
			// because it may not exist.
			if (mNamePage != null && mConfigPage != null && mParamsPage != null &&
				mDataSourceTypePage != null && mDataSourcePage != null)
			{
				if (mShowDirectoryPage && mDirectoryPage != null)
				{
					// The label is rebuilt on every change, so edits on the name page show on
					// later pages after the next move.
					mDirectoryPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
				}

				mConfigPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
				mDataSourceTypePage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
				mParamsPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
				mDataSourcePage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();

				// An index above 1 means the user has left the name page. The book passed in takes
				// precedence, so the else branch runs only when no book was given.
				if (base.SelectedPageIndex > 1 && mReportBookModel != null)
				{
					foreach (SgReportModel lReportModel in SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(mReportBookModel.ID))
					{
						// Exact, case-sensitive comparison with the trimmed name, so "Ventas" and
						// "ventas" do not count as duplicates.
						if (lReportModel.Name.Equals(mNamePage.NameTextBox.Text.Trim()))
						{
							MessageBox.Show("No se puede crear el reporte con el nombre de " + lReportModel.Name + ". Ya existe un reporte con el mismo\nnombre. Especifique otro nombre de reporte", "Error al crear el reporte", MessageBoxButtons.OK);
							// Sends the user back to the name page; break stops at the first match
							// so only one message appears.
							base.SelectedPageIndex = 1;
							break;
						}
					}
				}
				else if (base.SelectedPageIndex > 1 && mShowDirectoryPage && mDirectoryPage != null)
				{
					// Any exception raised while looking up the directory page's book or its
					// reports is discarded, and navigation continues without the duplicate check.
					try
					{
						foreach (SgReportModel lReportModel in SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(mDirectoryPage.SelectedReportBook.ID))
						{
							if (lReportModel.Name.Equals(mNamePage.NameTextBox.Text.Trim()))
							{
								MessageBox.Show("No se puede crear el reporte con el nombre de " + lReportModel.Name + ". Ya existe un reporte con el mismo\nnombre. Especifique otro nombre de reporte", "Error al crear el reporte", MessageBoxButtons.OK);
								base.SelectedPageIndex = 1;
								break;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// Called last, after any reset of SelectedPageIndex to 1.
			base.OnSelectedPageChanged(aEvent);
		}
	}
}
