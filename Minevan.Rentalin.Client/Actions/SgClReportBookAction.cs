/*
 * Client-side handlers for report book actions: create, open, close, delete, publish, clone, edit
 * properties, record the layout style, and export or import books as files. Each handler receives
 * the action source and a data object, usually collects input through modal dialogs and message
 * boxes, and checks it against the local model managers reached through SgMainModel.MainModel.
 * Most handlers then send the change to the server through CommunicationManager.ExecuteAction.
 * Publish and clone turn the server's XML reply into a book model and pass it to ExecuteOpen, so
 * the result appears as a tab in the main form. Export and import share one file format: a
 * serialized SgClMainModelCopy, written either as plain XML (.xmlrep) or zipped (.dxrep). A null
 * return marks a cancelled or refused action in most handlers.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;

using Minevan.Core.UI;
using Minevan.Core.Data;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.Data;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.Actions
{
    /// <summary>
    /// clase para el manejo de acciones del libro de reportes del lado cliente de RENTALIN
    /// </summary>
    public class SgClReportBookAction: SgReportBookAction
    {
        public SgClReportBookAction(SgActionName aActionName): base(aActionName)
        {
        }

        /// <summary>
        /// ejecuta la accion de crear un nuevo libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto</returns>
        /// <date>2006-02-09</date>
        protected override object ExecuteNew(object aSource, object aData)
        {
            // aData must be the folder that will hold the new book. Its ID and access level become
            // the book's FolderID and AccessLevel, so the new book has the same visibility as the
            // folder.
            SgFolderModel pFolderModel = (SgFolderModel)aData;
			// One timestamp fills both the creation and the last-change fields, so the two pairs
			// start out identical.
			DateTime pDateTime = DateTime.Now;

			SgReportBookModel pReportBookModel = new SgReportBookModel(0);
			pReportBookModel.Name = "[Nuevo libro]";
			pReportBookModel.CreationDate = SgDateTimeTools.ToIntDate(pDateTime);
			pReportBookModel.CreationTime = SgDateTimeTools.ToIntTime(pDateTime);
			pReportBookModel.CreationUserID = SgClApplication.Application.SessionModel.UserID;
			pReportBookModel.LastChangeDate = SgDateTimeTools.ToIntDate(pDateTime);
			pReportBookModel.LastChangeTime = SgDateTimeTools.ToIntTime(pDateTime);
			pReportBookModel.AccessLevel = pFolderModel.AccessLevel;
			pReportBookModel.FolderID = pFolderModel.ID;
			// The default name gets a counter equal to the number of books in the same folder and
			// access level whose names start with "[Nuevo libro". For example, with "[Nuevo
			// libro]" and "[Nuevo libro 1]" present, vindex is 2 and the proposed name is "[Nuevo
			// libro 2]". The code counts matching names; it does not look at the highest suffix.
			int vindex = 0;

			foreach(SgReportBookModel vReportBookModelTest in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(pReportBookModel.FolderID, pReportBookModel.AccessLevel))
			{
				if(vReportBookModelTest.Name.StartsWith("[Nuevo libro"))
				{
					vindex++;
				}
			}
			if(vindex != 0)
			{
				pReportBookModel.Name = "[Nuevo libro " + vindex.ToString() + "]";
			}

			// The dialog shows the proposed model. Only the name and description are read back
			// from it, and cancelling returns null without contacting the server.
			SgClReportBookForm vReportBookForm = new SgClReportBookForm(SgActionName.ConfigureNewReportBook, pReportBookModel);
			vReportBookForm.ShowDialog();

			if(! vReportBookForm.OkPressed)
			{
				return null;
			}
			pReportBookModel.Name = vReportBookForm.GeneralTabPage.Name;
			pReportBookModel.Description = vReportBookForm.GeneralTabPage.Description;

			// A name must be unique per folder, access level and creator, so a book with the same
			// name made by another user in this folder does not block creation. string.Equals
			// makes the comparison case-sensitive.
			foreach(SgReportBookModel vReportBookModelTest in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(pReportBookModel.FolderID, pReportBookModel.AccessLevel))
			{
				if(pReportBookModel.Name.Equals(vReportBookModelTest.Name) && pReportBookModel.CreationUserID == vReportBookModelTest.CreationUserID)
				{
					MessageBox.Show("No se puede crear el libro de reportes con el nombre de " + vReportBookModelTest.Name + ". Ya existe un libro de reportes" + Environment.NewLine + "con el mismo nombre","Error al crear el libro de reportes",MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}

			// The Code encrypts the fixed prefix, the name, the folder ID and the access level,
			// joined by "@". For name "Ventas", folder 12 and Private, the text after the prefix
			// is "@Ventas@12@Private". ExecutePublish, ExecuteClone and ExecuteProperties build
			// the string the same way, so a format change must be made in all of them.
			string vCodeString = "MINEVAN@" + pReportBookModel.Name + "@" + pReportBookModel.FolderID + "@" + pReportBookModel.AccessLevel.ToString();
			pReportBookModel.Code = SgCryptographyTools.EncryptText(vCodeString);
			
			XmlDocument vResultXmlDocument = null;

			pReportBookModel.Name = vReportBookForm.GeneralTabPage.Name;
			pReportBookModel.Description =  vReportBookForm.GeneralTabPage.Description;
			Hashtable vHashtable = new Hashtable();

			foreach(string vParameterName in vHashtable.Keys)
			{
				pReportBookModel.Parameters.Add(vParameterName,vHashtable[vParameterName]);
			}

			// The server receives the finished model and its XML reply is parsed into a book
			// model. The method returns the folder model, not the new book.
			vResultXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewReportBook, pReportBookModel, true); 
			pReportBookModel = new SgReportBookModel(vResultXmlDocument.DocumentElement);

			return pFolderModel;
        }

        /// <summary>
        /// ejecuta la accion de abrir un  libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>true si el libro de reportes quedó abierto; NULL si no</returns>
        /// <date>2006-02-09</date>
        protected override object ExecuteOpen(object aSource, object aData)
        {
			// The finally block resets the cursor on every exit, including the permission refusal
			// and the early return for an already open book.
			try
			{
				SgClMainForm vMainForm = SgClApplication.Application.MainForm;
				// When the action comes from a control inside a modal dialog other than the main
				// form, that dialog is disposed and closed before the book is opened.
				if(aSource is IDxControl)
				{
					DxForm vContainerForm = ((IDxControl)aSource).ContainerForm;
					if(vContainerForm != vMainForm && vContainerForm.Modal)
					{
						vContainerForm.Dispose();
						vContainerForm.Close();
					}
				}
				SgClApplication.Application.MainForm.Cursor = Cursors.WaitCursor;

				SgReportBookModel vReportBookModel = (SgReportBookModel)aData;

				// Only the creator may open a private book. Books at any other access level pass
				// this check for every user.
				if(vReportBookModel.CreationUserID != SgClApplication.Application.SessionModel.UserID &&  vReportBookModel.AccessLevel == SgAccessLevel.Private)
				{

					MessageBox.Show(SgClApplication.Application.MainForm , "No tiene permisos necesarios para abrir este libro de reportes\nPorque es de otro usuario","Avertencia", MessageBoxButtons.OK,MessageBoxIcon.Error);
					return null;
				}

				// If a tab already shows a book with the same ID, that tab is selected and true is
				// returned. In that case nothing is refreshed and no access is recorded, so this
				// path never adds a second tab for one ID.
				ICollection vTabPages = SgClApplication.Application.MainForm.MainIDETabControl.TabPages;
				foreach(SgClMainIDETabPage vMainIDETabPage in vTabPages)
				{
					if(vMainIDETabPage is SgClReportBookIDETabPage)
					{
						SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)vMainIDETabPage;
						if(vReportBookIDETabPage.ReportBookModel.ID == vReportBookModel.ID)
						{
							SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab = vReportBookIDETabPage;
							return true;
						}
					}
				}
			
				// The tab page is built here but added to the tab control only after the version
				// check, so any warning appears before the book becomes visible.
				SgClReportBookIDETabPage pReportBookIDETabPage = new SgClReportBookIDETabPage(SgClApplication.Application.MainForm.MainIDETabControl,vReportBookModel);

				// When the OWCVersion setting is "9" and the book holds any chart report, one
				// warning is shown; the loop stops at the first chart. The book still opens.
				if(SgClApplication.Application.SettingsManager["OWCVersion"] == "9")
				{
					foreach(SgReportModel vReportModel in ((SgClMainModel)SgClApplication.Application.MainModel).ReportModelManager.GetReportsByReportBookID(vReportBookModel.ID))
					{
						if(vReportModel.Type == SgReportType.Chart)
						{
							MessageBox.Show("El siguiente reporte contiene gráficos, los cuales no están soportados debido a la versión de Office usada, por tanto no se verán." , "Office 2000" , MessageBoxButtons.OK , MessageBoxIcon.Warning , MessageBoxDefaultButton.Button1);
							break;
						}
					}
				}

                // After the page is added and its panel refreshed, the open is recorded for the
                // current user. Returning true lets callers tell a shown book apart from a refused
                // one, which returns null.
                SgClApplication.Application.MainForm.MainIDETabControl.TabPages.Add(pReportBookIDETabPage);
				pReportBookIDETabPage.RefreshReportBookPanel();

				int vSessionUserID = SgClApplication.Application.SessionModel.UserID;

				SgClApplication.Application.UserConfigurationManager.RegisterReportBookAccessForCurrentUser(vReportBookModel.ID);

				return true;	
			}
			finally
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
			}
        }

        /// <summary>
        /// ejecuta la accion de cerrar libro de reportes abierto
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto; NULL</returns>
        /// <date>2006-02-09</date>
        protected override object ExecuteClose(object aSource, object aData)
        {
            // Close only removes this model's tab page and never contacts the server; it always
            // returns null. ExecuteReportBookOfflineImport uses it to drop an open tab before it
            // updates the book's reports.
            SgReportBookModel vReportBookModel = (SgReportBookModel)aData;

            SgClMainForm vMainForm = SgClApplication.Application.MainForm;
            vMainForm.MainIDETabControl.RemoveReportBookModelTabPage(vReportBookModel);

            vMainForm.MainIDETabControl.GetTabPageByReportBookModel(vReportBookModel);
            return null;
        }

        /// <summary>
        /// ejecuta la accion para borrar libro de reporte
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>el libro de reportes borrado; NULL si no se borró</returns>
        /// <date>2006-02-09</date>
        protected override object ExecuteDelete(object aSource, object aData)
        {
            // Deletion follows the same ownership rule as opening: another user's private book is
            // refused before the confirmation is shown. Only an explicit Yes sends the delete. The
            // returned model tells success apart from refusal or cancel, which both return null.
            SgReportBookModel vReportBookModel = (SgReportBookModel)aData;

			if(vReportBookModel.CreationUserID != SgClApplication.Application.SessionModel.UserID &&  vReportBookModel.AccessLevel == SgAccessLevel.Private)
			{

				MessageBox.Show(SgClApplication.Application.MainForm , "No puede borrar el libro de reportes " + vReportBookModel.Name + "\nPorque es de otro usuario","Avertencia", MessageBoxButtons.OK,MessageBoxIcon.Error);
				return null;
			}
            DialogResult vResult = MessageBox.Show(SgClApplication.Application.MainForm, "¿Está seguro de que desea eliminar el libro de reporte seleccionado?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (vResult != DialogResult.Yes)
			{
				return null;
			}
           SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.DeleteReportBook, vReportBookModel, true); 
		   return vReportBookModel;
        }

        /// <summary>
        /// ejecuta la accion publicar el libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto ; NULL </returns>
        /// <date>2006-02-23</date>
        /// <summary>Publishing already offers to keep a private copy.</summary>
        protected override object ExecutePublishCopy(object aSource, object aData) { return ExecutePublish(aSource, aData); }

        /// <summary>
        /// Publishing moves a book, or the book of a given report, into a folder chosen in the
        /// public-folder dialog. Without a copy, the existing book is renamed and moved in place.
        /// With a copy, the server creates a new book and that book is then opened.
        /// ExecutePublishCopy calls this method, so the copy choice comes only from the dialog's
        /// ConserveCopy flag.
        /// </summary>
        protected override object ExecutePublish(object aSource, object aData)
        {
			SgReportBookModel vReportBookModel = null;
			SgReportModel vReportModel = null;
			if(aData == null)
			{
				return null;
			}

			// aData may be a report, in which case its book is looked up by ReportBookID, or the
			// book itself. A null aData returns null at once.
			if(aData is SgReportModel)
			{
				vReportModel = (SgReportModel)aData;
				vReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(vReportModel.ReportBookID);
			}
			else
			{
				vReportBookModel = (SgReportBookModel)aData;
			}

			ArrayList vArrayList = new ArrayList();
			ArrayList vArrayList2 = new ArrayList();
			DxMenuItem vMenuItem = null;
			// Only the "Guardar como público" menu item takes snapshots. Each panel of the
			// selected tab adds a clone of its report model, and the clone carries the panel's
			// live OwcXmlData unless the report's data source is a folder report. The selected tab
			// must be a SgClReportBookIDETabPage, or the cast throws.
			if(aSource is DxMenuItem)
			{
				vMenuItem = (DxMenuItem)aSource;
				if(vMenuItem.Text == "Guardar como público")
				{
					SgClApplication.Application.MainForm.Focus();
					SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
					foreach(int vReportPosition in vReportBookIDETabPage.ReportPanelHashtable.Keys)
					{
						SgClReportPanel vReportPanel = (SgClReportPanel)vReportBookIDETabPage.ReportPanelHashtable[vReportPosition];
						SgReportModel vReportModelCurrent = vReportPanel.ReportModel;
						SgReportModel vReportModelCurrent2 = (SgReportModel)vReportModelCurrent.Clone();
						if(vReportModelCurrent.DataSourceType != SgReportDataSourceType.FolderReport)
						{
							vReportModelCurrent2.OwcXmlData = vReportPanel.OwcXmlData;
							// A panel hosted in a DxContainedForm takes that form's width, height,
							// top and left, so its bounds match its host window.
							if(vReportPanel.Parent is DxContainedForm) 
							{
								DxContainedForm vContainedForm = (DxContainedForm)vReportPanel.Parent;
								vReportPanel.Width = vContainedForm.Width;
								vReportPanel.Height = vContainedForm.Height;
								vReportPanel.Top = vContainedForm.Top;
								vReportPanel.Left = vContainedForm.Left;
							}
						}
						vArrayList.Add(vReportModelCurrent2);
					}
				}
			}


			// Name, folder and date changes go onto this clone first. The original stays unchanged
			// until the no-copy branch copies the values back or the copy branch clones it again.
			SgReportBookModel vReportBookModelCurrent = (SgReportBookModel)vReportBookModel.Clone();

			// A book whose report list is empty or null cannot be published. A notice is shown and
			// nothing is sent.
			IList vReportArrayList = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(vReportBookModel.ID);
			int vReportBookCount = vReportArrayList == null? 0 : vReportArrayList.Count;
				if(vReportBookCount == 0 )
				{
					MessageBox.Show("El libro de reportes " + vReportBookModel.Name + ", no tiene reportes para poder ser publicado." , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
					return null;
				}

				SgClSelectPublicReportBookFolderForm vSelectPublicReportFolderForm = new SgClSelectPublicReportBookFolderForm(vReportBookModelCurrent.Name); 
				// The option to keep a copy is offered only for private books.
				if(vReportBookModel.AccessLevel == SgAccessLevel.Private)
				{
					vSelectPublicReportFolderForm.ViewConserveCopy = true;
				}
				vSelectPublicReportFolderForm.ShowDialog();
				if(! vSelectPublicReportFolderForm.OkPressed)
				{
					return null;
				}
			DxTreeView vReportFolderTreeView = vSelectPublicReportFolderForm.ReportFolderTreeView;
			DxTreeNode vSelectedNode = (DxTreeNode)vReportFolderTreeView.SelectedNode;
			if(vSelectedNode == null) return null;
			SgFolderModel vFoldermodelSelected = (SgFolderModel)vSelectedNode.Tag;
				// An empty name in the dialog keeps the book's current name; any other text
				// renames the published book.
				if(vSelectPublicReportFolderForm.ReportBookName == "")
				{
					vReportBookModelCurrent.Name = vReportBookModel.Name;
				}
				else
				{
					vReportBookModelCurrent.Name = vSelectPublicReportFolderForm.ReportBookName;
				}
				vReportBookModelCurrent.FolderID = vFoldermodelSelected == null? 0 : vFoldermodelSelected.ID;
				vReportBookModelCurrent.PublicationDate = DateTime.Now;

				// The Code uses the new name and folder but the access level copied from the
				// source book. For example, a private book published as "Q1" into folder 7
				// encrypts the prefix followed by "@Q1@7@Private".
				string vCodeString = "MINEVAN@" + vReportBookModelCurrent.Name + "@" + vReportBookModelCurrent.FolderID + "@" + vReportBookModelCurrent.AccessLevel.ToString();
				vReportBookModelCurrent.Code = SgCryptographyTools.EncryptText(vCodeString);

				// The name-clash check looks only at books in the target folder that have the same
				// name and access level PrivateToGroup. Same-named books at other levels do not
				// block publishing.
				foreach(SgReportBookModel vReportBookModelTest in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(vFoldermodelSelected.ID, vFoldermodelSelected.AccessLevel))
				{
					if(vReportBookModelCurrent.Name.Equals(vReportBookModelTest.Name) && vReportBookModelTest.AccessLevel == SgAccessLevel.PrivateToGroup)
					{
						MessageBox.Show("No se puede publicar el libro de reportes " + vReportBookModelTest.Name + ". Ya existe un libro de reportes" + Environment.NewLine + "con el mismo nombre en la carpeta en la que desea publicar el libro de reportes","Error al publicar el libro de reportes",MessageBoxButtons.OK, MessageBoxIcon.Error);
						return null;
					}
				}
				// Without a copy, the new name, folder and publication date are written onto the
				// original model. If snapshots were taken, the request is a list with the book
				// first and then each report clone; otherwise the book is sent alone.
				if(! vSelectPublicReportFolderForm.ConserveCopy) //no conservar copia
				{
					vReportBookModel.Name = vReportBookModelCurrent.Name;
					vReportBookModel.FolderID = vReportBookModelCurrent.FolderID;
					vReportBookModel.PublicationDate = vReportBookModelCurrent.PublicationDate;
					if(vArrayList.Count > 0)
					{
						DxXmlSerializableArrayList vXmlArrayList = new DxXmlSerializableArrayList();
						vXmlArrayList.Add(vReportBookModel);
						foreach(SgReportModel vRm in vArrayList)
						{
							vXmlArrayList.Add(vRm);
						}
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.PublicReportBookNotConsserveCopy, vXmlArrayList, true); 
					}
					else
					{
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.PublicReportBookNotConsserveCopy, vReportBookModel, true); 
					}
				}
				else // conservar copia
				{
					// With a copy, a second clone gets the new name, folder, date and its own
					// Code. When snapshots exist, the selected tab's ReportStyle is sent with it,
					// and the action name depends on whether reports go along.
					SgReportBookModel vReportBookModel2 = (SgReportBookModel)vReportBookModel.Clone();
					vReportBookModel2.Name = vReportBookModelCurrent.Name;
					vReportBookModel2.FolderID = vReportBookModelCurrent.FolderID;
					vReportBookModel2.PublicationDate = vReportBookModelCurrent.PublicationDate;

					vCodeString = "MINEVAN@" + vReportBookModelCurrent.Name + "@" + vReportBookModelCurrent.FolderID + "@" + vReportBookModelCurrent.AccessLevel.ToString();
					vReportBookModel2.Code = SgCryptographyTools.EncryptText(vCodeString);

					XmlDocument vResultXmlDocument = null;
					if(vArrayList.Count > 0)
					{
						DxXmlSerializableArrayList vXmlArrayList = new DxXmlSerializableArrayList();

						SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
						vReportBookModel2.ReportStyle = vReportBookIDETabPage.ReportStyle;

						vXmlArrayList.Add(vReportBookModel2);
						foreach(SgReportModel vRm in vArrayList)
						{
							vXmlArrayList.Add(vRm);
						}
						vResultXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.PublishReportBookConsserveCopyWithReports, vXmlArrayList, true);
						// se regresa el libro con la informacion que se le puso el servidor
					}
					else
					{
						vResultXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.PublishReportBookConsserveCopy, vReportBookModel2, true); 
					}
					// The server's reply is parsed into a book model. If the local manager already
					// holds a model with that ID, the managed instance is opened instead, so the
					// new tab shares the object the rest of the client uses. The loop body runs
					// exactly once, whichever branch is taken.
					vReportBookModel = new SgReportBookModel(vResultXmlDocument.DocumentElement);
					bool vContinue = false;
					while(! vContinue)
					{
						if(((SgClModelManager)SgMainModel.MainModel.ReportBookModelManager).ContainsModelByID(vReportBookModel.ID))
						{
							vReportBookModel2 = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(vReportBookModel.ID);
							vContinue = true;
						}
						else
						{
							vReportBookModel2 = vReportBookModel;
							vContinue = true;
						}
					}
					ExecuteOpen(aSource, vReportBookModel2);
				}

				return null;
        }

        /// <summary>
        /// ejecuta la accion mostrar las propiedades del libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto ; NULL </returns>
        /// <date>2006-01-25</date>
        protected override object ExecuteProperties(object aSource, object aData)
        {
            // The properties dialog edits a model built from scratch. ID, folder, style and
            // creation fields come from the old model; name, description, access level and
            // parameters come from the dialog; last-change stamps are set to now.
            SgReportBookModel pOldModel = (SgReportBookModel)aData;
            SgClReportBookPropertiesForm vReportBookPropertiesForm = new SgClReportBookPropertiesForm(pOldModel);

			// For public books the general tab is disabled unless a settings flag reads "true".
			// The parameters tab is still read below either way.
			if(pOldModel.AccessLevel == SgAccessLevel.Public)
			{
				if(SgClApplication.Application.SettingsManager["Minevan"] != "true") 
				{
					vReportBookPropertiesForm.GeneralTabPage.Enabled = false;
				}
			}

			vReportBookPropertiesForm.ShowDialog();

			SgReportBookModel pNewModel = new SgReportBookModel(0);

			if(! vReportBookPropertiesForm.OkPressed)
			{
				return null;
			}
            
			pNewModel.ID = pOldModel.ID;
			pNewModel.FolderID = pOldModel.FolderID;
			pNewModel.Name = vReportBookPropertiesForm.GeneralTabPage.Name;
			pNewModel.Description = vReportBookPropertiesForm.GeneralTabPage.Description;
			pNewModel.ReportStyle = pOldModel.ReportStyle;

			pNewModel.AccessLevel = vReportBookPropertiesForm.GeneralTabPage.AccessLevel;

			pNewModel.CreationDate = pOldModel.CreationDate;
			pNewModel.CreationTime = pOldModel.CreationTime;
			pNewModel.CreationUserID = pOldModel.CreationUserID;

			pNewModel.LastChangeDate = SgDateTimeTools.ToIntDate(DateTime.Now);
			pNewModel.LastChangeTime = SgDateTimeTools.ToIntTime(DateTime.Now);

			// An existing Code is kept even when the name or level changes. Only a Code equal to
			// the literal "code" is rebuilt from the new name, folder and level.
			if(pOldModel.Code != "code")
			{
				pNewModel.Code = pOldModel.Code;
			}
			else
			{
				pNewModel.Code = SgCryptographyTools.EncryptText("MINEVAN@" + pNewModel.Name + "@" + pNewModel.FolderID + "@" + pNewModel.AccessLevel.ToString());
			}

			Hashtable vParametersHashtable = vReportBookPropertiesForm.ReportBookParametersTabPage.Parameters;
			foreach(string vParameterName in vParametersHashtable.Keys)
			{
				pNewModel.Parameters.Add(vParameterName,vParametersHashtable[vParameterName]);
			}

			// SgReportBookModel.Equals decides whether anything changed. If the two models compare
			// equal, no update is sent and null is returned.
			if(pOldModel.Equals(pNewModel))
			{
				return null;
			}

			// The ownership check runs after the dialog closes, so another user's private book can
			// be viewed in the dialog, but any edits are dropped with a warning.
			if(pOldModel.CreationUserID != SgClApplication.Application.SessionModel.UserID &&  pOldModel.AccessLevel == SgAccessLevel.Private)
			{

				MessageBox.Show(SgClApplication.Application.MainForm , "Las modificaciones no se realizarán sobre el libro de reportes " + Environment.NewLine + "Porque es de otro usuario","Avertencia", MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return null;
			}
			// A rename clashes when a book in the target folder and new access level has the same
			// name and creator but a different ID. Comparing IDs excludes the book's own entry. On
			// success the old model is returned, not the updated one.
			foreach(SgReportBookModel vReportBookModelTest in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(pNewModel.FolderID, pNewModel.AccessLevel))
			{
				if(pNewModel.Name.Equals(vReportBookModelTest.Name) && pNewModel.CreationUserID == vReportBookModelTest.CreationUserID && pNewModel.ID != vReportBookModelTest.ID)
				{
					MessageBox.Show("No se puede cambiar el nombre del libro de reportes a " + vReportBookModelTest.Name + "." + Environment.NewLine + "Ya existe un libro de reportes con el mismo nombre","Error al cambiar nombre del libro de reportes",MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}
			SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateReportBook, pNewModel, true); 
			return pOldModel;
        }

        /// <summary>
        /// ejecuta la accion UpdateReportStyle del libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto</returns>
        protected override object ExecuteUpdateReportStyle(object aSource, object aData)
        {
			// The style comes from the type of the selected tab's panel, not from aData: tabbed,
			// cascade and tile panels map to the matching SgReportStyle. Any other panel type, a
			// null panel or no selected tab sends nothing. The style is written into aData before
			// it is sent.
			SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
			SgReportBookModel vReportBookModel = (SgReportBookModel)aData ;
			if(vReportBookIDETabPage != null)
			{
				if(vReportBookIDETabPage.ReportBookPanel != null)
				{
					if(vReportBookIDETabPage.ReportBookPanel is SgClTabbedReportBookPanel)
					{
						vReportBookModel.ReportStyle = SgReportStyle.Tabbed;
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateReportStyle, vReportBookModel, true); 
					}
					else if(vReportBookIDETabPage.ReportBookPanel is SgClCascadeReportBookPanel)
					{
						vReportBookModel.ReportStyle = SgReportStyle.Cascade;
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateReportStyle, vReportBookModel, true); 
					}
					else if(vReportBookIDETabPage.ReportBookPanel is SgClTileReportBookPanel)
					{
						vReportBookModel.ReportStyle = SgReportStyle.Tile;
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateReportStyle, vReportBookModel, true); 
					}
				}
			}
			return null;
        }

        /// <summary>
        /// ejecuta la accion Clonar del libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto</returns>
        /// <date>2006-09-17</date>
        protected override object ExecuteClone(object aSource, object aData)
        {
			// Cloning makes a new private book for the current user in a folder the user picks.
			// aData may be a report, a report panel (accepted outside the Basic edition) or the
			// book itself. A null aData returns null.
			SgReportBookModel vReportBookModel = null;
			SgReportModel vReportModel	= null;
			if(aData == null)
			{
				return null;
			}

			if(aData is SgReportModel)
			{
				vReportModel = (SgReportModel)aData;
				vReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(vReportModel.ReportBookID);
			}
			else if(SgClApplication.Application.Edition != SgEdition.Basic && aData is SgClReportPanel)
			{
				SgClReportPanel vReportPanel = (SgClReportPanel)aData;
				vReportModel = vReportPanel.ReportModel;
				vReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(vReportModel.ReportBookID);
			}
			else
			{
				vReportBookModel = (SgReportBookModel)aData;
			}
			ArrayList vArrayList = new ArrayList();
			ArrayList vArrayList2 = new ArrayList();

			DxMenuItem vMenuItem = null;
			// && binds tighter than ||, so this reads as (not Basic and panel source) or menu-item
			// source. Snapshots are taken for a panel source or for the "Guardar como privado"
			// menu item. Any other menu item leaves vContinue true and takes none.
			if(SgClApplication.Application.Edition != SgEdition.Basic && aData is SgClReportPanel || aSource is DxMenuItem)
			{
				bool vContinue = true;
				if(SgClApplication.Application.Edition != SgEdition.Basic && aData is SgClReportPanel)
				{
					vContinue = false;
				}
				else
				{
					vMenuItem = (DxMenuItem)aSource;
					if(vMenuItem.Text == "Guardar como privado")
					{
						vContinue = false;
					}
				}
				if(! vContinue)
				{
					SgClApplication.Application.MainForm.Focus();

					// For a panel source, snapshots are taken only when the selected tab is a
					// report book tab. The first two terms let every non-panel source through.
					// Each snapshot is built as in ExecutePublish.
					if(SgClApplication.Application.Edition == SgEdition.Basic || ! (aData is SgClReportPanel) || SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab is SgClReportBookIDETabPage)
					{
						SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
						foreach(int vReportPosition in vReportBookIDETabPage.ReportPanelHashtable.Keys)
						{
							SgClReportPanel vReportPanel = (SgClReportPanel)vReportBookIDETabPage.ReportPanelHashtable[vReportPosition];
							SgReportModel vReportModelCurrent = vReportPanel.ReportModel;
							SgReportModel vReportModelCurrent2 = (SgReportModel)vReportModelCurrent.Clone();
							if(vReportModelCurrent.DataSourceType != SgReportDataSourceType.FolderReport)
							{
								vReportModelCurrent2.OwcXmlData = vReportPanel.OwcXmlData;
								if(vReportPanel.Parent is DxContainedForm) 
								{
									DxContainedForm vContainedForm = (DxContainedForm)vReportPanel.Parent;
									vReportPanel.Width = vContainedForm.Width;
									vReportPanel.Height = vContainedForm.Height;
									vReportPanel.Top = vContainedForm.Top;
									vReportPanel.Left = vContainedForm.Left;
								}
							}
							vArrayList.Add(vReportModelCurrent2);
						}
					}
				}
			}
			// A book whose report list is empty or null cannot be cloned. A notice is shown and
			// nothing is sent.
			IList vReportArrayList = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(vReportBookModel.ID);
			int vReportBookCount = vReportArrayList == null? 0 : vReportArrayList.Count;
			if(vReportBookCount == 0 )
			{
				MessageBox.Show("El libro de reportes " + vReportBookModel.Name + ", no tiene reportes para poder ser clonado." , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
				return null;
			}

			SgClSelectPrivateReportBookFolderForm vSelectPrivateReportBookFolderForm = new SgClSelectPrivateReportBookFolderForm(vReportBookModel.Name); 
			vSelectPrivateReportBookFolderForm.ShowDialog();
			if(! vSelectPrivateReportBookFolderForm.OkPressed)
			{
				return null;
			}

			// The new model carries the source book's ID into the request. The created book's own
			// ID is read back from the server's reply further down.
			SgReportBookModel vReportBookModel2 = new SgReportBookModel(0);

			DxTreeView vReportBookFolderTreeView = vSelectPrivateReportBookFolderForm.ReportBookFolderTreeView;
			DxTreeNode vSelectedNode = (DxTreeNode)vReportBookFolderTreeView.SelectedNode;
			if(vSelectedNode == null) return null;
			vReportBookModel2.FolderID = ((SgFolderModel)vSelectedNode.Tag).ID; 
			// The clone is always Private. Its creation and last-change stamps share one instant,
			// its creator is the current user, and the source's parameters are copied key by key.
			vReportBookModel2.AccessLevel = SgAccessLevel.Private;

			DateTime vDateTime = DateTime.Now;
			vReportBookModel2.ID = vReportBookModel.ID;
			if(vSelectPrivateReportBookFolderForm.ReportBookName == "")
			{
				vReportBookModel2.Name = vReportBookModel.Name;
			}
			else
			{
				vReportBookModel2.Name = vSelectPrivateReportBookFolderForm.ReportBookName;
			}
			vReportBookModel2.Description = vReportBookModel.Description;
			vReportBookModel2.ReportStyle = vReportBookModel.ReportStyle;
			vReportBookModel2.CreationDate = SgDateTimeTools.ToIntDate(vDateTime);
			vReportBookModel2.CreationTime = SgDateTimeTools.ToIntTime(vDateTime);
			vReportBookModel2.LastChangeDate = SgDateTimeTools.ToIntDate(vDateTime);
			vReportBookModel2.LastChangeTime = SgDateTimeTools.ToIntTime(vDateTime);
			vReportBookModel2.CreationUserID = SgClApplication.Application.SessionModel.UserID;
			Hashtable vHashtable = vReportBookModel.Parameters;
			foreach(string vParameterName in vHashtable.Keys)
			{
				vReportBookModel2.Parameters.Add(vParameterName,vHashtable[vParameterName]);
			}
			// The duplicate check covers only the current user's private books with the same name
			// in the target folder.
			foreach(SgReportBookModel vReportBookModelTest in SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(vReportBookModel2.FolderID, vReportBookModel2.AccessLevel))
			{
				if(vReportBookModelTest.CreationUserID == SgClApplication.Application.SessionModel.UserID && vReportBookModelTest.AccessLevel == SgAccessLevel.Private && vReportBookModel2.Name.Equals(vReportBookModelTest.Name))
				{
					MessageBox.Show("No se puede clonar el libro de reportes con el nombre de " + vReportBookModelTest.Name + ". Ya existe un libro de reportes" + Environment.NewLine + "con el mismo nombre en la carpeta en la que desea clonar el libro de reportes","Error al clonar el libro de reportes",MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
			}
			string vCodeString = "MINEVAN@" + vReportBookModel2.Name + "@" + vReportBookModel2.FolderID + "@" + vReportBookModel2.AccessLevel.ToString(); ;
			vReportBookModel2.Code = SgCryptographyTools.EncryptText(vCodeString);

			XmlDocument vResultXmlDocument = null;
			// As in publishing, the request is the book followed by the report snapshots when any
			// exist. In that case the selected tab's ReportStyle replaces the style copied from
			// the source.
			if(vArrayList.Count > 0)
			{
				DxXmlSerializableArrayList vXmlArrayList = new DxXmlSerializableArrayList();

				SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)SgClApplication.Application.MainForm.MainIDETabControl.SelectedTab;
				{
					vReportBookModel2.ReportStyle = vReportBookIDETabPage.ReportStyle;
				}

				vXmlArrayList.Add(vReportBookModel2);
				foreach(SgReportModel vRm in vArrayList)
				{
					vXmlArrayList.Add(vRm);
				}
				vResultXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CloneReportBookWithReports, vXmlArrayList, true);
			}
			else
			{
				vResultXmlDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.CloneReportBook, vReportBookModel2, true);
			}
			// The reply is parsed into a book model. If the local manager holds that ID, the
			// managed instance is opened; otherwise the parsed model is opened.
			vReportBookModel = new SgReportBookModel(vResultXmlDocument.DocumentElement);
			

			bool vContinue2 = false;
			while(!vContinue2)
			{
				if(((SgClModelManager)SgMainModel.MainModel.ReportBookModelManager).ContainsModelByID(vReportBookModel.ID))
				{
					vReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(vReportBookModel.ID);
					vContinue2 = true;
				}
				else
				{
					vContinue2 = true;
				}
			}
			ExecuteOpen(aSource, vReportBookModel);

			return null;
        }

        /// <summary>
        /// ejecuta la accion de la exportacion del libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto. NULL</returns>
        /// <date>2006-03-21</date>
        protected override object ExecuteReportBookExport(object aSource, object aData)
        {
			// Export copies the book, its database-backed reports and the models they depend on
			// into an empty SgClMainModelCopy, then saves that copy as XML or as a zip.
			SgReportBookModel vReportBookModel = (SgReportBookModel)aData;
			

			IList vAL = SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(vReportBookModel.ID);
			int vCount = vAL == null? 0 : vAL.Count;
			bool vHasDatabaseReport = false;
			bool vFileExists = false;
			// Export needs at least one report, and at least one of them must use the Database
			// data source type; otherwise a notice is shown and null returned.
			if(vCount == 0)
			{
				MessageBox.Show("El libro de reportes no tiene reportes para poder ser exportado." , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
				return null;
			}
			foreach(SgReportModel vRm in vAL)
			{
				if(vRm.DataSourceType.Equals(SgReportDataSourceType.Database))
				{
					vHasDatabaseReport = true;
					break;
				}
			}
			if(! vHasDatabaseReport)
			{
				MessageBox.Show("Sólo se pueden exportar libros de reportes que tengan reportes de bases de datos." , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
				return null;
			}
			// The two filters match the two extensions handled by the switch at the end of the
			// method. Cancelling the dialog returns null.
			SaveFileDialog vFileDialog = new SaveFileDialog();
			vFileDialog.Filter = "Archivo xml de reporte (*.xmlrep)|*.xmlrep|Archivo compreso de reporte (*.dxrep)|*.dxrep";
			vFileDialog.FilterIndex = 1;
			vFileDialog.AddExtension = true;
			vFileDialog.CheckPathExists = true;
			vFileDialog.Title = "Exportado de reportes";
			vFileDialog.ValidateNames = true;
			vFileDialog.RestoreDirectory = true;

			if(vFileDialog.ShowDialog() == DialogResult.OK)
			{
				// An existing target file is remembered here and deleted before the empty model
				// copy is taken.
				if(File.Exists(vFileDialog.FileName))
				{
					vFileExists = true;
				}
			}
			else
			{
				return null;
			}
			
			SgClMainModelCopy vMm = null;
			if(!vFileExists)
			{
				vMm = ((SgClMainModel)SgMainModel.MainModel).GetEmptyMainModel();
			}
			else
			{
				File.Delete(vFileDialog.FileName);

				vMm = ((SgClMainModel)SgMainModel.MainModel).GetEmptyMainModel();
			}
			// If the book is open in a tab, each of its panels is saved through the SaveReport
			// action before the models are cloned into the copy.
			bool vIsOpen = false;
			SgClReportBookIDETabPage vReportBookIDETabPage = null;
			SgClMainForm vMainForm = SgClApplication.Application.MainForm;
			ICollection vTabPages = vMainForm.MainIDETabControl.TabPages;
			foreach(SgClMainIDETabPage vMainIDETabPage in vTabPages)
			{
				if(vMainIDETabPage is SgClReportBookIDETabPage)
				{
					SgClReportBookIDETabPage vReportBookIDETabPage2 = (SgClReportBookIDETabPage)vMainIDETabPage;
					if(vReportBookIDETabPage2.ReportBookModel.ID == vReportBookModel.ID)
					{
						vReportBookIDETabPage = vReportBookIDETabPage2;
						vIsOpen = true;
						break;
					}
				}
			}
			if(vIsOpen)
			{
				if(vReportBookIDETabPage.ReportPanelHashtable.Values.Count > 0)
				{
					foreach(SgClReportPanel vReportPanel in vReportBookIDETabPage.ReportPanelHashtable.Values)
					{
						SgClApplication.Application.ActionController.GetActionByName(SgActionName.SaveReport).Execute(vReportPanel, vReportPanel);
					}
				}
			}
			// For Database reports the whole dependency chain is cloned: report, then its data
			// source (DataSourceID), then the cube (CubeID), then the data mart (DataMartID). A
			// report-sourced report is added only when its source report is database-backed, and
			// the source report itself is not added. Folder-report reports are left out.
			vMm.ReportBookModelManager.AddModel((SgReportBookModel)vReportBookModel.Clone());
			foreach(SgReportModel vRm in vAL)
			{
				switch(vRm.DataSourceType)
				{
					case SgReportDataSourceType.Database:
						vMm.ReportModelManager.AddModel((SgReportModel)vRm.Clone());
						SgDataSourceModel vDsm = (SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(vRm.DataSourceID);
						vMm.DataSourceModelManager.AddModel((SgDataSourceModel)vDsm.Clone());
						SgCubeModel vCm = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(vDsm.CubeID);
						vMm.CubeModelManager.AddModel((SgCubeModel)vCm.Clone());
						SgDataMartModel vDm = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(vCm.DataMartID);
						vMm.DataMartModelManager.AddModel((SgDataMartModel)vDm.Clone());
						break;
					case SgReportDataSourceType.Report:
						SgReportModel vRmDataSource = (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(vRm.DataSourceReportID);
						if(vRmDataSource.DataSourceType.Equals(SgReportDataSourceType.Database))
						{
							vMm.ReportModelManager.AddModel((SgReportModel)vRm.Clone());
						}
						break;
					case SgReportDataSourceType.FolderReport:
						break;
				}
			}

			// The target file is deleted once more right before writing, so the writer always
			// creates a new file.
			if(File.Exists(vFileDialog.FileName))
			{
				File.Delete(vFileDialog.FileName);
			}
			XmlTextWriter vXmlTextWriter = null;
			// The extension is compared in lowercase. .xmlrep is written as indented UTF-8 with a
			// standalone declaration.
			string vString = Path.GetExtension(vFileDialog.FileName).ToLower();
			switch (vString) 
			{
				case ".xmlrep":
					vXmlTextWriter = new XmlTextWriter(vFileDialog.FileName,System.Text.Encoding.UTF8);
					vXmlTextWriter.Formatting = Formatting.Indented;
					vXmlTextWriter.WriteStartDocument(true);
					vMm.Serialize().WriteTo(vXmlTextWriter);
					vXmlTextWriter.Close();
					break;
				// For .dxrep, the XML is first written to the temp folder as the base name plus
				// ".xmlrep" and then zipped without recursion. The regex matches that name only
				// after a path separator, so only that temp file goes into the zip. For example,
				// "ventas.dxrep" gives the entry "ventas.xmlrep" and the filter
				// [\\/]ventas\.xmlrep$. The static zip code page is set to 850, the same value
				// import uses when extracting.
				case ".dxrep":
					string vFileName = Path.GetFileNameWithoutExtension(vFileDialog.FileName);
					string vPath = Path.GetTempPath();
					vXmlTextWriter = new XmlTextWriter(vPath + @"\" + vFileName + ".xmlrep",System.Text.Encoding.UTF8);
					vXmlTextWriter.Formatting = Formatting.Indented;
					vXmlTextWriter.WriteStartDocument(true);
					vMm.Serialize().WriteTo(vXmlTextWriter);
					vXmlTextWriter.Close();
					ICSharpCode.SharpZipLib.Zip.FastZip vFastZip =new ICSharpCode.SharpZipLib.Zip.FastZip();
					ICSharpCode.SharpZipLib.Zip.ZipStrings.CodePage = 850;
					vFastZip.CreateZip(vFileDialog.FileName,vPath,false,@"[\\/]" + Regex.Escape(vFileName + ".xmlrep") + "$");
					File.Delete(vPath + @"\" + vFileName + ".xmlrep");
					break;
			}



			MessageBox.Show("Reporte exportado" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
			return null;
        }

		/// <summary>
		/// ejecuta la accion de la importacion del libro de reportes
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto. NULL</returns>
        /// <date>2006-03-21</date>
		protected override object ExecuteReportBookImport(object aSource, object aData)
		{
			// Import merges a file written by ExecuteReportBookExport. Every cube and data source
			// in the file must already exist locally and compare equal. Each book is then either
			// updated in place or has its reports added under a book the user chooses.
			OpenFileDialog vFileDialog = new OpenFileDialog();
			vFileDialog.Filter = "Archivo xml de reporte (*.xmlrep)|*.xmlrep|Archivo compreso de reporte (*.dxrep)|*.dxrep";
			vFileDialog.Multiselect = false;
			vFileDialog.FilterIndex = 1;
			vFileDialog.AddExtension = true;
			vFileDialog.CheckFileExists = true;
			vFileDialog.CheckPathExists = true;
			vFileDialog.Title = "Importado de reportes";
			vFileDialog.ValidateNames = true;
			vFileDialog.RestoreDirectory = true;

			SgClMainModelCopy vMm = null;
			if(vFileDialog.ShowDialog() == DialogResult.OK)
			{

				vMm = null;
				XmlDocument vXmlDocument = new XmlDocument();
				// With XmlResolver set to null, Load does not fetch external resources referenced
				// by the file.
				vXmlDocument.XmlResolver = null;
				switch(Path.GetExtension(vFileDialog.FileName).ToLower())
				{
					case ".xmlrep":
						vXmlDocument.Load(vFileDialog.FileName);
						break;
					// The entry name to extract is the archive's base name plus ".xmlrep", which
					// is what export writes. If a .dxrep file is renamed after export, its name no
					// longer matches the entry inside. The extracted file is loaded and then
					// deleted from the temp folder.
					case ".dxrep":
						ICSharpCode.SharpZipLib.Zip.FastZip vFastZip =new ICSharpCode.SharpZipLib.Zip.FastZip();
						string vFileName = Path.GetFileNameWithoutExtension(vFileDialog.FileName);
						string vPath = Path.GetTempPath();
						ICSharpCode.SharpZipLib.Zip.ZipStrings.CodePage = 850;
						vFastZip.ExtractZip(vFileDialog.FileName,vPath,vFileName + ".xmlrep");
						vXmlDocument.Load(vPath + @"\" + vFileName + ".xmlrep");
						File.Delete(vPath + @"\" + vFileName + ".xmlrep");
						break;
				}
				// Any exception while building the model copy leaves vMm null, which leads to the
				// "corrupt file" message.
				try
				{
					vMm = new SgClMainModelCopy(vXmlDocument.DocumentElement);
				}
				catch(Exception e)
				{
					vMm = null;
				}
			}
			else
			{
				return null;
			}
			if(vMm == null)
			{
				MessageBox.Show("Archivo de exportación corrupto" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Error);
				return null;
			}
			// The import stops at the first cube in the file that is missing locally or not equal
			// to the local cube, before anything is sent. The data source loop below applies the
			// same rule.
			bool vMissingModel = false;
			foreach(SgCubeModel vCm in vMm.CubeModelManager.GetModels())
			{
				if(((SgClCubeModelManager)SgMainModel.MainModel.CubeModelManager).ContainsModelByID(vCm.ID))
				{
					SgCubeModel vCmLocal =(SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(vCm.ID);
					{
						if(vCm.Equals(vCmLocal))
						{
							continue;
						}
						vMissingModel = true;
						break;
					}
				}
				else
				{
					vMissingModel = true;
					break;
				}
			}
			if(vMissingModel)
			{
				MessageBox.Show("Importación cancelada por no existir la base de datos del(los) reporte(s)" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Error);
				return null;
			}
			vMissingModel = false;
			foreach(SgDataSourceModel vDsm in vMm.DataSourceModelManager.GetModels())
			{
				if(((SgClDataSourceModelManager)SgMainModel.MainModel.DataSourceModelManager).ContainsModelByID(vDsm.ID))
				{
					SgDataSourceModel vDsmLocal =(SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(vDsm.ID);
					{
						if(vDsm.Equals(vDsmLocal))
						{
							continue;
						}
						vMissingModel = true;
						break;
					}
				}
				else
				{
					vMissingModel = true;
					break;
				}
			}
			if(vMissingModel)
			{
				MessageBox.Show("Importación cancelada por no existir la fuente de datos del(los) reporte(s)" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Error);
				return null;
			}
			// When a local book with this ID exists and compares equal, each report in the file is
			// sent with ImportReport if it differs from the local report or if its OwcXmlData
			// differs. Otherwise the user picks a target book, and each report is cloned with ID 0
			// and that book's ID and sent as a new offline report. Cancelling the picker ends the
			// import, but reports already sent for earlier books stay in place.
			foreach(SgReportBookModel vRbm in vMm.ReportBookModelManager.GetModels())
			{
				SgReportBookModel vRbmLocal = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(vRbm.ID);
				if(vRbmLocal != null && vRbmLocal.Equals(vRbm))
				{
					IList vAL = vMm.ReportModelManager.GetReportsByReportBookID(vRbm.ID);
					int vCount = vAL == null? 0 : vAL.Count;
					if(vCount > 0)
					foreach(SgReportModel vRm in vAL)
					{
						SgReportModel vRmLocal = (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(vRm.ID);
						if(! vRmLocal.Equals(vRm))
						{
							SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ImportReport , vRm , true);
						}
						else if(vRmLocal.OwcXmlData != vRm.OwcXmlData) 
						{
							SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.ImportReport , vRm , true);
						}
					}
				}
				else
				{
					SgClSelectReportBookFolderForm pSelectReportBookFolderForm = new SgClSelectReportBookFolderForm(true);
					pSelectReportBookFolderForm.ShowDialog(SgClApplication.Application.MainForm);
					if (! pSelectReportBookFolderForm.OkPressed)
					{
						return null;
					}	
					SgReportBookModel vReportBookModelSelected = ((SgReportBookModel)pSelectReportBookFolderForm.ReportBookFolderTreeView.SelectedNode.Tag);
					vRbmLocal = vReportBookModelSelected;
					IList vAL = vMm.ReportModelManager.GetReportsByReportBookID(vRbm.ID);
					int vCount = vAL == null? 0 : vAL.Count;
					if(vCount > 0)
					{
						foreach(SgReportModel vRm in vAL)
						{
							SgReportModel vRmLocal =(SgReportModel)((SgReportModel)vRm.Clone());
							vRmLocal.ID = 0;
							vRmLocal.ReportBookID = vReportBookModelSelected.ID;
							SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.NewOfflineReport , vRmLocal , true);
						}
					}
				}
				// The matched or chosen book is opened after each book in the file, so a file with
				// several books can open several tabs.
				ExecuteOpen(this,vRbmLocal);
			}
			MessageBox.Show("Reporte importado" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
			return null;
		}

		/// <summary>
		/// ejecuta la accion de importar la actualizacion de los reportes en modo desconectado
        /// </summary>
        /// <param name="aSource">fuente de la accion</param>
        /// <param name="aData">datos</param>
        /// <returns>objeto. NULL</returns>
        /// <date>2006-09-05</date>
		protected override object ExecuteReportBookOfflineImport(object aSource, object aData)
		{
			// Offline import copies only OwcXmlData from the file into the local reports of the
			// book in aData. The wait cursor set here is reset by hand on each return path.
			SgClApplication.Application.MainForm.Cursor = Cursors.WaitCursor;

			SgReportBookModel vReportBookModel =(SgReportBookModel)aData;
			OpenFileDialog vFileDialog = new OpenFileDialog();
			vFileDialog.Filter = "Archivo xml de reporte (*.xmlrep)|*.xmlrep|Archivo compreso de reporte (*.dxrep)|*.dxrep";
			vFileDialog.Multiselect = false;
			vFileDialog.FilterIndex = 1;
			vFileDialog.AddExtension = true;
			vFileDialog.CheckFileExists = true;
			vFileDialog.CheckPathExists = true;
			vFileDialog.Title = "Importado de reportes";
			vFileDialog.ValidateNames = true;
			vFileDialog.RestoreDirectory = true;

			SgClMainModelCopy vMm = null;
			if(vFileDialog.ShowDialog() == DialogResult.OK)
			{

				SgReportBookModel vReportBookModelAux = (SgReportBookModel)aData;

				SgClMainForm vMainForm = SgClApplication.Application.MainForm;

				ICollection vTabPages = vMainForm.MainIDETabControl.TabPages;
				bool vAlreadyOpen = false;
				// If the book is open, its tab is selected and then closed through ExecuteClose
				// before the file is read. The book is not reopened afterwards.
				foreach(SgClMainIDETabPage vMainIDETabPage in vTabPages)
				{
					if(vMainIDETabPage is SgClReportBookIDETabPage)
					{
						SgClReportBookIDETabPage vReportBookIDETabPage = (SgClReportBookIDETabPage)vMainIDETabPage;
						if(vReportBookIDETabPage.ReportBookModel.ID == vReportBookModelAux.ID)
						{
							vMainForm.MainIDETabControl.SelectedTab = vReportBookIDETabPage;
							vAlreadyOpen = true;
						}
					}
				}
				if(vAlreadyOpen)
				{
					ExecuteClose(aSource , aData);
				}


				vMm = null;
				XmlDocument vXmlDocument = new XmlDocument();
				vXmlDocument.XmlResolver = null;
				switch(Path.GetExtension(vFileDialog.FileName).ToLower())
				{
					case ".xmlrep":
						vXmlDocument.Load(vFileDialog.FileName);
						break;
					case ".dxrep":
						ICSharpCode.SharpZipLib.Zip.FastZip vFastZip =new ICSharpCode.SharpZipLib.Zip.FastZip();
						string vFileName = Path.GetFileNameWithoutExtension(vFileDialog.FileName);
						string vPath = Path.GetTempPath();
						ICSharpCode.SharpZipLib.Zip.ZipStrings.CodePage = 850;
						vFastZip.ExtractZip(vFileDialog.FileName,vPath,vFileName + ".xmlrep");
						vXmlDocument.Load(vPath + @"\" + vFileName + ".xmlrep");
						File.Delete(vPath + @"\" + vFileName + ".xmlrep");
						break;
				}
				try
				{
					vMm = new SgClMainModelCopy(vXmlDocument.DocumentElement);
				}
				catch(Exception e)
				{
					vMm = null;
				}
			}
			else
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
				return null;
			}
			// Parsing, cube and data source checks match ExecuteReportBookImport, and each failure
			// resets the cursor before its message box.
			if(vMm == null)
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
				MessageBox.Show("Archivo de exportación corrupto" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Error);
				return null;
			}
			bool vMissingModel = false;
			foreach(SgCubeModel vCm in vMm.CubeModelManager.GetModels())
			{
				if(((SgClCubeModelManager)SgMainModel.MainModel.CubeModelManager).ContainsModelByID(vCm.ID))
				{
					SgCubeModel vCmLocal =(SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(vCm.ID);
					{
						if(vCm.Equals(vCmLocal))
						{
							continue;
						}
						vMissingModel = true;
						break;
					}
				}
				else
				{
					vMissingModel = true;
					break;
				}
			}
			if(vMissingModel)
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
				MessageBox.Show("Importación cancelada por no existir la base de datos del(los) reporte(s)" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Error);
				return null;
			}
			vMissingModel = false;
			foreach(SgDataSourceModel vDsm in vMm.DataSourceModelManager.GetModels())
			{
				if(((SgClDataSourceModelManager)SgMainModel.MainModel.DataSourceModelManager).ContainsModelByID(vDsm.ID))
				{
					SgDataSourceModel vDsmLocal =(SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(vDsm.ID);
					{
						if(vDsm.Equals(vDsmLocal))
						{
							continue;
						}
						vMissingModel = true;
						break;
					}
				}
				else
				{
					vMissingModel = true;
					break;
				}
			}
			if(vMissingModel)
			{
				SgClApplication.Application.MainForm.Cursor = Cursors.Default;
				MessageBox.Show("Importación cancelada por no existir la fuente de datos del(los) reporte(s)" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Error);
				return null;
			}

			// The file must contain a book with aData's ID; otherwise an error is shown and
			// nothing changes. For each report of that book in the file, the local report with the
			// same ID takes the file's OwcXmlData and is sent with UpdateReportOfflineXmlData when
			// the two differ by Equals or by OwcXmlData. The local report's other fields are kept.
			SgReportBookModel vRbmLocal = (SgReportBookModel)vMm.ReportBookModelManager.GetModelByID(vReportBookModel.ID);
			if(vRbmLocal == null)
			{
				MessageBox.Show("Reporte no importado\nno se encuentra en el archivo" , "Error" , MessageBoxButtons.OK , MessageBoxIcon.Error);
			}
			else
			{
				foreach(SgReportModel vRm in vMm.ReportModelManager.GetReportsByReportBookID(vReportBookModel.ID))
				{
					SgReportModel vRmLocal2 = (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(vRm.ID);
					if(! vRm.Equals(vRmLocal2))
					{
						vRmLocal2.OwcXmlData = vRm.OwcXmlData;
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateReportOfflineXmlData , vRmLocal2 , true);
					}
					else if(vRm.OwcXmlData != vRmLocal2.OwcXmlData) 
					{
						vRmLocal2.OwcXmlData = vRm.OwcXmlData;
						SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateReportOfflineXmlData , vRmLocal2 , true);
					}
				}
				MessageBox.Show("Reporte importado" , "Aviso" , MessageBoxButtons.OK , MessageBoxIcon.Information);
			}
			SgClApplication.Application.MainForm.Cursor = Cursors.Default;
			return null;
		}
	}
}
