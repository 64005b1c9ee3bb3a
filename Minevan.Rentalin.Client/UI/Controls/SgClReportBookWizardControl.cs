using System;
using System.Windows.Forms;
using ADODB;

using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.App;

using Crownwood;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls {
  /// <summary>
  /// Summary description for SgClReportBookWizardControl.
  /// </summary>
  public class SgClReportBookWizardControl : SgClWizardControl {
    //Pages of the wizard
    protected SgClOverviewWizardPage                                        mOverviewPage;
    protected ReportBookWizard.SgClReportBookNameDescriptionWizardPage      mNamePage;
    protected ReportBookWizard.SgClReportBookParameterWizardPage            mParameterPage;
    protected ReportBookWizard.SgClReportBookDirectoryWizardPage            mDirectoryPage;
    
    protected bool        mShowDirectoryPage;                               //Tells if the page for directory selection must be shown or not.
    protected int         mStepCount;  
    
    //Prefix shown before the name of the report book being created.
    private string mText = "Nombre del libro : ";

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aContainerForm">DxForm to which this control is contained.</param>
    public SgClReportBookWizardControl(DxForm aContainerForm, bool aShowDirectoryPage) : base(aContainerForm) {

      mShowDirectoryPage = aShowDirectoryPage;      
      InitControl();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="aContainerForm">DxForm to which this control is contained.</param>
    public SgClReportBookWizardControl(DxForm aContainerForm) : base(aContainerForm) {

      mShowDirectoryPage = false;      
      InitControl();
    } //end constructor          

    /// <summary>
    /// Initializes the control.
    /// </summary>
    protected void InitControl() {

      // Two steps when the directory page is shown, one otherwise, matching the bullet list in the
      // overview text.
      mStepCount = mShowDirectoryPage ? 2 : 1;

      // Only the overview, name and directory pages go through AddPage. The parameter page is
      // created without it, so the added order is overview, name, then directory when shown.
      InitOverviewPage();
      InitNamePage();
      InitParameterPage();

      if (mShowDirectoryPage) {
        InitDirectoryPage();
      } 
    } //end method 

    /// <summary>
    /// Initializes wizard page for overview
    /// </summary>
    protected void InitOverviewPage() {

      String message = "Durante el proceso de creación de un libro de reporte deberá:\n\n" +
                       "\t\t- Especificar el nombre y descripción del libro de reporte\n";
      // The directory bullet appears only when the directory page is built.
      if (mShowDirectoryPage) {
        message += "\t\t- Especificar el directorio donde el libro de reporte estará contenido\n";
      }

      message += "\n\nOpcionalmente puede configurar este asistente para lanzar el asistente de creación de reporte una vez creado el libro de reporte.\r\n\r\n";
      message += "Presione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, \"Terminar\" cuando desee finalizar la creación del libro de reporte o \"Cancelar\" para abandonar este asistente en cualquier instante.";

      mOverviewPage = new SgClOverviewWizardPage(this, message);
      mOverviewPage.Title = "Asistente de reportes";
      mOverviewPage.Description = "Este asistente le guiará durante el proceso de creación de libro de reportes";

      //Add page to wizard
      AddPage(mOverviewPage);
    } //end method InitOverviewPage

    /// <summary>
    /// Initializes wizard page for name selection
    /// </summary>
    protected void InitNamePage() {
      mNamePage = new ReportBookWizard.SgClReportBookNameDescriptionWizardPage(this);
      mNamePage.Title = "Asistente de libro reportes - Nombre";
      mNamePage.Description = string.Format("Introduzca nombre del libro a ser creado");

      //Add page to wizard
      AddPage(mNamePage);
    }

    /// <summary>
    /// Initializes wizard page for parameter selection
    /// </summary>
    protected void InitParameterPage() {
      mParameterPage = new ReportBookWizard.SgClReportBookParameterWizardPage(this);
      mParameterPage.Title = "Asistente de libro de reportes - Parámetros del usuario";
      mParameterPage.Description = "Introduzca los parámetros que desea agregar al libro";
    } //end method

    /// <summary>
    /// Initializes wizard page for folder selection in library.
    /// </summary>
    protected void InitDirectoryPage() {

      mDirectoryPage = new ReportBookWizard.SgClReportBookDirectoryWizardPage(this);
      mDirectoryPage.Title = "Asistente de libro de reportes - Directorio";
      mDirectoryPage.Description = String.Format("seleccione el directorio donde el libro de reporte estará contenido");

      AddPage(mDirectoryPage);
    } //end method InitDirectoryPage
   

    /// <summary>
    /// Event delegate executed when user changes selected page
    /// </summary>
    /// <param name="aSource">Sender</param>
    /// <param name="aEvent">Event arguments</param>
    protected void ProcessSelectedPageChanging(object aSource, DxWizardControlCancelEventArgs aEvent) {

      // Index 2 is the third added page, the directory page when it is shown. Navigation is
      // cancelled unless the user answers Yes.
      if (aEvent.SelectedPageIndex == 2) {        
        DialogResult lResult = MessageBox.Show(mContainerForm, "¿Desea ir a otra página?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        aEvent.Cancel = (lResult != DialogResult.Yes);
      } //end if

    } //end method ProcessSelectedPageChanging
    

    /// <summary>
    /// Gets Overview wizard page
    /// </summary>
    public SgClOverviewWizardPage OverviewWizardPage {
      get { return mOverviewPage; }
    }

    /// <summary>
    /// Gets Name wizard page
    /// </summary>
    public ReportBookWizard.SgClReportBookNameDescriptionWizardPage NameWizardPage {
      get { return mNamePage; }
    }

    /// <summary>
    /// Gets Parameter wizard page
    /// </summary>
    public ReportBookWizard.SgClReportBookParameterWizardPage ParameterWizardPage {
      get { return mParameterPage; }
    }

    /// <summary>
    /// Gets Directory wizard page
    /// </summary>
    public ReportBookWizard.SgClReportBookDirectoryWizardPage DirectoryWizardPage {
      get { return mDirectoryPage; }
    }

    /// <summary>
    /// Gets flags whether user is shown the button for selecting directory
    /// </summary>
    public bool ShowDirectoryPage {
      get { return mShowDirectoryPage; }
    }

    protected override void OnSelectedPageChanged(EventArgs aEvent) 
    {
      // All three pages exist only when the directory page was built, so the name is copied only
      // in that case. Example: a typed "  Ventas " gives "Nombre del libro : Ventas".
      if (mNamePage != null &&
          mParameterPage != null &&
          mDirectoryPage != null) {

        mParameterPage.NameCreation = (mText + mNamePage.NameTextBox.Text.Trim());
        mDirectoryPage.NameCreation = (mText + mNamePage.NameTextBox.Text.Trim());
      }

      // The base call comes after the copy, so anything it triggers sees the updated NameCreation
      // values.
      base.OnSelectedPageChanged(aEvent);
    }  
  } //end clas
} //end namespace
