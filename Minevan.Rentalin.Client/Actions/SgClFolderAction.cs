/*
 * Creates, deletes and edits folders on the client by showing a dialog and then, only if the user
 * confirms, sending the change to the server through the communication manager's ExecuteAction.
 * Each Process method reads existing folders, data marts and cubes from the shared main model to
 * prepare or check the operation. The folder model that was sent is returned to the caller, and
 * null means nothing was sent. Dates and times are stored as integers through SgDateTimeTools.
 * Both the create path and the edit path store the folder Code encrypted with SgCryptographyTools.
 */
#region Using directives

using System;

using System.Windows.Forms;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Client.App;

#endregion

namespace Minevan.Rentalin.Client.Actions {

    /// <summary>
    /// Clase donde se implementa la logica de todas las acciones
    /// relacionadas con las carpetas.
    /// </summary>
    public class SgClFolderAction : SgFolderAction{

        /// <summary>
        /// Only forwards the action name to the base folder action.
        /// </summary>
        public SgClFolderAction(SgActionName aActionName) : base(aActionName){
        }

        /// <summary>
        /// Builds a folder from the context passed in aData and proposes a placeholder name that
        /// does not repeat among its siblings. The user then edits the folder in the folder form,
        /// and NewFolder is sent only after OK.
        /// </summary>
        protected override Object ProcessNew(object aSource, object aData){
            // Without data there is no parent, type or access level to take over, so no folder is
            // created.
            if (aData == null) return null;
            SgFolderModel lNewFolderModel = new SgFolderModel(0);
            // This default name is also the prefix matched later when numbering the proposal.
            lNewFolderModel.Name = "[Nueva carpeta]";
        
            // A single timestamp is taken so the creation fields and the last-change fields get
            // identical values.
            DateTime lDateTime = DateTime.Now;

            // When a folder is passed, the new folder becomes its child and takes over its type
            // and access level.
            if (aData is SgFolderModel){
                SgFolderModel lParentFolderModel = (SgFolderModel)aData;
                lNewFolderModel.ParentFolderID = lParentFolderModel.ID;
                lNewFolderModel.Type = lParentFolderModel.Type;
                lNewFolderModel.AccessLevel = lParentFolderModel.AccessLevel;     
                
            }
            else{


                // Otherwise the kind of manager passed selects the type of a root folder, which
                // has parent ID 0. An access level value produces a report folder with that level.
                // Any other object leaves Type at the model's default.
                if (aData is ISgDataMartModelManager) lNewFolderModel.Type = SgFolderType.DataMart;
                else if (aData is ISgDataSourceModelManager) lNewFolderModel.Type = SgFolderType.DataSource;
                else if (aData is ISgReportBookModelManager) lNewFolderModel.Type = SgFolderType.Report;
                else if (aData is SgAccessLevel){
                    lNewFolderModel.Type = SgFolderType.Report;
                    lNewFolderModel.AccessLevel =(SgAccessLevel) aData;
                }
                lNewFolderModel.ParentFolderID = 0;
            }
           
       
            // Counts same-type siblings whose name starts with the placeholder text, including
            // numbered ones. With two such siblings the proposal becomes "[Nueva carpeta 2]"; with
            // none it stays unnumbered.
            int lNewFolderCount = 0;
            ISgFolderModelManager lFolderManager = SgMainModel.MainModel.FolderModelManager;
            foreach(SgFolderModel lFolder in lFolderManager.GetModelsByParentFolderID(lNewFolderModel.ParentFolderID, lNewFolderModel.Type)){
                if (lFolder.Name.StartsWith("[Nueva carpeta")){
                    lNewFolderCount++;
                    // Hidden root report folders whose creator is not the session user are taken
                    // back out of the count.
                    if(lFolder.ParentFolderID == 0 && lFolder.Type == SgFolderType.Report 
                      && lFolder.AccessLevel == SgAccessLevel.Hidden 
                      && lFolder.CreationUserID != SgClApplication.Application.SessionModel.UserID)
                       lNewFolderCount--;
                }
            }
            if(lNewFolderCount>0) lNewFolderModel.Name = "[Nueva carpeta "+lNewFolderCount.ToString()+"]";
            lNewFolderModel.CreationDate =SgDateTimeTools.ToIntDate(lDateTime);
            lNewFolderModel.CreationTime = SgDateTimeTools.ToIntTime(lDateTime);
            lNewFolderModel.LastChangeDate = SgDateTimeTools.ToIntDate(lDateTime);
            lNewFolderModel.LastChangeTime = SgDateTimeTools.ToIntTime(lDateTime);
            lNewFolderModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;
            SgClFolderForm lFolderForm = new SgClFolderForm(SgActionName.NewFolder, lNewFolderModel);
            lFolderForm.ShowDialog();
            
            // Cancelling leaves the server untouched.
            if (!lFolderForm.OkPressed) return null;

            // The form's values replace the proposed name and the inherited access level.
            lNewFolderModel.Name = lFolderForm.GeneralTabPage.Name;
            lNewFolderModel.Description= lFolderForm.GeneralTabPage.Description;
            lNewFolderModel.AccessLevel =lFolderForm.GeneralTabPage.AccessLevel;
            // The code text is built from the parent folder ID before encryption.
            // ProcessProperties rebuilds the same text when it cannot decrypt an existing code.
            String lCode ="MINEVAN@"+lNewFolderModel.ParentFolderID;
            lNewFolderModel.Code =SgCryptographyTools.EncryptText(lCode);       

            // The reply of ExecuteAction is not read, so the caller receives the locally built
            // model.
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewFolder, lNewFolderModel, true);   
            return lNewFolderModel;
        }

        /// <summary>
        /// Deletes a folder in two stages. First, data-mart folders are screened for cubes whose
        /// decrypted code is not accepted. Then the user confirms in a dialog that previews the
        /// folder's subtree.
        /// </summary>
        protected override Object ProcessDelete(object aSource, object aData){
            // Cast without a type check, so aData is expected to be a folder model.
            SgFolderModel lFolderModelToDelete = (SgFolderModel)aData;
            // Only data-mart folders are screened. The first pass covers cubes in data marts of
            // the direct subfolders; the second covers data marts directly inside the folder.
            if (lFolderModelToDelete.Type == SgFolderType.DataMart){
                foreach(SgFolderModel lFolderModel in SgMainModel.MainModel.FolderModelManager.GetModelsByParentFolderID(lFolderModelToDelete.ID, lFolderModelToDelete.Type)){
                    foreach(SgDataMartModel lDataMartModel in SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(lFolderModel.ID)){
                        foreach(SgCubeModel lCubeModel in SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(lDataMartModel.ID)){
                            String gCode="";                             
                            try{
                                 // When decryption throws, the accepted prefix is used instead, so
                                 // an unreadable cube code does not block the delete.
                                 gCode =SgCryptographyTools.DecryptText(lCubeModel.Code);
                                }
                            catch ( Exception lException){
                                 gCode ="RENTALIN||";
                            }                      
                            // A cube blocks the delete unless its decrypted code starts with the
                            // accepted prefix or equals "code". The first blocking cube shows a
                            // message and ends the whole operation.
                            if(!gCode.StartsWith("RENTALIN||") && !gCode.Equals("code")){
                                MessageBox.Show("La carpeta " + lFolderModelToDelete.Name+ " no puede ser eliminada; por que contiene subcarpetas\nde módulos de información con bases de datos de información externa","Carpeta no será eliminada",MessageBoxButtons.OK,MessageBoxIcon.Information);
                                return null;
                            }
                        }
                    }
                }
                // Same check for data marts placed directly in the folder being deleted.
                foreach(SgDataMartModel lDataMartModel in SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(lFolderModelToDelete.ID)){
                    foreach(SgCubeModel lCubeModel in SgMainModel.MainModel.CubeModelManager.GetModelsByDataMartID(lDataMartModel.ID)){
                        String gCode="";                             
                        try{
                            gCode =SgCryptographyTools.DecryptText(lCubeModel.Code);
                        }
                        catch ( Exception lException){
                            gCode ="RENTALIN||";
                        }  
                        if(!gCode.StartsWith("RENTALIN||") && !gCode.Equals("code")){
                            MessageBox.Show("La carpeta " + lFolderModelToDelete.Name+ " no puede ser eliminada;\npor que contiene módulos de información con bases de datos de información externa","Carpeta no será eliminada",MessageBoxButtons.OK,MessageBoxIcon.Information);
                            return null;
                        }
                    }
                }
            }
            
            // The folder type selects the dock pane tree that holds the folder. Report and
            // data-mart trees are always used; data-source and repository trees are used only
            // outside the Professional_2 edition. Any other type stops here.
            SgFolderType lFolderType = lFolderModelToDelete.Type;
                // A separate tree view borrows the selected tree's images and receives a clone of
                // the folder node. The confirmation form then shows the subtree without altering
                // the main tree.
                DxTreeView lTreeView = new DxTreeView(SgClApplication.Application.MainForm);
                DxTreeView lSelectedTreeView = null;
                switch(lFolderType){
                    case SgFolderType.Report :
                        lSelectedTreeView = SgClApplication.Application.MainForm.ReportDockablePane.ReportTreeView;
                        break;
                    case SgFolderType.DataSource:
               
                        if(SgClApplication.Application.Edition != SgEdition.Professional_2)
                            lSelectedTreeView = SgClApplication.Application.MainForm.DataSourceDockablePane.DataSourceTreeView;
                        break;
                    case SgFolderType.DataMart :
                        lSelectedTreeView = SgClApplication.Application.MainForm.DataMartDockablePane.DataMartTreeView;
                        break;
                    case SgFolderType.Repository :
                        if(SgClApplication.Application.Edition != SgEdition.Professional_2)
                            lSelectedTreeView = SgClApplication.Application.MainForm.RepositoryDockablePane.RepositoryTreeView;
                    break;
                    default:
                        return null;
                }
                // Data-source and repository folders in Professional_2 leave no tree selected, so
                // nothing is deleted.
                if (lSelectedTreeView == null) return null;
                lTreeView.ImageList = lSelectedTreeView.ImageList;
                DxTreeNode lSelectedNode = (DxTreeNode)lSelectedTreeView.GetNodeByTag(lFolderModelToDelete);
                DxTreeNode lTreeNodeToDelete = (DxTreeNode) lSelectedNode.Clone();
                 lTreeNodeToDelete.ContainerForm = SgClApplication.Application.MainForm;
                lTreeView.Nodes.Add(lTreeNodeToDelete);
                // Expanded fully so the confirmation lists everything under the folder.
                lTreeView.ExpandAll();
                SgClDeleteTreeNodeConfirmationForm lConfirmationForm = new SgClDeleteTreeNodeConfirmationForm(lTreeView);
               
                
                lConfirmationForm.ShowDialog();
                                
                // The original node is reselected and expanded after the dialog, whatever the
                // answer.
                lSelectedTreeView.SetSelectedNode(lSelectedNode);


                lSelectedNode.Expand();
               
                if (!lConfirmationForm.YesPressed)  return null;
                // Deletion order: first the report books, data sources, data marts and
                // repositories directly under the node, then its direct subfolders, and last the
                // folder itself.
                if(lSelectedNode.Nodes.Count>0){
                    foreach(TreeNode lNode in lSelectedNode.Nodes){
                        if(!( lNode.Tag is SgFolderModel)){
                            if(lNode.Tag is SgReportBookModel){
                                SgReportBookModel lReportBook = (SgReportBookModel)lNode.Tag;
                                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteReportBook, lReportBook, true);
                            }
                            else if(lNode.Tag is SgDataSourceModel){
                                SgDataSourceModel lDataSource = (SgDataSourceModel)lNode.Tag;
                                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteDataSource, lDataSource, true);
                            }
                            else if(lNode.Tag is SgDataMartModel){
                                SgDataMartModel lDataMart = (SgDataMartModel)lNode.Tag;
                                SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.DeleteDataMart, lDataMart, true);
                            }
                            else if(lNode.Tag is SgRepositoryModel){
                                SgRepositoryModel lRepositoryModel = (SgRepositoryModel)lNode.Tag;
                                SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.DeleteRepository, lRepositoryModel, true);
                            }
                        }
                    }
                }                     
                if(lSelectedNode.Nodes.Count>0){
                    foreach(TreeNode lNode in lSelectedNode.Nodes){
                        if(lNode.Tag is SgFolderModel){
                            SgFolderModel lFolder = (SgFolderModel)lNode.Tag;
                            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteFolder, lFolder, true);
                        }                        
                    }
                    
                }   
                // The folder itself goes after its contents, and the same model object is
                // returned.
                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteFolder, lFolderModelToDelete, true);
                return lFolderModelToDelete;          
        }
   
        

        /// <summary>
        /// Shows the properties form for a folder. On OK it builds a replacement model that keeps
        /// the ID, parent, type and creation data, takes the name, description and access level
        /// from the form, and refreshes the last-change stamp.
        /// </summary>
        protected override Object ProcessProperties(object aSource, object aData){
            SgFolderModel lFolderModel ;
            // Any data that is not a folder model ends the action with null.
            if (aData is SgFolderModel){
                lFolderModel = (SgFolderModel)aData;
            }
            else{
                return null;
            }
            SgClFolderForm lFolderPropertiesForm = new SgClFolderForm(SgActionName.FolderProperties, (SgFolderModel)aData);
            // Folders with this access level are read-only unless the matching application setting
            // is the string "true". Name, description and OK are disabled, so the dialog can only
            // be closed without changes.
            if(lFolderModel.AccessLevel ==SgAccessLevel.Minevan && SgClApplication.Application.SettingsManager["Minevan"] != "true"){
                lFolderPropertiesForm.GeneralTabPage.NameTextBox.Enabled =false;
                lFolderPropertiesForm.GeneralTabPage.DescriptionTextArea.Enabled = false;
                lFolderPropertiesForm.ButtonPannel.OkButton.Enabled =false;
            }
            lFolderPropertiesForm.ShowDialog();
      
            if (!lFolderPropertiesForm.OkPressed) return null;
            SgFolderModel lNewFolderModel = new SgFolderModel(0);
            lNewFolderModel.ID = lFolderModel.ID;
            lNewFolderModel.ParentFolderID=lFolderModel.ParentFolderID;
            lNewFolderModel.Type = lFolderModel.Type;

            DateTime lDateTime = DateTime.Now;
            lNewFolderModel.CreationDate = lFolderModel.CreationDate;
            lNewFolderModel.CreationTime = lFolderModel.CreationTime;
            lNewFolderModel.LastChangeDate = SgDateTimeTools.ToIntDate(lDateTime);
            lNewFolderModel.LastChangeTime = SgDateTimeTools.ToIntTime(lDateTime);
            lNewFolderModel.CreationUserID = lFolderModel.CreationUserID;

            lNewFolderModel.Name = lFolderPropertiesForm.GeneralTabPage.Name;
            lNewFolderModel.Description = lFolderPropertiesForm.GeneralTabPage.Description;
            lNewFolderModel.AccessLevel =lFolderPropertiesForm.GeneralTabPage.AccessLevel;
            // The existing code is decrypted and then encrypted again. If decryption fails, it is
            // rebuilt from the parent ID the same way ProcessNew builds it.
            String lCode ="";
            try{
             lCode = SgCryptographyTools.DecryptText(lFolderModel.Code);  
            }
            catch (Exception lException){
                lCode ="MINEVAN@"+lNewFolderModel.ParentFolderID.ToString();  
            }
            
            lNewFolderModel.Code =SgCryptographyTools.EncryptText(lCode);   
            // When the model's Equals finds the edited model equal to the stored one, nothing is
            // sent and null is returned.
            if(lFolderModel.Equals(lNewFolderModel)) return null;
            SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.FolderProperties, lNewFolderModel, true);
            return lNewFolderModel;
        }
    }
}
