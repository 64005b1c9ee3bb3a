using System;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;

using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Actions
{
    /// <summary>
    /// Acciones que gestiona un cubo del lado del cliente.
    /// </summary>
    public class SgClCubeAction: SgCubeAction
    {
    
      /// <summary>
      /// Constructor de la acción para el cubo a partir de la actionName respectiva.
      /// </summary>
      public SgClCubeAction(SgActionName aActionName)
        : base(aActionName)
      {

      }

      /// <summary>
      /// Ejecuta el comando específico para un origen de datos en todas sus manifestaciones.
      /// </summary>
      protected override Object ExecuteNew(object aSource, object aData) 
      {
        // 1. Obtener el datamart seleccionado.
        DxTreeNode dataMartNode = (DxTreeNode) SgClApplication.Application.MainForm.DataMartDockablePane.DataMartTreeView.SelectedNode;
        // A node must be selected, and its parent's Tag must hold the SgDataMartModel. Otherwise
        // the Parent access or the casts throw.
        DxTreeNode rootNode = (DxTreeNode) dataMartNode.Parent;
        // Cárgalo en un datamartModel
        SgDataMartModel dataMartModel = (SgDataMartModel)rootNode.Tag;
        
        //Prepara el new cube model
		SgCubeModel newModel = new SgCubeModel(0);

        // Se obtiene la fecha de creación.
        DateTime creationDateTime = DateTime.Now;

        // Abre la pantalla de ingreso de datos para un cubo.
        SgClCubeWizardForm aWizardForm = new SgClCubeWizardForm(dataMartModel);
        aWizardForm.ShowDialog();        
        if (aWizardForm.OkPressed == false)
        {
          return null;
        }

        // Llena los atributos de un SgCubeModel con la información del wizard
        newModel.Name = aWizardForm.WizardControl.NameWizardPage.NameTextBox.Text.Trim();        
        newModel.Description = aWizardForm.WizardControl.NameWizardPage.DescriptionTextArea.Text.Trim();        
        // Creation and last-change fields share one timestamp taken before the wizard opens, so
        // they record when the action started, not when OK was pressed.
        newModel.CreationDate = SgDateTimeTools.ToIntDate(creationDateTime);
        newModel.CreationTime = SgDateTimeTools.ToIntTime(creationDateTime);
        newModel.LastChangeDate = SgDateTimeTools.ToIntDate(creationDateTime);
        newModel.LastChangeTime = SgDateTimeTools.ToIntTime(creationDateTime);
        newModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;        
        newModel.DataMartID = dataMartModel.ID;
        newModel.DataSourceID = 0;

        newModel.CreateCubeStatement = aWizardForm.WizardControl.ParametersWizardPage.CreateCubeStatement;
        newModel.InsertIntoStatement = aWizardForm.WizardControl.ParametersWizardPage.InsertIntoStatement;
        newModel.SelectFromStatement = aWizardForm.WizardControl.ParametersWizardPage.SelectFromStatement;
        newModel.CubeName = aWizardForm.WizardControl.ParametersWizardPage.CubeName;
        // Se genera un código único para el cubo y se encripta
        String codigo = "RENTALIN||" + dataMartModel.ID + "||" + dataMartModel.FolderID + "||" + DateTime.Now.ToFileTimeUtc() + "||contraseñaCubo";
        // The code combines the datamart ID, the folder ID and the current UTC file time, counted
        // in 100-nanosecond ticks. For datamart 7 in folder 3 the text starts "RENTALIN||7||3||",
        // so two cubes created at different instants get different codes.
        newModel.Code = SgCryptographyTools.EncryptText(codigo);

        newModel.Suggestions = aWizardForm.WizardControl.SuggestionsWizardPage.Suggestions;
        newModel.SourceReports = aWizardForm.WizardControl.InformationWizardPage.SourceReports;
        newModel.Dimensions = aWizardForm.WizardControl.InformationWizardPage.Dimensions;
        newModel.Facts = aWizardForm.WizardControl.InformationWizardPage.Facts;

        Hashtable parameters = aWizardForm.WizardControl.ParamsWizardPage.Parameters;
        // Keys are cast to String, so a parameter table with a non-string key throws here.
        foreach (String key in parameters.Keys)
        {
            newModel.Parameters.Add(key, parameters[key]);
        }

        // verifica que no hay ningún cubo con el mismo nombre
        foreach (SgCubeModel aCubeModel in SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(newModel.DataMartID))
        {
            // The name check is exact and case-sensitive against the trimmed name. It runs after
            // the wizard closes, so a clash discards everything entered in it.
            if (aCubeModel.Name.Equals(newModel.Name))
            {
                MessageBox.Show("No se puede crear la base de datos con el nombre de " + aCubeModel.Name + ".\nYa existe una base de datos con ese nombre", "Error al crear la base de datos", MessageBoxButtons.OK);
                return null;
            }
        }

        // Envía el nuevo cubo al servidor
        // Recibe el cubo como respuesta
        XmlDocument xmlDoc = null;
        // Si es físico el cubo, la acción es newphysical
        if (aWizardForm.WizardControl.ParametersWizardPage.CreatePhysicalActivated == true)
        {
            // The wizard's physical flag selects the server action. Both calls wait for the reply.
            xmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CubeNewPhysicalAction, newModel, true);

        }
        // Si es lógico el cubo, la acción es newlogical
        else
        {
            xmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CubeNewLogicalAction, newModel, true);
        }

        // The returned model is built from the server reply, not from the locally filled newModel.
        newModel = new SgCubeModel(xmlDoc.DocumentElement, null);
        // Devuelve el modelo.
        return newModel;
      }

      /// <summary>
      /// Ejecuta el comando específico para un origen de datos en todas sus manifestaciones.
      /// </summary>
      protected override Object ExecuteDelete(object aSource, object aData) 
      {
        SgCubeModel cubeModel = (SgCubeModel)aData;

        // Verificar si aSource es un control de xuitc.
        if (aSource is IDxControl)
        {
          IDxControl parent = (IDxControl)aSource;

          // Mostrar una pantalla de confirmación.
          DialogResult aDialogResult = MessageBox.Show(parent.ContainerForm, "¿Está seguro de que desea eliminar \"" + cubeModel + "\"?", "Confirmar eliminación de base de datos", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
          if (aDialogResult == DialogResult.Yes)
          {
              // Verficar que no haya ningún reporte o trabajo que use el cubo
              SgMainModel mainModel = (SgMainModel)SgClApplication.Application.MainModel;
              ISgReportBookModelManager reportBookModelManager = mainModel.ReportBookModelManager;
              IList reportBookModels = reportBookModelManager.GetModels();
              ISgReportModelManager reportModelManager = mainModel.ReportModelManager;
              IList reportModels = reportModelManager.GetModels();

              IList jobs = mainModel.JobModelManager.GetModelsByDataMartID(cubeModel.DataMartID);            
              if (jobs != null){
                // Tasks are loaded for the whole datamart and kept only when they are cube tasks
                // whose CubeID matches this cube. This check runs only when the job list is not
                // null.
                IList aTaskModelCollection = mainModel.TaskModelManager.GetModelsByDataMartID(cubeModel.DataMartID);
                //Se verifica que el cubo que se quiere eliminar no tenga una tarea de cubo asociada (en ese caso no se puede eliminar)
                if (aTaskModelCollection.Count > 0)
                {
                    ArrayList tasksDelNewCube = new ArrayList();
                    foreach (SgTaskModel aTaskModel in aTaskModelCollection)
                    {
                      //Selecciona las tareas que corresponden a esta base de datos
                      if(aTaskModel.Type.Equals(SgTaskType.Cube))
                      {
                        SgCubeTaskModel aCubeTaskModel = (SgCubeTaskModel)aTaskModel;
                        if (aCubeTaskModel.CubeID == cubeModel.ID)
                          tasksDelNewCube.Add(aTaskModel);
                      }
                    }
                    String tareasDependientes = "";
                    String tareasCubo = "";
                    // Se busca si existe alguna tarea que dependa de esta tarea
                    foreach (SgTaskModel aTaskModel in tasksDelNewCube)
                    {
                        int idFK = aTaskModel.ID;
                        tareasCubo += "\t" + aTaskModel.Name + Environment.NewLine;
                        // Every known task is scanned for each cube task, so a task that depends
                        // on several of them adds its name once per cube task it depends on.
                        foreach (SgTaskModel aTaskModel2 in SgMainModel.MainModel.TaskModelManager.GetModels())
                        {
                            if (aTaskModel2.DependencyCount > 0 && aTaskModel2.DependsOn.Contains(idFK))
                            {
                                tareasDependientes += "\t" + aTaskModel2.Name + Environment.NewLine;
                            }
                        }
                    }
                    // Only whether any dependent task was found is used. The message lists the
                    // cube's own tasks, not the dependent ones. Cube tasks with no dependents do
                    // not block deletion.
                    if (!tareasDependientes.Equals(""))
                    {
                        String que_tareas = "La base de datos tiene asociada la tarea" + Environment.NewLine,
                            que_tarea = "La cual no puede ser borrada porque al menos una tarea depende de esta tarea" + Environment.NewLine;
                        // si la cantidad de tareas es mayor a una se verifica que tareas dependen de estas
                        if (tasksDelNewCube.Count > 1)
                        {
                            que_tareas = "La base de datos tiene asociada las siguientes tareas" + Environment.NewLine;
                            que_tarea = "Las cuales no puede ser borrada porque al menos una tarea depende de estas tareas" + Environment.NewLine;
                        }
                        MessageBox.Show(((SgClMainForm)SgClApplication.Application.MainForm), 
                            que_tareas +
                            tareasCubo +
                            que_tarea,
                        "La base de datos no puede ser eliminada", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }
              
                }
              }
              String strReportModels = "";
              bool deleteReports;
              foreach (SgReportModel aReportModel in reportModels)
              {
                  // Reports are matched to the cube by DataSourceID, not by cube ID. A report is
                  // listed only if its report book is found, and the first matching book ends the
                  // inner loop.
                  if (aReportModel.DataSourceID == cubeModel.DataSourceID)
                  {
                      foreach (SgReportBookModel aReportBookModel in reportBookModels)
                      {

                          if (aReportModel.ReportBookID == aReportBookModel.ID)
                          {
                              strReportModels = strReportModels + "Reporte: " + aReportModel.Name + " del libro de reportes: " + aReportBookModel.Name + "\n";
                              break;
                          }
                      }

                  }
              }
              // Verificar si el modelo (el que se eliminará) posee reportes relacionados
              deleteReports = true;
              if (!strReportModels.Equals(""))
              {
                  // The first button (Yes) is the default, so pressing Enter confirms deleting the
                  // listed reports.
                  if (DialogResult.Yes == MessageBox.Show("Los siguientes reportes serán borrados:\n" + strReportModels, "Confirmación del borrado", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
                  {
                      deleteReports = true;
                  }
                  else
                  {
                      deleteReports = false;
                  }
              }


              // En caso de que no queden esos casos por validar y el cubo se pueda borrar, envía el mensaje al servidor.
              if (!deleteReports)
              {
                  return null;
              }
              // The reply is not read. The same model instance that was passed in is returned.
              XmlDocument answer = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CubeDeleteAction, cubeModel, true);

              // Devuelve el cubo eliminado.
              
              return (SgCubeModel)cubeModel;
          }
        }

        // En caso contrario devuelve null.
        return null;
      }

      /// <summary>
      /// Ejecuta el comando específico para un origen de datos en todas sus manifestaciones.
      /// </summary>
      protected override Object ExecuteProperties(object aSource, object aData) 
      {
        SgCubeModel currentCubeModel = (SgCubeModel)aData;

        // Verificar el estado si es local y no se ha subido ni generado no se puede modificar
        // Si es remoto===> se puede modificar
        bool canEdit = true;

        // Only RemoteArrived, or Link with a local state of NotGenerated, blocks editing. Every
        // other state stays editable.
        switch (currentCubeModel.CubeState)
        {
            case SgCubeState.RemoteArrived:
                canEdit = false;
                break;
            case SgCubeState.Link:
                if (currentCubeModel.CubeLocalState.Equals(SgCubeState.NotGenerated))
                {
                    canEdit = false;
                }
                break;

        }

        // The warning comes before the form, and the form is still shown read-only. Its result is
        // dropped after it closes.
        if (!canEdit)
        {
            MessageBox.Show("Sus cambios no se realizarán ya que la base de datos se está descargando o creando", "Base de datos no será editada", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        // Desplegar la pantalla de propiedades de cubo.
        SgClCubePropertiesForm aCubePropertiesForm = new SgClCubePropertiesForm(currentCubeModel);
        // Desabilitar la edicion en caso de que el datamart sea FUENTE y el usuario no sea Minevan
        // Si es de tipo fuente no se pueden editar los cubos, a menos usuario no sea minevan
        if (((SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(currentCubeModel.DataMartID)).Type == SgDataMartType.Source
            && SgClApplication.Application.SettingsManager["Minevan"] != "true")
        {
            // For a Source datamart the OK button stays disabled unless the setting read here is
            // exactly "true".
            aCubePropertiesForm.ButtonPanel.OkButton.Enabled = false;
        }
        aCubePropertiesForm.ShowDialog();
        if (aCubePropertiesForm.OkPressed == false)
        {
            return null;
        }
        // This check comes after OkPressed, so with OK enabled a blocked cube still opens the form
        // but nothing is saved.
        if (!canEdit)
        {
            return null;
        }
        // Obtiene los datos del formulario de propiedades del cubo
        SgCubeModel newModel = new SgCubeModel(0);
        // This timestamp sets only the last-change fields. The creation fields are copied from the
        // current model.
        DateTime creationDateTime = DateTime.Now;
        newModel.ID = currentCubeModel.ID;
        newModel.CreationDate = currentCubeModel.CreationDate;
        newModel.CreationTime = currentCubeModel.CreationTime;
        newModel.CreationUserID = currentCubeModel.CreationUserID;
        newModel.DataMartID = currentCubeModel.DataMartID;
        newModel.DataSourceID = currentCubeModel.DataSourceID;

        newModel.Location = currentCubeModel.Location;
        // State and local state are carried over unchanged, except that CubeState may become
        // RemoteUpdated below.
        newModel.CubeState = currentCubeModel.CubeState;
        newModel.CubeLocalState = currentCubeModel.CubeLocalState;

        newModel.Description = aCubePropertiesForm.GeneralTabPage.Description;
        newModel.Suggestions = aCubePropertiesForm.CubeSuggestionsTabPage.Suggestions;
        newModel.SourceReports = aCubePropertiesForm.CubeInformationTabPage.SourceReports;
        newModel.Dimensions = aCubePropertiesForm.CubeInformationTabPage.Dimensions;
        newModel.Facts = aCubePropertiesForm.CubeInformationTabPage.Facts;
        
        newModel.LastChangeDate = SgDateTimeTools.ToIntDate(creationDateTime);
        newModel.LastChangeTime = SgDateTimeTools.ToIntTime(creationDateTime);
        // Se decodifica la variable del codigo del cubo y se obtienen los datos relevantes para mantenerlos
        String code = "";
        // Por si no es parseable por alguna razón(base datos se actualizo y se ingreso el código uno de cada lado)
        // Los cubos creados en una versión antigua recibian la nueva modificación
        // y se generaban errores
        try
        {
            // A code that cannot be decrypted is replaced by a new one built from the current
            // datamart and time. It is encrypted again below and sent with the update, so the
            // stored code changes as well.
            code = SgCryptographyTools.DecryptText(currentCubeModel.Code);
        }
        catch (Exception)
        {
            // Los cubos creados nuevamente reciben el codigo nuevo que deben tener
            String codigo = "RENTALIN||" + currentCubeModel.DataMartID + "||" + ((SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(currentCubeModel.DataMartID)).FolderID + "||" + DateTime.Now.ToFileTimeUtc() + "||contraseñaCubo";
            code = codigo;
        }

        newModel.Name = aCubePropertiesForm.GeneralTabPage.Name;
        newModel.CreateCubeStatement = aCubePropertiesForm.CubeParametersTabPage.CreateCubeStatement;
        newModel.InsertIntoStatement = aCubePropertiesForm.CubeParametersTabPage.InsertIntoStatement;
        newModel.SelectFromStatement = aCubePropertiesForm.CubeParametersTabPage.SelectFromStatement;
        // The cube name may be edited only when the plain code starts with the RENTALIN|| prefix
        // or equals "code". Any other code keeps the stored CubeName and marks the cube
        // RemoteUpdated. A code that failed to decrypt above was replaced with a prefixed one, so
        // it always takes the editable branch.
        if (code.StartsWith("RENTALIN||") || code.Equals("code"))
        {
            // Si no se generó, se puede actualizar en nombre del cubo
            newModel.CubeName = aCubePropertiesForm.CubeParametersTabPage.CubeName;
        }
        else
        {
            // Si el Fecha de última actualizacion es igual a la de creación
            // Es un rearmado del cubo. Mantiene el nombre del cubo
            newModel.CubeName = currentCubeModel.CubeName;
            // Cambia el estado del cubo
            newModel.CubeState = SgCubeState.RemoteUpdated;
        }
        newModel.Code = SgCryptographyTools.EncryptText(code);
        Hashtable parameters = aCubePropertiesForm.CubeParamsTabPage.Parameters;
        foreach (String key in parameters.Keys)
        {
            newModel.Parameters.Add(key, parameters[key]);
        }
        // controla que no cambie sus datos de creacion del cubo
        if (newModel.Equals(currentCubeModel))
            return null;

        // verifica que no hay ningún cubo con el mismo nombre
        foreach (SgCubeModel aCubeModel in SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(newModel.DataMartID))
        {
            // The cube's own ID is excluded, so keeping the current name passes this check.
            if (aCubeModel.Name.Equals(newModel.Name) && aCubeModel.ID != newModel.ID)
            {
                MessageBox.Show("No se puede cambiar el nombre a " + aCubeModel.Name + ". Ya existe una base de datos con el mismo\nnombre. Especifique otro nombre de base de datos", "Error al cambiar el nombre de una base de datos", MessageBoxButtons.OK);
                return null;
            }
        }
        XmlDocument xmlDoc = null;
        // envía el mensaje al servidor y espera la respuesta para actualizar la vista        
        if (!newModel.Name.Equals(currentCubeModel.Name) ||
            !newModel.CreateCubeStatement.Equals(currentCubeModel.CreateCubeStatement) ||
            !newModel.InsertIntoStatement.Equals(currentCubeModel.InsertIntoStatement) ||
            !newModel.SelectFromStatement.Equals(currentCubeModel.SelectFromStatement) ||
            !newModel.CubeName.Equals(currentCubeModel.CubeName))
        {
            // The full update is sent only when the name, a statement or CubeName differs. Changes
            // to the description, suggestions, source reports, dimensions or facts alone use the
            // action that does not recreate the cube.
            xmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CubeUpdateAction, newModel, true);
        }//No recrea el cubo si solo modifica datos del datamart, la descripción o los reportes fuentes
        else
        { 
            xmlDoc = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CubeUpdatePropertiesNoRecreateLogicalAction, newModel, true);
        }
        // Se crea el modelo del cubo modificado y se actualiza la vista
        newModel = new SgCubeModel(xmlDoc.DocumentElement, null);

        return newModel;        
      }

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// Versión para hacer la actualizacion del cubo cuando es logico o fisico
      /// </summary>
      protected override Object ExecuteNewLogicalPhysical(object aSource, object aData) 
      {
        // On the client this action does nothing and yields null.
        return null;
      }   

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// Versión para hacer la actualizacion del cubo cuando es logico o fisico
      /// </summary>
      protected override Object ExecuteNewPhysical(object aSource, object aData) 
      {
        return null;
      }

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// </summary>        
      protected override Object ExecuteGetPhysicalInformation(object aSource, object aData) 
      {
        // This action is not available on the client, and dispatching it throws.
        throw new NotSupportedException();
      }

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// </summary>        
      protected override Object ExecuteGetPhysicalCube(object aSource, object aData) 
      {
        throw new NotSupportedException();
      }

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// </summary>
      protected override Object ExecuteChangeState(object aSource, object aData) 
      {                
        return null;
      }

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// </summary>
      protected override Object ExecuteChangeLocalState(object aSource, object aData)
      {
          return null;
      }

      /// <summary>
      /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
      /// </summary>
      protected override Object ExecuteShowDownloadWindow(object aSource, object aData)
      {
          // Owning the form keeps the download window above the main form and minimizes it along
          // with it. Show is modeless, so this returns at once.
          SgClApplication.Application.MainForm.AddOwnedForm(SgClApplication.Application.MainForm.CubeDownloadForm);
          SgClApplication.Application.MainForm.CubeDownloadForm.Show();
          return null;
      }

    /// <summary>
    /// Ejecuta el comando específico para un cube en todas sus manifestaciones.
    /// </summary>        
    protected override Object ExecuteCubePropertiesNoRecreate(object aSource, object aData) 
      {
        throw new NotSupportedException();
      }

    /// <summary>
    /// Vuelve a calcular una posible relacion entre el codigo del cubo en algun reporte
    /// Esto ya no se hace, quedo desautomatizado el cubo cuando se generaba, pero en caso de necesitarse
    /// es posible re-automatizar aqui el cubo.
    /// </summary>
    /// <param name="aSource"></param>
    /// <param name="aData"></param>
    /// <returns></returns>
    protected override Object ExecuteCreateCodes(object aSource, object aData)
    {
        return null;
    }

    /// <summary>
    /// Verificación del cubo; no se realiza del lado del cliente
    /// </summary>
    /// <param name="aSource">fuente de la acción</param>
    /// <param name="aData">datos</param>
    /// <returns>null</returns>
    protected override Object ExecuteCubeVerify(object aSource, object aData)
    {
        // Verification is not done on the client, so null is always returned.
        return null;
    }
    }
}
