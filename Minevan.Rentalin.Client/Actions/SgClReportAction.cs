/*
 * Handles report actions on the client: it creates reports from a wizard, opens, saves, deletes
 * and edits them, switches a report book's layout, creates charts and shows cube information. Each
 * handler shows its dialogs and builds an SgReportModel or SgReportBookModel from the form values.
 * It checks names and ownership against the local managers of SgMainModel.MainModel, then sends
 * the model through the application's CommunicationManager under an action name and rebuilds it
 * from the XML the server returns. Several handlers then poll those managers once a second until
 * the server-created records appear, before opening the new book or report. Shared state lives on
 * SgClApplication.Application: the session user, the main form's selected tab and the
 * CancelReportSaving flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Controls.Permissions;
using Minevan.Rentalin.Client.Data;
using System.Xml;
using System.Threading;


namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
	/// Overrides the per-action hooks of SgReportAction and holds no fields of its own. Every
	/// handler reads what it needs from SgClApplication.Application and SgMainModel.MainModel.
	/// Handlers that start a new flow return null when the user cancels or a check fails. Where
	/// they succeed, they return the model rebuilt from the server reply.
	/// </summary>
	public class SgClReportAction : SgReportAction
	{

        /// <summary>
        /// Passes the action name to SgReportAction unchanged; the constructor adds no state.
        /// </summary>
        public SgClReportAction( SgActionName aActionName )
            : base( aActionName )
		{
		}

		/**
		 * Perform the action.
		 */
        protected override object ExecuteNewReportAction( object aSource, object aData ) 
		{
            // Request mode is chosen when there is no target or the target is a cube; the wizard's
            // directory page then supplies the destination folder or report book. With an
            // SgFolderModel or SgReportBookModel as aData, the destination is taken from aData
            // further down instead.
            bool lRequestReport = ( aData == null || (aData is SgCubeModel));

            // The as cast yields null for a cube, a folder or a null aData, so the wizard only
            // receives a report book when the action was started from one.
            SgReportBookModel lReportBookModel = aData as SgReportBookModel;

            SgClReportWizardForm lReportWizardForm = new SgClReportWizardForm( lReportBookModel, lRequestReport );

            // Starting from a cube preselects that cube as the data source and proposes the cube's
            // name as the report name. The user can still change both before confirming the
            // wizard.
            if( aData != null && (aData is SgCubeModel ) ) 
            {
                lReportWizardForm.WizardControl.DataSourceWizardPage.CubeID      = ((SgCubeModel )aData ).ID;
                lReportWizardForm.WizardControl.NameWizardPage.NameTextBox.Text = ((SgCubeModel )aData ).Name;
            }

            // ShowDialog blocks until the wizard closes. OkPressed is the only result read, so
            // closing the wizard any other way ends the action with null and nothing is sent to
            // the server.
            lReportWizardForm.ShowDialog();
            
            if( !( lReportWizardForm.OkPressed ) ) 
            {
                return null;
            }
            
            // ID 0 marks a model that is not stored yet; the real ID is only known once
            // INSERT_REPORT returns and the model is rebuilt from the reply. Name and description
            // are trimmed, so " Ventas " is stored and compared as "Ventas".
            SgReportModel lReportModel = new SgReportModel( 0 );

            lReportModel.Name        = lReportWizardForm.WizardControl.NameWizardPage.NameTextBox.Text.Trim();
            lReportModel.Description = lReportWizardForm.WizardControl.NameWizardPage.DescriptionTextArea.Text.Trim();

            // AutoUpdate starts true and stays true in request mode. The folder and report book
            // branches below overwrite it from the access level.
            lReportModel.AutoUpdate 				= true;
            lReportModel.Type                       = lReportWizardForm.WizardControl.ConfigWizardPage.ReportType;
            lReportModel.DataSourceType             = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceType;
            lReportModel.DataSourceID               = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceID;
            lReportModel.DataSourceReportID         = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceReportID;
            // Every report created by this class gets the same default frame: at the origin, 700
            // wide, 300 high and docked at the bottom.
            lReportModel.Left                       = 0;
            lReportModel.Top                        = 0;
            lReportModel.Width                      = 700;
            lReportModel.Height                     = 300;
            lReportModel.DockPosition               = DxDockablePosition.Bottom;
            // A single DateTime.Now reading feeds both the creation and the last-change stamps, so
            // a new report has identical creation and change values. SgDateTimeTools turns the
            // reading into the separate integer date and time fields that the model stores.
            DateTime lCurrentTime = DateTime.Now;
            lReportModel.CreationDate      = SgDateTimeTools.ToIntDate( lCurrentTime );
            lReportModel.CreationTime      = SgDateTimeTools.ToIntTime( lCurrentTime );
            lReportModel.LastChangeDate    = SgDateTimeTools.ToIntDate( lCurrentTime );
            lReportModel.LastChangeTime    = SgDateTimeTools.ToIntTime( lCurrentTime );

            // The creator is the session user. The duplicate-book check below and the ownership
            // checks in the open, delete and properties handlers compare against this value.
            lReportModel.CreationUserID			= SgClApplication.Application.SessionModel.UserID;

            // Parameters collected on the wizard's parameter page are copied key by key into the
            // report's Parameters. An empty table adds nothing.
            Hashtable lParams = lReportWizardForm.WizardControl.ParamsWizardPage.Parameters;
            foreach( string lKey in lParams.Keys ) 
            {
                lReportModel.Parameters.Add( lKey , lParams[ lKey ] );
            }
          
            // The destination is resolved in one of three cases. Request mode uses the wizard's
            // directory page. An SgFolderModel gets a new book created inside it. Any other aData
            // is cast to SgReportBookModel and used directly, so an aData of another type throws
            // at that cast.
            if( lRequestReport ) 
            {
                // When the user picked a folder but no existing report book, a private report book
                // named after the report is created first, and the report is placed inside it.
                if( lReportWizardForm.WizardControl.DirectoryWizardPage.SelectedReportBook == null ) 
                {
                    SgReportBookModel lReportBookModel2 = new SgReportBookModel( 0 );

                    lReportBookModel2.FolderID = lReportWizardForm.WizardControl.DirectoryWizardPage.SelectedFolder.ID;
                    lReportBookModel2.AccessLevel = SgAccessLevel.PRIVATE;

                    lReportBookModel2.Name = lReportModel.Name;
                    lReportBookModel2.Description = lReportModel.Description;

                    lReportBookModel2.CreationDate      = lReportModel.CreationDate;
                    lReportBookModel2.CreationTime      = lReportModel.CreationTime;
                    lReportBookModel2.LastChangeDate    = lReportModel.LastChangeDate;
                    lReportBookModel2.LastChangeTime    = lReportModel.LastChangeTime;
                    lReportBookModel2.LastChangeTime    = lReportModel.LastChangeTime;
                    lReportBookModel2.CreationUserID    = lReportModel.CreationUserID;

                    // The book's code text is the fixed prefix, the name, "@", the folder ID and
                    // the access level's text, with nothing between the last two. For name Ventas
                    // in folder 12, the text after the prefix reads Ventas@12 followed directly by
                    // the level. The result of EncryptText is stored as Code.
                    string lText = "MINEVAN@" +
                                    lReportBookModel2.Name + "@" +
                                    lReportBookModel2.FolderID + "" +
                                    lReportBookModel2.AccessLevel;

                    lReportBookModel2.Code = SgCryptographyTools.EncryptText( lText );
                    // Before inserting, the local books of the same folder and access level are
                    // scanned. A book with the same name by the same creator shows a message and
                    // returns null, so neither the book nor the report is created. A book with the
                    // same name by another user does not block the insert.
                    foreach( SgReportBookModel lReportBookModelX in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID( lReportBookModel2.FolderID, lReportBookModel2.AccessLevel ) )
                    {
                        if( (lReportBookModel2.Name.Equals( lReportBookModelX.Name )) && ((lReportBookModel2.CreationUserID == lReportBookModelX.CreationUserID) )  )
                        {
                            MessageBox.Show( "No se puede crear el libro de reportes con el nombre de "+lReportBookModelX.Name+".\n por lo que no se creará el libro de reportes y tampoco el reporte", "Error al crear el libro de reportes", MessageBoxButtons.OK  );
                            return null;
                        }
                    }

                    // INSERT_REPORT_BOOK sends the model, and the root element of the reply
                    // document is parsed into a fresh model. Only that rebuilt model carries the
                    // server-assigned ID that the report must reference.
                    XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK , lReportBookModel2, true  );
                    lReportBookModel2 = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                    // Define the report's reference to the new report book
                    lReportModel.ReportBookID = lReportBookModel2.ID;
                } 
                else 
                {
                    // Define the report's reference to the new report book
                    lReportModel.ReportBookID = lReportWizardForm.WizardControl.DirectoryWizardPage.SelectedReportBook.ID;
                }

            } 
            else if( aData is SgFolderModel ) 
            {
                // Starting from a folder, a report book named after the report is created inside
                // it. The book takes the folder's own access level instead of the fixed private
                // level used in request mode. The code text and the duplicate rule are the same as
                // in request mode.
                SgReportBookModel lReportBookModel2 = null;
                lReportBookModel2 = new SgReportBookModel( 0 );
                lReportBookModel2.FolderID = ((SgFolderModel)aData).ID;
                lReportBookModel2.AccessLevel = ((SgFolderModel)aData).AccessLevel;
                lReportBookModel2.Name = lReportModel.Name;
                lReportBookModel2.Description = lReportModel.Description;
                lReportBookModel2.CreationDate = lReportModel.CreationDate;
                lReportBookModel2.CreationTime = lReportModel.CreationTime;
                lReportBookModel2.LastChangeDate = lReportModel.LastChangeDate;
                lReportBookModel2.LastChangeTime = lReportModel.LastChangeTime;
                lReportBookModel2.LastChangeTime = lReportModel.LastChangeTime;
                lReportBookModel2.CreationUserID = lReportModel.CreationUserID;
                string lText = "MINEVAN@" +
                                lReportBookModel2.Name + "@" +
                                lReportBookModel2.FolderID + "" +
                                lReportBookModel2.AccessLevel;

                lReportBookModel2.Code = SgCryptographyTools.EncryptText( lText );

                 foreach( SgReportBookModel lReportBookModel2X in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(  lReportBookModel2.FolderID , lReportBookModel2.AccessLevel ) )
                {
                    if( (lReportBookModel2.Name.Equals( lReportBookModel2X.Name )) && ((lReportBookModel2.CreationUserID == lReportBookModel2X.CreationUserID) )  )
                    {
                        MessageBox.Show( "No se puede crear el libro de reportes con el nombre de "+lReportBookModel2X.Name+".\n por lo que no se creará el libro de reportes y tampoco el reporte", "Error al crear el libro de reportes", MessageBoxButtons.OK  );
                        return null;
                    }
                }

				// As in request mode, the reply supplies the ID of the new book.
				XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK , lReportBookModel2 , true );
                lReportBookModel2 = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                // The report inherits the new book's access level. AutoUpdate is true only when
                // that level is SgAccessLevel.MINEVAN and false for every other level.
                lReportModel.ReportBookID   =   lReportBookModel2.ID;
                lReportModel.AccessLevel    =   lReportBookModel2.AccessLevel;
                if( lReportModel.AccessLevel == SgAccessLevel.MINEVAN )

                {
                    lReportModel.AutoUpdate = true;
                }else{
                    lReportModel.AutoUpdate = false;
                }
                
            } 
            else 
            {
                // The remaining case treats aData as the target report book. The report copies the
                // book's ID and access level, and AutoUpdate follows the same rule as in the
                // folder branch.
                lReportModel.ReportBookID   =   ((SgReportBookModel)aData).ID;
                lReportModel.AccessLevel    =    ((SgReportBookModel)aData).AccessLevel;
                if( lReportModel.AccessLevel == SgAccessLevel.MINEVAN )
                {
                    lReportModel.AutoUpdate = true;
                }else{
                    lReportModel.AutoUpdate = false;
                }
            }
  
            // Report names must be unique within the destination book, whoever created the other
            // report. string.Equals compares exactly and is case-sensitive, so "Ventas" and
            // "ventas" can coexist in one book.
            foreach( SgReportModel lReportModel2 in SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID( lReportModel.ReportBookID ) )
            {
                if( lReportModel2.Name.Equals( lReportModel.Name ) )
                {
                    MessageBox.Show( "No se puede crear el reporte con el nombre de "+lReportModel.Name+". Ya existe un reporte con el mismo\nnombre. Especifique otro nombre de reporte", "Error al crear el reporte", MessageBoxButtons.OK  );
                    return null;
                }
            }

            // The report's code text is the prefix, the name and the report type joined by "@",
            // and it is then encrypted. Unlike the book's code, it contains no folder or access
            // level.
            string lText2 = "MINEVAN@" +
                lReportModel.Name + "@" +
                lReportModel.Type;

            lReportModel.Code = SgCryptographyTools.EncryptText( lText2 );
            // After INSERT_REPORT, the model is rebuilt from the reply, so the model that is
            // opened and returned carries the stored ID. ExecuteOpenAction then opens its book and
            // selects it.
            XmlDocument lXmlDocument2 = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT , lReportModel, true );
            lReportModel = new SgReportModel( lXmlDocument2.DocumentElement, null );
            
            ExecuteOpenAction( aSource, lReportModel );
            return lReportModel;
        }
        /// <summary>
        /// Follows the same flow as ExecuteNewReportAction, but always in request mode. No book or
        /// cube is preselected, so the wizard's directory page decides where the report goes.
        /// </summary>
        protected override object ExecuteNewReport2Action( object aSource, object aData ) 
        {
            bool lRequestReport =  true;

            SgReportBookModel lReportBookModel = null;

            SgClReportWizardForm lReportWizardForm = new SgClReportWizardForm( lReportBookModel, lRequestReport );

            lReportWizardForm.ShowDialog();
            
            if( !( lReportWizardForm.OkPressed ) ) 
            {
                return null;
            }
            
            SgReportModel lReportModel = new SgReportModel( 0 );

            lReportModel.Name        = lReportWizardForm.WizardControl.NameWizardPage.NameTextBox.Text.Trim();
            lReportModel.Description = lReportWizardForm.WizardControl.NameWizardPage.DescriptionTextArea.Text.Trim();

            // Unlike ExecuteNewReportAction, this path assigns neither AutoUpdate nor AccessLevel,
            // so both keep whatever SgReportModel(0) gives them.
            lReportModel.Type                       = lReportWizardForm.WizardControl.ConfigWizardPage.ReportType;
            lReportModel.DataSourceType             = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceType;
            lReportModel.DataSourceID               = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceID;
            lReportModel.DataSourceReportID         = lReportWizardForm.WizardControl.DataSourceWizardPage.DataSourceReportID;
            lReportModel.Left                       = 0;
            lReportModel.Top                        = 0;
            lReportModel.Width                      = 700;
            lReportModel.Height                     = 300;
            lReportModel.DockPosition               = DxDockablePosition.Bottom;
            DateTime lCurrentTime = DateTime.Now;
            lReportModel.CreationDate      = SgDateTimeTools.ToIntDate( lCurrentTime );
            lReportModel.CreationTime      = SgDateTimeTools.ToIntTime( lCurrentTime );
            lReportModel.LastChangeDate    = SgDateTimeTools.ToIntDate( lCurrentTime );
            lReportModel.LastChangeTime    = SgDateTimeTools.ToIntTime( lCurrentTime );

            lReportModel.CreationUserID			= SgClApplication.Application.SessionModel.UserID;

            // The wizard's parameters are copied key by key, as in ExecuteNewReportAction.
            Hashtable lParams = lReportWizardForm.WizardControl.ParamsWizardPage.Parameters;
            foreach( string lKey in lParams.Keys ) 
            {
                lReportModel.Parameters.Add( lKey , lParams[ lKey ] );
            }
          
            // lRequestReport is set to true above, so the destination always comes from the
            // directory page. A chosen book is used directly; otherwise a private book named after
            // the report is created in the chosen folder.
            if( lRequestReport ) 
            {
                if( lReportWizardForm.WizardControl.DirectoryWizardPage.SelectedReportBook == null ) 
                {
                    SgReportBookModel lReportBookModel2 = new SgReportBookModel( 0 );

                    lReportBookModel2.FolderID = lReportWizardForm.WizardControl.DirectoryWizardPage.SelectedFolder.ID;
                    lReportBookModel2.AccessLevel = SgAccessLevel.PRIVATE;

                    lReportBookModel2.Name = lReportModel.Name;
                    lReportBookModel2.Description = lReportModel.Description;

                    lReportBookModel2.CreationDate      = lReportModel.CreationDate;
                    lReportBookModel2.CreationTime      = lReportModel.CreationTime;
                    lReportBookModel2.LastChangeDate    = lReportModel.LastChangeDate;
                    lReportBookModel2.LastChangeTime    = lReportModel.LastChangeTime;
                    lReportBookModel2.LastChangeTime    = lReportModel.LastChangeTime;
                    lReportBookModel2.CreationUserID    = lReportModel.CreationUserID;

                    string lText = "MINEVAN@" +
                                    lReportBookModel2.Name + "@" +
                                    lReportBookModel2.FolderID + "" +
                                    lReportBookModel2.AccessLevel;

                    lReportBookModel2.Code = SgCryptographyTools.EncryptText( lText );
                    // Applies the same duplicate rule as the other creation path: a book with the
                    // same name by the same user in that folder and level cancels everything with
                    // null.
                    foreach( SgReportBookModel lReportBookModelX in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID( lReportBookModel2.FolderID, lReportBookModel2.AccessLevel ) )
                    {
                        if( (lReportBookModel2.Name.Equals( lReportBookModelX.Name )) && ((lReportBookModel2.CreationUserID == lReportBookModelX.CreationUserID) )  )
                        {
                            MessageBox.Show( "No se puede crear el libro de reportes con el nombre de "+lReportBookModelX.Name+".\n por lo que no se creará el libro de reportes y tampoco el reporte", "Error al crear el libro de reportes", MessageBoxButtons.OK  );
                            return null;
                        }
                    }

                    XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK , lReportBookModel2, true  );
                    lReportBookModel2 = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                    // Define the report's reference to the new report book
                    lReportModel.ReportBookID = lReportBookModel2.ID;
                } 
                else 
                {
                    // Define the report's reference to the new report book
                    lReportModel.ReportBookID = lReportWizardForm.WizardControl.DirectoryWizardPage.SelectedReportBook.ID;
                }

            } 
            else if( aData is SgFolderModel ) 
            {
                SgReportBookModel lReportBookModel2 = null;
                lReportBookModel2 = new SgReportBookModel( 0 );
                lReportBookModel2.FolderID = ((SgFolderModel)aData).ID;
                lReportBookModel2.AccessLevel = ((SgFolderModel)aData).AccessLevel;
                lReportBookModel2.Name = lReportModel.Name;
                lReportBookModel2.Description = lReportModel.Description;
                lReportBookModel2.CreationDate = lReportModel.CreationDate;
                lReportBookModel2.CreationTime = lReportModel.CreationTime;
                lReportBookModel2.LastChangeDate = lReportModel.LastChangeDate;
                lReportBookModel2.LastChangeTime = lReportModel.LastChangeTime;
                lReportBookModel2.LastChangeTime = lReportModel.LastChangeTime;
                lReportBookModel2.CreationUserID = lReportModel.CreationUserID;
                string lText = "MINEVAN@" +
                                lReportBookModel2.Name + "@" +
                                lReportBookModel2.FolderID + "" +
                                lReportBookModel2.AccessLevel;

                lReportBookModel2.Code = SgCryptographyTools.EncryptText( lText );

                 foreach( SgReportBookModel lReportBookModel2X in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(  lReportBookModel2.FolderID , lReportBookModel2.AccessLevel ) )
                {
                    if( (lReportBookModel2.Name.Equals( lReportBookModel2X.Name )) && ((lReportBookModel2.CreationUserID == lReportBookModel2X.CreationUserID) )  )
                    {
                        MessageBox.Show( "No se puede crear el libro de reportes con el nombre de "+lReportBookModel2X.Name+".\n por lo que no se creará el libro de reportes y tampoco el reporte", "Error al crear el libro de reportes", MessageBoxButtons.OK  );
                        return null;
                    }
                }

				XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK , lReportBookModel2 , true );
                lReportBookModel2 = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                lReportModel.ReportBookID   =   lReportBookModel2.ID;
                
                
            } 
            else 
            {
                lReportModel.ReportBookID   =   ((SgReportBookModel)aData).ID;
            }
  
            // The report name must be unique within the chosen book. An exact match shows a
            // message and returns null before INSERT_REPORT is sent.
            foreach( SgReportModel lReportModel2 in SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID( lReportModel.ReportBookID ) )
            {
                if( lReportModel2.Name.Equals( lReportModel.Name ) )
                {
                    MessageBox.Show( "No se puede crear el reporte con el nombre de "+lReportModel.Name+". Ya existe un reporte con el mismo\nnombre. Especifique otro nombre de reporte", "Error al crear el reporte", MessageBoxButtons.OK  );
                    return null;
                }
            }

            string lText2 = "MINEVAN@" +
                lReportModel.Name + "@" +
                lReportModel.Type;

            lReportModel.Code = SgCryptographyTools.EncryptText( lText2 );
            // The report is inserted, rebuilt from the reply so that it has its stored ID, opened
            // and returned.
            XmlDocument lXmlDocument2 = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT , lReportModel, true );
            lReportModel = new SgReportModel( lXmlDocument2.DocumentElement, null );
            
            ExecuteOpenAction( aSource, lReportModel );
            return lReportModel;
        }

		/**
		 * Perform the action.
		 */
		protected override object ExecuteOpenAction( object aSource , object aData ) 
		{
			// The wait cursor is reset in finally, so it is restored after the permission refusal,
			// after an exception and after a successful open alike.
			try 
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.WaitCursor;

				// aData must be an SgReportModel. Its book is looked up in the local book manager
				// by ReportBookID.
				SgReportModel lReportModel = (SgReportModel) aData;
				SgReportBookModel lReportBookModel = (SgReportBookModel) (SgMainModel.MainModel.ReportBookModelManager.GetModelByID( lReportModel.ReportBookID ));
		
				// Only the creator can open a private report. Any other user sees a message and
				// gets null. Reports at other access levels open for every user.
				if( lReportModel.CreationUserID != SgClApplication.Application.SessionModel.UserID && ( lReportModel.AccessLevel == SgAccessLevel.PRIVATE ) )
				{
					MessageBox.Show(	SgClApplication.Application.MainForm , 
						"No tiene permisos necesarios para abrir este reporte\nPorque es de otro usuario" , 
						"Avertencia" , 
						MessageBoxButtons.OK , 
						MessageBoxIcon.Error	);
					return null;
				}

				// Opening the book is delegated to the OPEN_REPORT_BOOK action. The report is
				// selected only when that action returns non-null and the main form's selected tab
				// is a report book page. The method returns true even when the book action
				// returned null.
				if( SgClApplication.Application.ActionController.GetActionByName( SgActionName.OPEN_REPORT_BOOK ).Execute( aSource , lReportBookModel ) != null ) 
				{
					SgClMainForm lMainForm = SgClApplication.Application.MainForm;
					SgClMainIDETabPage lTabPagex = (SgClMainIDETabPage) lMainForm.MainIDETabControl.SelectedTab;
					if( lTabPagex is SgClReportBookIDETabPage ) 
					{
						SgClReportBookIDETabPage lTabPage = (SgClReportBookIDETabPage) lTabPagex;
						lTabPage.SelectReport( lReportModel );
					} 
				}

				return true;
			}
			finally
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
			}
		    
		}

		/**
		 * Perform the action.
		 */
        protected override object ExecuteUpdateAction( object aSource, object aData ) 
        {
            // aData must be the report panel being saved, not a model. The panel's model and its
            // OwcXmlData supply what is stored.
            SgClReportPanel lReportPanel = (SgClReportPanel) aData;
            SgReportModel lReportModel = lReportPanel.ReportModel;

            // Reports fed by another report are not saved here, and the method returns null for
            // them. Only reports with their own data source are handled.
            if( lReportModel.DataSourceType != SgReportDataSourceType.REPORT ) 
            {
                SgClExternalSaveDialog lDialog;

                SgFolderModel lReportFolder;
                string lReportName;

                // A report at SgAccessLevel.MINEVAN level is not updated in place. The user
                // chooses public (UNSECURE) or private storage, and the whole open report book is
                // copied there under the session user. Reports at other levels are updated in
                // place in the else branch.
                if( lReportModel.AccessLevel == SgAccessLevel.MINEVAN ) 
                {
                    lDialog = new SgClExternalSaveDialog();
                    lDialog.ShowDialog();

                    lReportFolder = null;
                    lReportName = "";

                    // A save dialog level other than UNSECURE or PRIVATE, or a cancelled folder
                    // form, ends the action with null before anything is sent.
                    SgAccessLevel lReportLevel = lDialog.Level;
                    switch( lReportLevel ) 
                    {
                        case SgAccessLevel.UNSECURE:
                            SgClSelectPublicReportBookFolderForm lPublicReportForm = new SgClSelectPublicReportBookFolderForm( lReportModel.Name );
                            lPublicReportForm.ViewConserveCopy = false;
                            lPublicReportForm.ShowDialog();

                            if( lPublicReportForm.OkPressed == false ) return null;
                            lReportFolder = (SgFolderModel) lPublicReportForm.ReportFolderTreeView.SelectedNode.Tag;
                            // An empty name in the folder form falls back to the report's current
                            // name; leaving it blank for report Ventas names the copy Ventas. This
                            // name becomes both the new book's name and the saved report's name in
                            // the copy.
                            lReportName = lPublicReportForm.ReportBookName == "" ? lReportModel.Name : lPublicReportForm.ReportBookName;
                            break;

                        case SgAccessLevel.PRIVATE:
                            SgClSelectPrivateReportBookFolderForm lPrivateReportForm = new SgClSelectPrivateReportBookFolderForm( lReportModel.Name );
                            lPrivateReportForm.ShowDialog();

                            if( lPrivateReportForm.OkPressed == false ) return null;
                            lReportFolder = (SgFolderModel) lPrivateReportForm.ReportBookFolderTreeView.SelectedNode.Tag;
                            lReportName = lPrivateReportForm.ReportBookName == "" ? lReportModel.Name : lPrivateReportForm.ReportBookName;
                            break;
                        default:
                            return null;
                    }

                    // Get the current report book's information
                    SgReportBookModel lReportBookModel = (SgReportBookModel) ((SgReportBookModel) SgMainModel.MainModel.ReportBookModelManager.GetModelByID( lReportModel.ReportBookID )).Clone();
                    // Get the current report book's page's information
                    IList lReportModels = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID( lReportBookModel.ID );

                    // Changed the name and folder for the new copy
                    DateTime lRightNow = DateTime.Now;
                    // The copy starts as a clone of the current book, so any field not reset here
                    // carries over. Folder, name, level and creator are replaced, and the creator
                    // becomes the session user.
                    lReportBookModel.FolderID = lReportFolder.ID;
                    lReportBookModel.Name = lReportName;
                    lReportBookModel.AccessLevel = lDialog.Level;
                    lReportBookModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                    // Only a public copy gets a publication date, set to now. A private copy gets
                    // DateTime.MinValue.
                    lReportBookModel.PublicationDate = lDialog.Level == SgAccessLevel.UNSECURE ? lRightNow : DateTime.MinValue;
                    lReportBookModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                    lReportBookModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                    lReportBookModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                    lReportBookModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );

                    // In this copy path the book code puts "@" between the folder ID and the
                    // level. For name Ventas in folder 12, the text after the prefix is Ventas@12@
                    // followed by the level.
                    string lText = "MINEVAN@" +
                                    lReportBookModel.Name + "@" +
                                    lReportBookModel.FolderID + "@" +
                                    lReportBookModel.AccessLevel;

                    lReportBookModel.Code = SgCryptographyTools.EncryptText( lText );
                    // When a folder was chosen, this assignment repeats the earlier value.
                    // ReportStyle is read from the selected tab, which must be a report book page
                    // or the cast throws.
                    lReportBookModel.FolderID = lReportFolder == null ? 0 : lReportFolder.ID;
                    lReportBookModel.ReportStyle = ((SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab).ReportBookModel.ReportStyle;

                    // Model clones
                    ArrayList lReportModelArray = new ArrayList( ((SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab).ReportPanelArrayList.Count );
                    // Every panel of the selected tab is cloned, not only the one being saved, so
                    // the copy holds the whole book. Each clone gets a fresh code from its name
                    // and type and the session user as creator. The clone whose ID matches the
                    // saved report is renamed to the chosen name.
                    foreach( SgClReportPanel lReportPanelX in ((SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab).ReportPanelArrayList ) 
                    {
                        SgReportModel lReportModelX = (SgReportModel) lReportPanelX.ReportModel.Clone();

                        lText = "MINEVAN@" +
                                lReportModelX.Name + "@" +
                                lReportModelX.Type;

                        lReportModelX.Code = SgCryptographyTools.EncryptText( lText );
                        lReportModelX.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                        if( lReportModel.ID == lReportModelX.ID ) 
                        {
                            lReportModelX.Name = lReportName;
                        }

                        // Clones with their own data source take their panel's current OwcXmlData.
                        // Their frame is read from the container of lReportPanel, the panel being
                        // saved, when that container is a DxContainedForm.
                        if( lReportModelX.DataSourceType != SgReportDataSourceType.REPORT ) 
                        {
                            lReportModelX.OwcXmlData = lReportPanelX.OwcXmlData;

                            if( lReportPanel.Parent is DxContainedForm ) 
                            {
                                DxContainedForm lReportContainer = (DxContainedForm) lReportPanel.Parent;
                                lReportModelX.Width = lReportContainer.Width;
                                lReportModelX.Height = lReportContainer.Height;
                                lReportModelX.Top = lReportContainer.Top;
                                lReportModelX.Left = lReportContainer.Left;
                            }
                        }

                        lReportModelArray.Add( lReportModelX );
                    }

                    // The request payload is one serializable list: the book first, then the
                    // report clones in panel order.
                    DxXmlSerializableArrayList lReportModelCloneArray = new DxXmlSerializableArrayList();

                    lReportModelCloneArray.Add( lReportBookModel );
                    foreach( SgReportModel lReportModelX in lReportModelArray ) 
                    {
                        lReportModelCloneArray.Add( lReportModelX );
                    }

                    XmlDocument lXmlDocument = null;

                    // The chosen level selects the server action: UNSECURE sends
                    // INSERT_REPORT_BOOK_PUBLIC, and PRIVATE sends INSERT_REPORT_BOOK_PRIVATE.
                    if( lReportLevel == SgAccessLevel.UNSECURE ) 
                    {
                        lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK_PUBLIC, lReportModelCloneArray, true );
                    } 
                    else 
                    {
                        lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK_PRIVATE, lReportModelCloneArray, true );
                    }

                    // Only the book is rebuilt from the reply. Its ID is the key used to find the
                    // copied reports as they arrive locally.
                    SgReportBookModel lNewReportBookModel = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                    //////////////////////////////////////
                    // Wait until the new report appears

                    SgClModelManager lClModelManager = (SgClModelManager) SgMainModel.MainModel.ReportBookModelManager;
                    // Both managers are cast to their client implementations. The casts throw if
                    // the main model holds other manager types.
                    SgClReportModelManager lClReportModelManager = (SgClReportModelManager) SgMainModel.MainModel.ReportModelManager;

                    // The local report manager is polled once a second on the calling thread until
                    // it lists at least as many reports under the new book ID as were sent. With
                    // three panels, the loop sleeps until three reports appear. It keeps polling
                    // until that count is reached.
                    while( lClReportModelManager.GetReportsByReportBookID( lNewReportBookModel.ID ).Count < lReportModelArray.Count ) 
                    {
                        Thread.Sleep( 1000 );
                    }

                    SgReportModel lReportModelNew = null;
                    // The saved report is found in the copy by the chosen name together with the
                    // original report's type. The first match wins. If nothing matches, the new
                    // book is opened without selecting a report.
                    foreach( SgReportModel lReportModelX in lClReportModelManager.GetReportsByReportBookID( lNewReportBookModel.ID ) ) 
                    {
                        if( ( lReportModelX.Name == lReportName ) && ( lReportModelX.Type == lReportModel.Type ) ) 
                        {
                            lReportModelNew = lReportModelX;
                            break;
                        }
                    }

                    //////////////////////////////////////
                    
                    // Select the report book
                    SgClApplication.Application.CancelReportSaving = true;
                    // CancelReportSaving is set true only for the EXPLORER_SELECT_REPORT_BOOK call
                    // and cleared right after it.
                    SgClApplication.Application.ActionController.ExecuteAction( aSource, SgActionName.EXPLORER_SELECT_REPORT_BOOK, lReportBookModel );
                    SgClApplication.Application.CancelReportSaving = false;

                    if( lReportModelNew != null ) 
                    {
                        ExecuteOpenAction( aSource, lReportModelNew );
                    } 
                    else 
                    {
                        // Obtain the new report book
                        SgReportBookModel lReportBookModelNew = (SgReportBookModel) lClModelManager.GetModelByID( lNewReportBookModel.ID );
                        // The book is taken from the local manager by the new ID, so the opened
                        // model is the locally held one rather than the reply's copy.
                        SgClApplication.Application.ActionController.ExecuteAction( aSource, SgActionName.OPEN_REPORT_BOOK, lReportBookModelNew );
                    }

                } 
                else 
                {
                    // For an in-place update, the panel's OwcXmlData and, when it is hosted in a
                    // DxContainedForm, the container's size and position are written into the
                    // panel's own model. The local model therefore changes even when nothing is
                    // sent.
                    lReportModel.OwcXmlData = lReportPanel.OwcXmlData;

                    if( lReportPanel.Parent is DxContainedForm ) 
                    {
                        DxContainedForm lReportContainer = (DxContainedForm) lReportPanel.Parent;
                        lReportModel.Width = lReportContainer.Width;
                        lReportModel.Height = lReportContainer.Height;
                        lReportModel.Top = lReportContainer.Top;
                        lReportModel.Left = lReportContainer.Left;
                    }

                    // When the application works offline, the UPDATE_REPORT call is skipped, but
                    // the updated model is still returned.
                    bool offline = SgClApplication.Application.WorkingOffline;
                    if (!offline)
                    {
                        SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UPDATE_REPORT, lReportModel, true);
                    }
                }

                // Both paths return the panel's original model. The copy path does not return the
                // new copy.
                return lReportModel;
            }  

            return null;
        }

		/**
		 * Perform the action.
		 */
        protected override object ExecuteDeleteAction( object aSource, object aData ) 
        {
            // aData must be an SgReportModel.
            SgReportModel lReportModel = (SgReportModel) aData;

            // Applies the same ownership rule as opening: another user's private report cannot be
            // deleted, and the method returns null after the message.
            if( lReportModel.CreationUserID != SgClApplication.Application.SessionModel.UserID && ( lReportModel.AccessLevel == SgAccessLevel.PRIVATE ) ) 
            {
                MessageBox.Show(	SgClApplication.Application.MainForm , 
                    "No puede borrar el reporte " + lReportModel.Name + "\nPorque es de otro usuario" , 
                    "Avertencia" , 
                    MessageBoxButtons.OK , 
                    MessageBoxIcon.Error	);
                return null;
            }

            // A Yes/No question follows. Any answer other than Yes, including closing the box,
            // cancels with null.
            DialogResult lResult = MessageBox.Show(	SgClApplication.Application.MainForm , 
                "¿Está seguro de que desea eliminar el reporte seleccionada?" , 
                "Pregunta" , 
                MessageBoxButtons.YesNo , 
                MessageBoxIcon.Question	);
            if( lResult != DialogResult.Yes )
            {
                return null;
            }

            SgMainModel lMainModel = (SgMainModel) SgClApplication.Application.MainModel;
            ISgReportModelManager lReportModelManager = lMainModel.ReportModelManager;
            // Every local report whose DataSourceReportID equals this report's ID is collected,
            // one line each beginning "Reporte: ". With dependants Ventas gráfico and Resumen, the
            // list has two lines. Only direct dependants are found, and this method removes none
            // of them itself.
            IList lReportModelArray = lReportModelManager.GetModels();
            string lSubReportsString = "";
            foreach( SgReportModel lReportModelX in lReportModelArray ) 
            {
                if( lReportModelX.DataSourceReportID == lReportModel.ID ) 
                {
                    lSubReportsString += "Reporte: " + lReportModelX.Name + "\n";
                }
            }

            bool lOk = true;
            // The second confirmation only appears when dependants exist. OK keeps lOk true;
            // Cancel makes the method return null.
            if( !lSubReportsString.Equals( "" ) ) 
            {
                if( DialogResult.OK == MessageBox.Show(	"Los siguientes reportes serán borrados:\n" + lSubReportsString , 
                    "Confirmación del borrado" , 
                    MessageBoxButtons.OKCancel , 
                    MessageBoxIcon.Warning	,
                    MessageBoxDefaultButton.Button1 ) ) 
                {
                    lOk = true;
                } 
                else 
                {
                    lOk = false;
                }
            }
            if( lOk == false ) 
            {
                return null;
            }

            // The report is removed from the open tab before the server delete. Any exception
            // there, including a failed cast of the selected tab, is ignored, so the delete
            // request is still sent.
            try 
            {
                SgClMainForm lMainForm = SgClApplication.Application.MainForm;
                SgClMainIDETabPage lTabPagex = (SgClMainIDETabPage) lMainForm.MainIDETabControl.SelectedTab;
                if( lTabPagex is SgClReportBookIDETabPage ) 
                {
                    SgClReportBookIDETabPage lTabPage = (SgClReportBookIDETabPage) lTabPagex;
                    lTabPage.RemoveReport( lReportModel, false );
                } 
            } 
            catch( Exception ) 
            {
            }
            // The reply document is not read. The deleted model is returned to the caller.
            XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.DELETE_REPORT, lReportModel, true );

            return lReportModel;
        }

		/**
		 * Perform the action.
		 */
        protected override object ExecutePropertiesAction( object aSource, object aData ) 
        {
            // When the action starts from a menu item whose Tag is a report and no data was
            // passed, the tag becomes aData. If aSource is not an SgClPMenuItem, the cast throws
            // and the catch leaves aData as it was.
            try {
                if ( ((SgClPMenuItem)aSource).Tag is SgReportModel  && aData == null )
                {
                    aData = ((SgClPMenuItem)aSource).Tag;
                }
            } catch (Exception) { }

            // From here on aData must be an SgReportModel, since it is cast to one.
            SgClReportPropertiesForm lReportPropertiesForm = new SgClReportPropertiesForm( (SgReportModel) aData );

            SgReportModel lReportModelX = (SgReportModel) aData;
            // For SgAccessLevel.MINEVAN reports, the name, description, format flag, data-source
            // fields and parameters tab are disabled. This happens unless the settings entry under
            // that level's name holds the text true.
            if (lReportModelX.AccessLevel == SgAccessLevel.MINEVAN 
                && SgClApplication.Application.SettingsManager["Minevan"] != "true")
            {
                lReportPropertiesForm.ReportGeneralTabPage.NameTextBox.Enabled = false;
                lReportPropertiesForm.ReportGeneralTabPage.DescriptionTextArea.Enabled = false;
                lReportPropertiesForm.ReportGeneralTabPage.UseInternalFormatCheckBox.Enabled = false;

                lReportPropertiesForm.ReportParametersTabPage.DataSourcePropertiesPanel.DisableObjects();
                lReportPropertiesForm.ReportParamsTabPage.Enabled = false;

            }


            lReportPropertiesForm.ShowDialog();

            if( !(lReportPropertiesForm.OkPressed ) ) 
            {
                return null;
            }

            // A new model is built instead of editing aData, so aData stays intact for the Equals
            // comparison and the checks below. ID and ReportBookID come from aData, and the frame
            // is reset to 700 by 300 at the origin.
            SgReportModel lReportModel = new SgReportModel( 0 );
            lReportModel.ID = ((SgReportModel) aData).ID;
            lReportModel.ReportBookID = ((SgReportModel) aData).ReportBookID;

            lReportModel.Name = lReportPropertiesForm.ReportGeneralTabPage.Name;
            lReportModel.Description = lReportPropertiesForm.ReportGeneralTabPage.Description;

            lReportModel.Type = lReportPropertiesForm.ReportParametersTabPage.ReportType;
            lReportModel.DataSourceType			    = lReportPropertiesForm.ReportParametersTabPage.DataSourceType;
            lReportModel.DataSourceID				= lReportPropertiesForm.ReportParametersTabPage.DataSourceID;
            lReportModel.DataSourceReportID			= lReportPropertiesForm.ReportParametersTabPage.DataSourceReportID;

            lReportModel.Left				        = 0;
            lReportModel.Top				        = 0;
            lReportModel.Width				        = 700;
            lReportModel.Height				        = 300;

            // OwcXmlData is taken from the panel when aData is a report panel with its own data
            // source. Otherwise it is copied from aData.
            if( aData is SgClReportPanel ) 
            {
                SgClReportPanel lReportPanel = (SgClReportPanel) aData;
                SgReportModel lPanelReportModel = lReportPanel.ReportModel;

                if( lPanelReportModel.DataSourceType != SgReportDataSourceType.REPORT ) 
                {

                    lReportModel.OwcXmlData = lReportPanel.OwcXmlData;

                    if( ((SgReportModel) aData).Name != lReportModel.Name ) 
                    {
                        lReportModel.OwcXmlData.Replace( ((SgReportModel) aData).Name, lReportModel.Name );
                    }
                }
            } 
            else 
            {
                lReportModel.OwcXmlData = ((SgReportModel) aData).OwcXmlData;

                if( ((SgReportModel) aData).Name != lReportModel.Name ) 
                {
                    lReportModel.OwcXmlData.Replace( ((SgReportModel) aData).Name, lReportModel.Name );
                }
            }

            lReportModel.DockPosition       = DxDockablePosition.Bottom;

            // The creation stamps and the creator are kept from aData. Only the last-change date
            // and time are set to now.
            DateTime lCurrentTime = DateTime.Now;
            lReportModel.CreationDate      = ((SgReportModel) aData).CreationDate;
            lReportModel.CreationTime      = ((SgReportModel) aData).CreationTime;
            lReportModel.LastChangeDate    = SgDateTimeTools.ToIntDate( lCurrentTime );
            lReportModel.LastChangeTime    = SgDateTimeTools.ToIntTime( lCurrentTime );
            lReportModel.CreationUserID    = ((SgReportModel) aData).CreationUserID;

            // Access level, auto-update and internal format come from the general tab, so this
            // dialog can change a report's access level.
            lReportModel.AccessLevel	    = lReportPropertiesForm.ReportGeneralTabPage.AccessLevel;
            lReportModel.AutoUpdate		    = lReportPropertiesForm.ReportGeneralTabPage.AutoUpdate;
            lReportModel.UseInternalFormat  = lReportPropertiesForm.ReportGeneralTabPage.UseInternalFormat;

            // The existing Code is decrypted and encrypted again, so renaming a report keeps its
            // old code text. A fresh text is built from the new name and type only when decryption
            // throws.
            string lText2 = "";
            try 
            {
                lText2 = SgCryptographyTools.DecryptText( ((SgReportModel) aData).Code );
            }
            catch( Exception ) 
            {
                lText2 = "MINEVAN@" +
                    lReportModel.Name + "@" +
                    lReportModel.Type;
            }
            lReportModel.Code = SgCryptographyTools.EncryptText( lText2 );


            // The parameters from the parameters tab are added key by key to the new model.
            Hashtable lParams = lReportPropertiesForm.ReportParamsTabPage.Parameters;
            foreach( string lKey in lParams.Keys ) 
            {
                lReportModel.Parameters.Add( lKey, lParams[ lKey ] );
            }

            // Do not persist if nothing is changed
            if( ((SgReportModel)aData).Equals( lReportModel ) ) 
            {
                return null;
            }
            
            // Edits to another user's report are refused when either the old or the new level is
            // private. A non-owner can therefore neither edit a private report nor make a report
            // private. This check runs only after the dialog has been confirmed.
            if( lReportModel.CreationUserID != SgClApplication.Application.SessionModel.UserID && ( lReportModel.AccessLevel == SgAccessLevel.PRIVATE || ((SgReportModel) aData).AccessLevel == SgAccessLevel.PRIVATE ) ) 
            {
                MessageBox.Show(	SgClApplication.Application.MainForm , 
                    "Las modificaciones no se realizarán sobre el reporte\nPorque es de otro usuario" , 
                    "Avertencia" , 
                    MessageBoxButtons.OK , 
                    MessageBoxIcon.Error	);
                return null;
            }


            // Rename check: another report in the same book with exactly the same name blocks the
            // save. The report itself is skipped by comparing IDs.
            foreach( SgReportModel lReportModel2 in SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID( lReportModel.ReportBookID ) )
            {
                if( (lReportModel2.Name.Equals(lReportModel.Name)) && ( lReportModel2.ID != lReportModel.ID ) )
                {
                    MessageBox.Show( "No se puede cambiar el nombre a "+lReportModel.Name+". Ya existe un reporte con el mismo\nnombre. Especifique otro nombre de reporte", "Error al cambiar el nombre de un reporte", MessageBoxButtons.OK  );
                    return null;
                }
            }

            // SAVE_AS_REPORT sends the model, and the stored version is rebuilt from the reply and
            // returned.
            XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.SAVE_AS_REPORT , lReportModel, true  );
            lReportModel = new SgReportModel( lXmlDocument.DocumentElement, null );

            return lReportModel;
        }

        #region Ejecutar Reporte
        //Client report format: Tabed (pestaña), Cascade (ventanas), Tile (horaizontal)

        protected override object ExecuteClientReportTabbedAction( object aSource, object aData ) 
        {
            // The layout handlers work on the main form's selected tab, which must be a report
            // book page. The style is written to the book model first, so it is recorded even when
            // the panel stays unchanged. If the tabbed panel is already shown, the method returns
            // null; otherwise the panel is switched and the new panel is returned.
            SgClReportBookIDETabPage lReportBookTabPage = (SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
            Control lReportBookPanel = lReportBookTabPage.ReportBookPanel;
            lReportBookTabPage.ReportBookModel.ReportStyle = SgReportStyle.TABBED;

            if( lReportBookPanel is SgClTabbedReportBookPanel ) 
            {
                return null;
            }

            lReportBookTabPage.SwitchReportBookPanel( SgReportStyle.TABBED );

            return lReportBookTabPage.ReportBookPanel;
        }

        /// <summary>
        /// Unlike the tabbed handler, this one acts when the cascade panel is already shown but the
        /// stored style was different. It then cascades the windows again instead of returning
        /// null; a stored style of TILE on a cascade panel, for example, triggers Cascade().
        /// </summary>
        protected override object ExecuteClientReportCascadeAction( object aSource, object aData ) 
        {
            SgClReportBookIDETabPage lReportBookTabPage = (SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
            Control lReportBookPanel = lReportBookTabPage.ReportBookPanel;
            // The previous style is read before it is overwritten, because the decision below
            // depends on it.
            SgReportStyle lCastReportFormat = lReportBookTabPage.ReportBookModel.ReportStyle;
            lReportBookTabPage.ReportBookModel.ReportStyle = SgReportStyle.CASCADE;

            if( lReportBookPanel is SgClCascadeReportBookPanel ) 
            {
                if( lCastReportFormat == SgReportStyle.CASCADE ) 
                {
                    return null;
                }
                SgClCascadeReportBookPanel lCascadeReportPanel = (SgClCascadeReportBookPanel) lReportBookTabPage.ReportBookPanel;
                // The windows are rearranged in place, and the same panel is returned below.
                lCascadeReportPanel.FormContainerPanel.Cascade();

            } 
            else 
            {
                lReportBookTabPage.SwitchReportBookPanel( SgReportStyle.CASCADE );
            }

            return lReportBookTabPage.ReportBookPanel;
        }

        /// <summary>
        /// Mirrors the cascade handler for the tile layout. When the tile panel is already present
        /// but the stored style was not TILE, it calls TileHorizontally instead of switching
        /// panels.
        /// </summary>
        protected override object ExecuteClientReportTileAction( object aSource, object aData ) 
        {
            SgClReportBookIDETabPage lReportBookTabPage = (SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
            Control lReportBookPanel = lReportBookTabPage.ReportBookPanel;
            SgReportStyle lCastReportFormat = lReportBookTabPage.ReportBookModel.ReportStyle;
            lReportBookTabPage.ReportBookModel.ReportStyle = SgReportStyle.TILE;

            if( lReportBookPanel is SgClTileReportBookPanel ) 
            {
                if( lCastReportFormat == SgReportStyle.TILE ) 
                {
                    return null;
                }
                SgClTileReportBookPanel lTileReportPanel = (SgClTileReportBookPanel) lReportBookTabPage.ReportBookPanel;
                lTileReportPanel.FormContainerPanel.TileHorizontally();

            } 
            else 
            {
                lReportBookTabPage.SwitchReportBookPanel( SgReportStyle.TILE );
            }

            return lReportBookTabPage.ReportBookPanel;
        }
        #endregion

        /// <summary>
        /// Creates a chart report that is fed by an existing report. For SgAccessLevel.MINEVAN
        /// reports, the open book is first copied to a public or private folder as in
        /// ExecuteUpdateAction, and the chart is attached to the copied report. Other reports get
        /// the chart in their own book. The chart model is then passed to the
        /// CLIENT_CREATE_INDEPENDENT_CHART action, and the method always returns null.
        /// </summary>
        protected override object ExecuteClientCreateChart( object aSource, object aData ) 
        {
            DialogResult lResult = MessageBox.Show(	SgClApplication.Application.MainForm , 
                "¿Está seguro de que desea crear gráfico asociado a este reporte?" , 
                "Pregunta" , 
                MessageBoxButtons.YesNo , 
                MessageBoxIcon.Question	);
            if( lResult != DialogResult.Yes ) 
            {
                return null;
            }

            // aData must be an SgReportModel. The selected tab must be a report book page, and its
            // selected panel's container gives the frame used for the cloned reports.
            SgReportModel lReport = (SgReportModel) aData;

            SgClReportBookIDETabPage lTabPage = (SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
            SgClReportPanel lReportPanel = lTabPage.SelectedReportPanel;

            // Only the SgAccessLevel.MINEVAN branch asks for a save level and folder. As
            // elsewhere, any level other than UNSECURE or PRIVATE, or a cancelled folder form,
            // returns null.
            if( lReport.AccessLevel == SgAccessLevel.MINEVAN ) 
            {
                SgClExternalSaveDialog lDialog = new SgClExternalSaveDialog();
                lDialog.ShowDialog();

                SgFolderModel lReportFolder = null;
                string lReportName = "";

                SgAccessLevel lReportLevel = lDialog.Level;
                switch( lReportLevel ) 
                {
                    case SgAccessLevel.UNSECURE:
                        SgClSelectPublicReportBookFolderForm lPublicReportForm = new SgClSelectPublicReportBookFolderForm( lReport.Name );
                        lPublicReportForm.ViewConserveCopy = false;
                        lPublicReportForm.ShowDialog();

                        if( lPublicReportForm.OkPressed == false ) return null;
                        lReportFolder = (SgFolderModel) lPublicReportForm.ReportFolderTreeView.SelectedNode.Tag;
                        lReportName = lPublicReportForm.ReportBookName == "" ? lReport.Name : lPublicReportForm.ReportBookName;
                        break;

                    case SgAccessLevel.PRIVATE:
                        SgClSelectPrivateReportBookFolderForm lPrivateReportForm = new SgClSelectPrivateReportBookFolderForm( lReport.Name );
                        lPrivateReportForm.ShowDialog();

                        if( lPrivateReportForm.OkPressed == false ) return null;
                        lReportFolder = (SgFolderModel) lPrivateReportForm.ReportBookFolderTreeView.SelectedNode.Tag;
                        lReportName = lPrivateReportForm.ReportBookName == "" ? lReport.Name : lPrivateReportForm.ReportBookName;
                        break;
                    default:
                        return null;
                }

                // Get the current report book's information
                SgReportBookModel lReportBookModel = (SgReportBookModel) ((SgReportBookModel) SgMainModel.MainModel.ReportBookModelManager.GetModelByID( lReport.ReportBookID )).Clone();
                // Get the current report book's page's information
                IList lReportModels = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID( lReportBookModel.ID );

                // Changed the name and folder for the new copy
                DateTime lRightNow = DateTime.Now;
                // The book copy is prepared exactly as in ExecuteUpdateAction: new folder, name,
                // level, creator, publication date for public copies, fresh stamps and a code with
                // "@" before the level.
                lReportBookModel.FolderID = lReportFolder.ID;
                lReportBookModel.Name = lReportName;
                lReportBookModel.AccessLevel = lDialog.Level;
                lReportBookModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                lReportBookModel.PublicationDate = lDialog.Level == SgAccessLevel.UNSECURE ? lRightNow : DateTime.MinValue;
                lReportBookModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                lReportBookModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                lReportBookModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                lReportBookModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );

                string lText = "MINEVAN@" +
                                lReportBookModel.Name + "@" +
                                lReportBookModel.FolderID + "@" +
                                lReportBookModel.AccessLevel;

                lReportBookModel.Code = SgCryptographyTools.EncryptText( lText );
                lReportBookModel.FolderID = lReportFolder == null ? 0 : lReportFolder.ID;
                lReportBookModel.ReportStyle = lTabPage.ReportBookModel.ReportStyle;

                // Model clones
                ArrayList lReportModelArray = new ArrayList( lTabPage.ReportPanelArrayList.Count );
                // All panels of the tab are cloned, and the clone of the source report is renamed
                // to the chosen name, so the copied book mirrors the open one.
                foreach( SgClReportPanel lReportPanelX in lTabPage.ReportPanelArrayList ) 
                {
                    SgReportModel lReportModelX = (SgReportModel) lReportPanelX.ReportModel.Clone();

                    lText = "MINEVAN@" +
                            lReportModelX.Name + "@" +
                            lReportModelX.Type;

                    lReportModelX.Code = SgCryptographyTools.EncryptText( lText );
                    lReportModelX.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                    if( lReport.ID == lReportModelX.ID ) 
                    {
                        lReportModelX.Name = lReportName;
                    }

                    if( lReportModelX.DataSourceType != SgReportDataSourceType.REPORT ) 
                    {
                        lReportModelX.OwcXmlData = lReportPanelX.OwcXmlData;

                        if( lReportPanel.Parent is DxContainedForm ) 
                        {
                            DxContainedForm lReportContainer = (DxContainedForm) lReportPanel.Parent;
                            lReportModelX.Width = lReportContainer.Width;
                            lReportModelX.Height = lReportContainer.Height;
                            lReportModelX.Top = lReportContainer.Top;
                            lReportModelX.Left = lReportContainer.Left;
                        }
                    }

                    lReportModelArray.Add( lReportModelX );
                }

                DxXmlSerializableArrayList lReportModelCloneArray = new DxXmlSerializableArrayList();

                lReportModelCloneArray.Add( lReportBookModel );
                foreach( SgReportModel lReportModelX in lReportModelArray ) 
                {
                    lReportModelCloneArray.Add( lReportModelX );
                }

                XmlDocument lXmlDocument = null;

                if( lReportLevel == SgAccessLevel.UNSECURE ) 
                {
                    // The payload of book plus clones goes to the public or private insert action
                    // according to the chosen level.
                    lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK_PUBLIC, lReportModelCloneArray, true );
                } 
                else 
                {
                    lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK_PRIVATE, lReportModelCloneArray, true );
                }

                SgReportBookModel lNewReportBookModel = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                //////////////////////////////////////
                // Wait until the new report appears

                SgClModelManager lClModelManager = (SgClModelManager) SgMainModel.MainModel.ReportBookModelManager;
                SgClReportModelManager lClReportModelManager = (SgClReportModelManager) SgMainModel.MainModel.ReportModelManager;

                // The method polls once a second until every cloned report is listed locally under
                // the new book ID. It then looks up the copied source report by name and type.
                while( lClReportModelManager.GetReportsByReportBookID( lNewReportBookModel.ID ).Count < lReportModelArray.Count ) 
                {
                    Thread.Sleep( 1000 );
                }

                SgReportModel lReportModelNew = null;
                foreach( SgReportModel lReportModelX in lClReportModelManager.GetReportsByReportBookID( lNewReportBookModel.ID ) ) 
                {
                    if( ( lReportModelX.Name == lReportName ) && ( lReportModelX.Type == lReport.Type ) ) 
                    {
                        lReportModelNew = lReportModelX;
                        break;
                    }
                }

                //////////////////////////////////////

                // Select the report book

                SgClApplication.Application.CancelReportSaving = true;
                // CancelReportSaving is set only around the explorer selection of the book, as in
                // ExecuteUpdateAction.
                SgClApplication.Application.ActionController.ExecuteAction( aSource, SgActionName.EXPLORER_SELECT_REPORT_BOOK, lReportBookModel );
                SgClApplication.Application.CancelReportSaving = false;

                if( lReportModelNew != null ) 
                {
                    // The chart is only created when the copied report was found. It takes the
                    // copy's book and ID, so it is fed by the copy rather than by the original
                    // report.
                    ExecuteOpenAction( aSource, lReportModelNew );

                    // Create the chart report

                    SgReportModel lNewChartReportModel = new SgReportModel( 0 );

                    lNewChartReportModel.ReportBookID = lReportModelNew.ReportBookID;
                    // The chart's name appends " gráfico" to the report's name, so Ventas becomes
                    // "Ventas gráfico". Its data source is the report itself: REPORT type,
                    // DataSourceID 0 and DataSourceReportID set to the source report's ID.
                    lNewChartReportModel.Name = lReportModelNew.Name + " gráfico";
                    lNewChartReportModel.Description = "Gráfico asociado al reporte \"" + lReportModelNew.Name + "\"";
                    lNewChartReportModel.Type = SgReportType.CHART;

                    lNewChartReportModel.DataSourceType = SgReportDataSourceType.REPORT;
                    lNewChartReportModel.DataSourceID = 0;
                    lNewChartReportModel.DataSourceReportID = lReportModelNew.ID;

                    lNewChartReportModel.Left = 0;
                    lNewChartReportModel.Top = 0;
                    lNewChartReportModel.Width = 700;
                    lNewChartReportModel.Height = 300;
                    lNewChartReportModel.DockPosition = DxDockablePosition.Bottom;

                    lRightNow = DateTime.Now;
                    lNewChartReportModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                    lNewChartReportModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                    lNewChartReportModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                    lNewChartReportModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );
                    lNewChartReportModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                    lText = "MINEVAN@" +
                    lNewChartReportModel.Name + "@" +
                    lNewChartReportModel.Type;

                    lNewChartReportModel.Code = SgCryptographyTools.EncryptText( lText );
                    // The chart takes the level chosen in the save dialog, not the original
                    // report's level.
                    lNewChartReportModel.AccessLevel = lReportLevel;

                    XmlDocument lResultingXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT, lNewChartReportModel, true );
                    lNewChartReportModel = new SgReportModel( lResultingXmlDocument.DocumentElement, null );

                    // Wait until the creation is completed
                    while( !lClReportModelManager.ContainsModelByID( lNewChartReportModel.ID ) ) 
                    {
                        // The method polls once a second until the local report manager holds the
                        // new chart's ID before handing the chart on.
                        Thread.Sleep( 1000 );
                    }

                    // The chart model is passed to whichever action is registered under
                    // CLIENT_CREATE_INDEPENDENT_CHART.
                    IDxAction lOpenChartReportAction = SgClApplication.Application.ActionController.GetActionByName( SgActionName.CLIENT_CREATE_INDEPENDENT_CHART );
                    lOpenChartReportAction.Execute( aSource, lNewChartReportModel );
                } 
                else 
                {
                    // Obtain the new report book
                    SgReportBookModel lReportBookModelNew = (SgReportBookModel) lClModelManager.GetModelByID( lNewReportBookModel.ID );
                    // If the copied source report was not found, no chart is created and only the
                    // new book is opened.
                    SgClApplication.Application.ActionController.ExecuteAction( aSource, SgActionName.OPEN_REPORT_BOOK, lReportBookModelNew );
                }
            } 
            else 
            {
                // For reports at other levels, the chart is inserted directly into the source
                // report's own book with the source report's access level. It is handed on without
                // waiting for it to appear locally.
                SgReportModel lNewReportModel = new SgReportModel( 0 );

                lNewReportModel.ReportBookID = lReport.ReportBookID;
                lNewReportModel.Name = lReport.Name + " gráfico";
                lNewReportModel.Description = "Gráfico asociado al reporte \"" + lReport.Name + "\"";
                lNewReportModel.Type = SgReportType.CHART;

                lNewReportModel.DataSourceType = SgReportDataSourceType.REPORT;
                lNewReportModel.DataSourceID = 0;
                lNewReportModel.DataSourceReportID = lReport.ID;

                lNewReportModel.Left = 0;
                lNewReportModel.Top = 0;
                lNewReportModel.Width = 700;
                lNewReportModel.Height = 300;
                lNewReportModel.DockPosition = DxDockablePosition.Bottom;

                DateTime lRightNow = DateTime.Now;
                lNewReportModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                lNewReportModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                lNewReportModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                lNewReportModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );
                lNewReportModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                string lText = "MINEVAN@" +
                lNewReportModel.Name + "@" +
                lNewReportModel.Type;

                lNewReportModel.Code = SgCryptographyTools.EncryptText( lText );
                lNewReportModel.AccessLevel = lReport.AccessLevel;

                XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT, lNewReportModel, true );
                lNewReportModel = new SgReportModel( lXmlDocument.DocumentElement, null );

                IDxAction lOpenChartReportAction = SgClApplication.Application.ActionController.GetActionByName( SgActionName.CLIENT_CREATE_INDEPENDENT_CHART );
                lOpenChartReportAction.Execute( aSource, lNewReportModel );
            }
            return null;
        }

        /// <summary>
        /// Creates a chart that uses the source report's query data source directly instead of
        /// being linked to the report. For SgAccessLevel.MINEVAN reports, the book-copy and polling
        /// path matches ExecuteClientCreateChart; other reports get the chart in their own book.
        /// The method always returns null.
        /// </summary>
        protected override object ExecuteClientCreateIndependentChart( object aSource, object aData ) 
        {
            DialogResult lResult = MessageBox.Show(	SgClApplication.Application.MainForm , 
                "¿Está seguro de que desea crear gráfico independiente a este reporte?" , 
                "Pregunta" , 
                MessageBoxButtons.YesNo , 
                MessageBoxIcon.Question	);
            if( lResult != DialogResult.Yes ) 
            {
                return null;
            }

            // The method pauses 200 ms after the confirmation before any further work.
            Thread.Sleep( 200 );

            // aData must be an SgReportModel.
            SgReportModel lReport = (SgReportModel) aData;

            if( lReport.AccessLevel == SgAccessLevel.MINEVAN ) 
            {
                // The selected tab is only read in the SgAccessLevel.MINEVAN branch, where its
                // panels are cloned and its selected panel's container supplies the frame.
                SgClReportBookIDETabPage lTabPage = (SgClReportBookIDETabPage) SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
                SgClReportPanel lReportPanel = lTabPage.SelectedReportPanel;

                SgClExternalSaveDialog lDialog = new SgClExternalSaveDialog();
                lDialog.ShowDialog();

                SgFolderModel lReportFolder = null;
                string lReportName = "";

                SgAccessLevel lReportLevel = lDialog.Level;
                switch( lReportLevel ) 
                {
                    case SgAccessLevel.UNSECURE:
                        SgClSelectPublicReportBookFolderForm lPublicReportForm = new SgClSelectPublicReportBookFolderForm( lReport.Name );
                        lPublicReportForm.ViewConserveCopy = false;
                        lPublicReportForm.ShowDialog();

                        if( lPublicReportForm.OkPressed == false ) return null;
                        lReportFolder = (SgFolderModel) lPublicReportForm.ReportFolderTreeView.SelectedNode.Tag;
                        lReportName = lPublicReportForm.ReportBookName == "" ? lReport.Name : lPublicReportForm.ReportBookName;
                        break;

                    case SgAccessLevel.PRIVATE:
                        SgClSelectPrivateReportBookFolderForm lPrivateReportForm = new SgClSelectPrivateReportBookFolderForm( lReport.Name );
                        lPrivateReportForm.ShowDialog();

                        if( lPrivateReportForm.OkPressed == false ) return null;
                        lReportFolder = (SgFolderModel) lPrivateReportForm.ReportBookFolderTreeView.SelectedNode.Tag;
                        lReportName = lPrivateReportForm.ReportBookName == "" ? lReport.Name : lPrivateReportForm.ReportBookName;
                        break;
                    default:
                        return null;
                }

                // Get the current report book's information
                SgReportBookModel lReportBookModel = (SgReportBookModel) ((SgReportBookModel) SgMainModel.MainModel.ReportBookModelManager.GetModelByID( lReport.ReportBookID )).Clone();
                // Get the current report book's page's information
                IList lReportModels = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID( lReportBookModel.ID );

                // Changed the name and folder for the new copy
                DateTime lRightNow = DateTime.Now;
                // The copy of the book is built as in the other copy paths: chosen folder and
                // name, chosen level, session user as creator, and a fresh code and stamps.
                lReportBookModel.FolderID = lReportFolder.ID;
                lReportBookModel.Name = lReportName;
                lReportBookModel.AccessLevel = lDialog.Level;
                lReportBookModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                lReportBookModel.PublicationDate = lDialog.Level == SgAccessLevel.UNSECURE ? lRightNow : DateTime.MinValue;
                lReportBookModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                lReportBookModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                lReportBookModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                lReportBookModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );

                string lText = "MINEVAN@" +
                                lReportBookModel.Name + "@" +
                                lReportBookModel.FolderID + "@" +
                                lReportBookModel.AccessLevel;

                lReportBookModel.Code = SgCryptographyTools.EncryptText( lText );
                lReportBookModel.FolderID = lReportFolder == null ? 0 : lReportFolder.ID;
                lReportBookModel.ReportStyle = lTabPage.ReportBookModel.ReportStyle;

                // Model clones

                ArrayList lReportModelArray = new ArrayList( lTabPage.ReportPanelArrayList.Count );
                // Every panel of the tab is cloned for the copy. The clone of the source report
                // receives the chosen name, so the lookup after polling can find it.
                foreach( SgClReportPanel lReportPanelX in lTabPage.ReportPanelArrayList ) 
                {
                    SgReportModel lReportModelX = (SgReportModel) lReportPanelX.ReportModel.Clone();

                    lText = "MINEVAN@" +
                            lReportModelX.Name + "@" +
                            lReportModelX.Type;

                    lReportModelX.Code = SgCryptographyTools.EncryptText( lText );
                    lReportModelX.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                    if( lReport.ID == lReportModelX.ID ) 
                    {
                        lReportModelX.Name = lReportName;
                    }

                    if( lReportModelX.DataSourceType != SgReportDataSourceType.REPORT ) 
                    {
                        lReportModelX.OwcXmlData = lReportPanelX.OwcXmlData;

                        if( lReportPanel.Parent is DxContainedForm ) 
                        {
                            DxContainedForm lReportContainer = (DxContainedForm) lReportPanel.Parent;
                            lReportModelX.Width = lReportContainer.Width;
                            lReportModelX.Height = lReportContainer.Height;
                            lReportModelX.Top = lReportContainer.Top;
                            lReportModelX.Left = lReportContainer.Left;
                        }
                    }

                    lReportModelArray.Add( lReportModelX );
                }

                DxXmlSerializableArrayList lReportModelCloneArray = new DxXmlSerializableArrayList();

                lReportModelCloneArray.Add( lReportBookModel );
                foreach( SgReportModel lReportModelX in lReportModelArray ) 
                {
                    lReportModelCloneArray.Add( lReportModelX );
                }

                XmlDocument lXmlDocument = null;

                if( lReportLevel == SgAccessLevel.UNSECURE ) 
                {
                    lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK_PUBLIC, lReportModelCloneArray, true );
                } 
                else 
                {
                    lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT_BOOK_PRIVATE, lReportModelCloneArray, true );
                }

                SgReportBookModel lNewReportBookModel = new SgReportBookModel( lXmlDocument.DocumentElement, null );

                //////////////////////////////////////
                // Wait until the new report appears

                SgClModelManager lClModelManager = (SgClModelManager) SgMainModel.MainModel.ReportBookModelManager;
                SgClReportModelManager lClReportModelManager = (SgClReportModelManager) SgMainModel.MainModel.ReportModelManager;

                // The method polls once a second until all cloned reports are listed locally under
                // the new book, then picks the copied source report by name and type.
                while( lClReportModelManager.GetReportsByReportBookID( lNewReportBookModel.ID ).Count < lReportModelArray.Count ) 
                {
                    Thread.Sleep( 1000 );
                }

                SgReportModel lReportModelNew = null;
                foreach( SgReportModel lReportModelX in lClReportModelManager.GetReportsByReportBookID( lNewReportBookModel.ID ) ) 
                {
                    if( ( lReportModelX.Name == lReportName ) && ( lReportModelX.Type == lReport.Type ) ) 
                    {
                        lReportModelNew = lReportModelX;
                        break;
                    }
                }

                //////////////////////////////////////

                // Select the report book

                SgClApplication.Application.CancelReportSaving = true;
                SgClApplication.Application.ActionController.ExecuteAction( aSource, SgActionName.EXPLORER_SELECT_REPORT_BOOK, lReportBookModel );
                SgClApplication.Application.CancelReportSaving = false;

                if( lReportModelNew != null ) 
                {
                    // The copied report is opened, and the chart is built from it only when the
                    // lookup succeeded.
                    ExecuteOpenAction( aSource, lReportModelNew );

                    // Create the chart report

                    SgReportModel lNewChartReportModel = new SgReportModel( 0 );

                    lNewChartReportModel.ReportBookID = lReportModelNew.ReportBookID;
                    lNewChartReportModel.Name = lReportModelNew.Name + " gráfico";
                    lNewChartReportModel.Description = "Gráfico independiente del reporte \"" + lReport.Name + "\"";
                    lNewChartReportModel.Type = SgReportType.CHART;

                    // The chart is not linked to any report: it has QUERY type, the source
                    // report's DataSourceID and DataSourceReportID 0.
                    lNewChartReportModel.DataSourceType = SgReportDataSourceType.QUERY;
                    lNewChartReportModel.DataSourceID = lReport.DataSourceID;
                    lNewChartReportModel.DataSourceReportID = 0;

                    lNewChartReportModel.Left = 0;
                    lNewChartReportModel.Top = 0;
                    lNewChartReportModel.Width = 700;
                    lNewChartReportModel.Height = 300;
                    lNewChartReportModel.DockPosition = DxDockablePosition.Bottom;

                    lRightNow = DateTime.Now;
                    lNewChartReportModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                    lNewChartReportModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                    lNewChartReportModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                    lNewChartReportModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );
                    lNewChartReportModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;

                    lText = "MINEVAN@" +
                    lNewChartReportModel.Name + "@" +
                    lNewChartReportModel.Type;

                    lNewChartReportModel.Code = SgCryptographyTools.EncryptText( lText );
                    // The chart takes the level chosen in the save dialog.
                    lNewChartReportModel.AccessLevel = lReportLevel;

                    XmlDocument lResultingXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT, lNewChartReportModel, true );
                    lNewChartReportModel = new SgReportModel( lResultingXmlDocument.DocumentElement, null );

                    // Wait until the creation is completed
                    while( !lClReportModelManager.ContainsModelByID( lNewChartReportModel.ID ) ) 
                    {
                        // The method polls until the chart's ID is held locally, then passes the
                        // chart to the CLIENT_CREATE_INDEPENDENT_CHART action.
                        Thread.Sleep( 1000 );
                    }

                    IDxAction lOpenChartReportAction = SgClApplication.Application.ActionController.GetActionByName( SgActionName.CLIENT_CREATE_INDEPENDENT_CHART );
                    lOpenChartReportAction.Execute( aSource, lNewChartReportModel );
                } 
                else 
                {
                    // Obtain the new report book
                    SgReportBookModel lReportBookModelNew = (SgReportBookModel) lClModelManager.GetModelByID( lNewReportBookModel.ID );
                    SgClApplication.Application.ActionController.ExecuteAction( aSource, SgActionName.OPEN_REPORT_BOOK, lReportBookModelNew );
                }
            } 
            else 
            {
                // For reports at other levels, the independent chart goes straight into the source
                // report's book with the source report's access level.
                SgReportModel lNewReportModel = new SgReportModel( 0 );

                lNewReportModel.ReportBookID = lReport.ReportBookID;
                lNewReportModel.Name = lReport.Name + " gráfico";
                lNewReportModel.Description = "Gráfico independiente del reporte \"" + lReport.Name + "\"";
                lNewReportModel.Type = SgReportType.CHART;

                lNewReportModel.DataSourceType = SgReportDataSourceType.QUERY;
                lNewReportModel.DataSourceID = lReport.DataSourceID;
                lNewReportModel.DataSourceReportID = 0;

                lNewReportModel.Left = 0;
                lNewReportModel.Top = 0;
                lNewReportModel.Width = 700;
                lNewReportModel.Height = 300;
                lNewReportModel.DockPosition = DxDockablePosition.Bottom;

                DateTime lRightNow = DateTime.Now;
                lNewReportModel.CreationDate = SgDateTimeTools.ToIntDate( lRightNow );
                lNewReportModel.CreationTime = SgDateTimeTools.ToIntTime( lRightNow );
                lNewReportModel.LastChangeDate = SgDateTimeTools.ToIntDate( lRightNow );
                lNewReportModel.LastChangeTime = SgDateTimeTools.ToIntTime( lRightNow );
                lNewReportModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;
                lNewReportModel.AccessLevel = lReport.AccessLevel;

                XmlDocument lXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction( SgActionName.INSERT_REPORT, lNewReportModel, true );
                lNewReportModel = new SgReportModel( lXmlDocument.DocumentElement, null );

                IDxAction lOpenChartReportAction = SgClApplication.Application.ActionController.GetActionByName( SgActionName.CLIENT_CREATE_INDEPENDENT_CHART );
                lOpenChartReportAction.Execute( aSource, lNewReportModel );
            }
            return null;
        }

        /**
         * Peform the action.
         */
        protected override object ExecuteReportCubeInfo( object aSource, object aData ) 
        {
            // Only a report with a QUERY data source leads to a cube. Its data source is looked up
            // by DataSourceID, and the cube by that data source's CubeID, before the cube is shown
            // in a modal description form. Reports of other types show nothing.
            if( aData is SgReportModel ) 
            {
                SgReportModel lReportModel = (SgReportModel) aData;
                if( lReportModel.DataSourceType == SgReportDataSourceType.QUERY ) 
                {
                    SgDataSourceModel lDataSourceModel = (SgDataSourceModel) SgMainModel.MainModel.DataSourceModelManager.GetModelByID( lReportModel.DataSourceID );
                    SgCubeModel lCubeModel = (SgCubeModel) SgMainModel.MainModel.CubeModelManager.GetModelByID( lDataSourceModel.CubeID );

                    SgClCubeDescriptionForm lCubeDescriptionForm = new SgClCubeDescriptionForm( lCubeModel );
                    lCubeDescriptionForm.ShowDialog();
                }
            } 
            else if( ( aSource is DxButton ) && ( ((DxButton) aSource).Tag is SgCubeModel ) ) 
            {
                SgClCubeDescriptionForm lCubeDescriptionForm = new SgClCubeDescriptionForm( (SgCubeModel) ((DxButton) aSource).Tag );
                lCubeDescriptionForm.ShowDialog();
            }
            return null;
        }
    }
}
