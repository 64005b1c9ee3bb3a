using System;

using Minevan.Rentalin.Client.App;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls 
{
  /// <summary>
  /// Summary description for SgClUserWizardControl.
  /// </summary>
  public class SgClUserWizardControl : SgClWizardControl 
  {

    #region Constructors and initialization methods

    /// <summary>
    /// Instantiates a new wizard control object of type SgClUserWizardControl
    /// linked to the indicated DxForm object passed as parameter
    /// </summary>
    /// <param name="aContainerForm">DxForm in which this component is contained</param>
    public SgClUserWizardControl(DxForm aContainerForm) : base(aContainerForm) 
    {
      InitControl();
    }

    /// <summary>
    /// Initializates DxWizardControl objects
    /// </summary>
    private void InitControl() 
    {
      // Pages are added in this order, so the overview is index 0 and the parameters page index 1.
      InitOverviewPage();
   
			InitParametersPage();
    }

    /// <summary>
    /// Initializates overview wizard page
    /// </summary>
    private void InitOverviewPage() 
    {
      // Every "Console" substring is removed from the name, so "Rentalin.Console" shows as
      // "Rentalin.", unlike the About form, which removes ".Console".
      string overviewText = "Este es el asistente que le guiará durante el proceso de creación de usuarios para " + SgClApplication.Application.Name.Replace("Console", "") + "\r\n\r\nPresione \"Siguiente >\" para continuar, \"< Atrás\" para " +
					"volver a una página anterior, \"Terminar\" cuando desee finalizar la creación del usuario o \"Cancelar\" para " +
					"abandonar este asistente en cualquier instante.";
			// Configures overview page
      mOverviewPage = new SgClOverviewWizardPage(this, overviewText);
      mOverviewPage.Title = "Asistente de usuarios";
      mOverviewPage.Description = "Asistente para la creación de usuarios";

      AddPage(mOverviewPage);
    }

      private void InitParametersPage() 
      {
        // Created once here; the ParametersPage property always returns this same instance.
        mParametersPage = new Minevan.Rentalin.Client.UI.Controls.UserWizard.SgClUserParametersWizardPage(this);
        mParametersPage.Title = "Asistente de usuarios - Parámetros del usuario";
        mParametersPage.Description = "Introduzca los parámetros del usuario";
        AddPage(mParametersPage);
      }
  
    #endregion

   #region Done event handling methods

    /// <summary>
    /// Gets the object of SgClUserParametersWizardPage
    /// </summary>
    public Minevan.Rentalin.Client.UI.Controls.UserWizard.SgClUserParametersWizardPage ParametersPage 
    {
      get 
      {
        return mParametersPage;
      }
    }


    #endregion

		#region Attributes
		/// <summary> 
		/// Reference to SgClUserParametersWizardPage
    /// </summary>
    protected Minevan.Rentalin.Client.UI.Controls.UserWizard.SgClUserParametersWizardPage mParametersPage;

    /// <summary>
    /// Reference to SgClOverviewWizardPage
    /// </summary>
    protected SgClOverviewWizardPage mOverviewPage;

	#endregion
	}

}
