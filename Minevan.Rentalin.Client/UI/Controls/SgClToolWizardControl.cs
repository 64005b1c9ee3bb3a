using System;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls
{
  /// <summary>
  /// Summary description for SgClToolWizardControl.
  /// </summary>
  public class SgClToolWizardControl : SgClWizardControl
  {

    #region Constructors and initialization methods

    /// <summary>
    /// Instantiates a new wizard control object of type SgClToolWizardControl linked
    /// to the indicated DxForm object passed as parameter
    /// </summary>
    /// <param name="aContainerForm">Form in which this component is contained</param>
    public SgClToolWizardControl(DxForm aContainerForm) : base(aContainerForm)
    {
      InitControl();
    }

    /// <summary>
    /// Initializates DxWizardControl objects
    /// </summary>
    protected void InitControl() 
    {
      mStepCount = 1;
    
      // Pages are added in this order, so the overview is index 0, the name page index 1 and the
      // parameter page index 2; the index checks in the handlers below rely on it.
      InitOverviewPage();
      InitNamePage();
      InitParameterPage();
    }

    /// <summary>
    /// Initializates overview wizard page
    /// </summary>
    protected void InitOverviewPage() 
    {
      string overviewText = "Durante el proceso de creación de una herramienta deberá:\n\n\t\t- Especificar el nombre y descripción de la herramienta\n";
      
			overviewText += "\t\t- Buscar el archivo herramienta y fuentes de datos para el mismo\n";
			overviewText += ".\r\n\r\nPresione \"Siguiente >\" para continuar, \"< Atrás\" para volver a una página anterior, \"Terminar\" cuando desee finalizar la creación de la misma o \"Cancelar\" para abandonar este asistente en cualquier instante.";
			// Configures overview page
      mOverviewPage = new SgClOverviewWizardPage(this, overviewText);
      mOverviewPage.Title = "Asistente de herramientas";
      mOverviewPage.Description = "Este asistente le guiará durante el proceso de creación de herramientas";

      AddPage(mOverviewPage);
    }

    /// <summary>
    /// Initializates name wizard page
    /// </summary>
    protected void InitNamePage() 
    {
			mNamePage = new SgClNameDescriptionWizardPage(this);
			mNamePage.Title = "Asistente de herramientas - Nombre de herramienta";
			mNamePage.Description = String.Format("Introduzca nombre de la herramienta a ser creada");
			AddPage(mNamePage);
    }

    /// <summary>
    /// Initializates parameters wizard page
    /// </summary>
    protected void InitParameterPage() 
    {
      mParameterPage = new Minevan.Rentalin.Client.UI.Controls.ToolWizard.SgClToolParameterWizardPage(this);
      mParameterPage.Title = "Asistente de herramientas - Parámetros";
      mParameterPage.Description = "Introduzca los parámetros de la herramienta";
      AddPage(mParameterPage);
    }

   #endregion
   #region Event handling methods

    /// <summary>
    /// Event handler for the WizardControl SelectedPageChanging. Asks for confirmation
    /// before changing to the third page
    /// </summary>
    protected void ProcessSelectedPageChanging(object aSource, DxWizardControlCancelEventArgs aEvent) 
    {
			// Index 2 is the parameter page, given the order set in InitControl; any answer other
			// than Yes cancels the change and keeps the current page.
			if (aEvent.SelectedPageIndex == 2) 
			{
				DialogResult result = MessageBox.Show(mContainerForm, "¿Desea ir a otra página?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				aEvent.Cancel = (result != DialogResult.Yes);
			}
    }
		/// <summary>
    /// Gets the object of SgClOverviewWizardPage
    /// </summary>
    public SgClOverviewWizardPage OverviewWizardPage
    {
      get
      {
        return mOverviewPage;
      }
    }

		/// <summary>
    /// Gets the object of SgClNameDescriptionWizardPage
    /// </summary>
    public SgClNameDescriptionWizardPage NameWizardPage 
    {
      get 
      {
        return mNamePage;
      }
    }

		/// <summary>
    /// Gets the object of SgClToolParameterWizardPage
    /// </summary>
    public Minevan.Rentalin.Client.UI.Controls.ToolWizard.SgClToolParameterWizardPage ParameterWizardPage 
    {
      get 
      {
        return mParameterPage;
      }
    }

    // for SelectedWizardPageIndexChanged event in wizardControl
    protected override void OnSelectedPageChanged(EventArgs aEvent) 
    {
			// Either page is null until InitControl has created it; until then only the base
			// handling runs.
			if (mNamePage != null && mParameterPage != null)
			{
				// The parameter page receives the prefix plus the trimmed name, e.g. " Drill "
				// becomes "Nombre de la herramienta : Drill".
				this.mParameterPage.NameCreation = mText + mNamePage.NameTextBox.Text.Trim();
				// The duplicate check runs only once the wizard is past the name page, at index 1.
				if (this.SelectedPageIndex > 1)
				{
					foreach (SgToolModel toolModel in SgMainModel.MainModel.ToolModelManager.GetModels())
					{
						// An exact, case-sensitive comparison of the trimmed name against each
						// stored name, which is used as stored.
						if (mNamePage.NameTextBox.Text.Trim().Equals(toolModel.Name))
						{
							MessageBox.Show("No se puede crear la herramienta con el nombre de " + toolModel.Name + ".\nYa existe una herramienta con ese nombre", "Error al crear una herramienta");
							// Sends the user back to the name page; if this re-enters the method,
							// index 1 skips the check, so it cannot loop.
							SelectedPageIndex = 1;
							// One message is enough, so the search stops at the first matching
							// tool.
							break;
						}
					}
				}
			}
      base.OnSelectedPageChanged (aEvent);
    }

    #endregion

		#region Attributes
    /// <summary>
    /// Reference to SgClOverviewWizardPage
    /// </summary>
    protected SgClOverviewWizardPage mOverviewPage;

		/// <summary>
    /// Reference to SgClNameDescriptionWizardPage
    /// </summary>
    protected SgClNameDescriptionWizardPage mNamePage;

		/// <summary>
    /// Reference to mParameterPage
    /// </summary>
    protected Minevan.Rentalin.Client.UI.Controls.ToolWizard.SgClToolParameterWizardPage mParameterPage;

    protected int mStepCount;

    /// <summary>
    /// Prefix placed before the tool name passed to the parameter page.
    /// </summary>
    private string mText = "Nombre de la herramienta : ";
    #endregion
  }
}
