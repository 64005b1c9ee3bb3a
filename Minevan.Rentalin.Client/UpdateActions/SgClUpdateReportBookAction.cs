using System.Windows.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.UI.Controls.Portal;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	/// <summary>
	/// Client-side handler that applies report book changes from the server to the local manager
	/// and refreshes the portal's last-published panel when that tab exists.
	/// </summary>
	public class SgClUpdateReportBookAction : SgReportBookAction
	{
        public SgClUpdateReportBookAction(SgActionName aActionName) : base(aActionName) { }

        // Opening and closing are screen work: nothing to do on a model update.
        protected override object ExecuteOpen(object aSource, object aData) { return null; }
        protected override object ExecuteClose(object aSource, object aData) { return null; }

        protected override object ExecuteNew(object aSource, object aData)
        {
            SgClReportBookModelManager lManager = (SgClReportBookModelManager)SgMainModel.MainModel.ReportBookModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClReportBookModelManager lManager = (SgClReportBookModelManager)SgMainModel.MainModel.ReportBookModelManager;
            DxModel lReportBook = (DxModel)aData;
            lManager.RemoveModel(lReportBook.ID);

            //Eliminar el libro de reportes de la pestaña de Historial de accesos del portal del usuario actual
            SgClApplication.Application.UserConfigurationManager.RemoveReportBookFromReportBookAccessHistoryForCurrentUser(lReportBook.ID);

            //Refrescar el panel de Ultimos libros de reportes publicados
            if (SgClApplication.Application.MainForm.PortalTabPage != null)
            {
                // The panel's items are keyed by book ID, so it is refreshed only when the deleted
                // book is listed there.
                if (SgClApplication.Application.MainForm.PortalTabPage.LastPublishedReportBooksPanel.Items.ContainsKey(lReportBook.ID))
                {
                    SgClApplication.Application.MainForm.PortalTabPage.LastPublishedReportBooksPanel.RefreshReportBooks();
                }
            }
            
            return aData;
        }

        #region ISgActor Members

        protected override object ExecutePublish(object aSource, object aData)
        {
            SgClReportBookModelManager lManager = (SgClReportBookModelManager)SgMainModel.MainModel.ReportBookModelManager;
            DxModel lReportBook = (DxModel)aData;
            // Remove then add swaps in the received instance, so only the received book stays
            // under that ID instead of the old book's fields being updated.
            lManager.RemoveModel(lReportBook.ID);
            lManager.AddModel(lReportBook);

            // Refreshing... Last published report books panel
            if (SgClApplication.Application.MainForm.PortalTabPage != null)
            {
                SgClLastPublishedReportBooksPanel lPanel = SgClApplication.Application.MainForm.PortalTabPage.LastPublishedReportBooksPanel;
                // begin - Subproyecto Agregar hoja de estilos a Creacion de libro de reportes
                if (lPanel.InvokeRequired)
                {
                    // The update can arrive off the UI thread. Invoke runs the refresh on the
                    // panel's thread and waits for it, because WinForms controls must only be
                    // touched from their own thread.
                    lPanel.Invoke(new MethodInvoker(lPanel.RefreshReportBooks));
                }
                else
                {
                    lPanel.RefreshReportBooks();
                }
                // end - Subproyecto Agregar hoja de estilos a Creacion de libro de reportes

            }
            return aData;
        }

        /// <summary>
        /// A published copy changes no model here; only the panel is refreshed, the same way as in
        /// ExecutePublish.
        /// </summary>
        protected override object ExecutePublishCopy(object aSource, object aData)
        {
            // Refreshing... Last published report books panel
            if (SgClApplication.Application.MainForm.PortalTabPage != null)
            {
                SgClLastPublishedReportBooksPanel lPanel = SgClApplication.Application.MainForm.PortalTabPage.LastPublishedReportBooksPanel;
                // begin - Subproyecto Agregar hoja de estilos a Creacion de libro de reportes
                if (lPanel.InvokeRequired)
                {
                    lPanel.Invoke(new MethodInvoker(lPanel.RefreshReportBooks));
                }
                else
                {
                    lPanel.RefreshReportBooks();
                }
                // end - Subproyecto Agregar hoja de estilos a Creacion de libro de reportes

            }
            return aData;
        }


        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClReportBookModelManager lManager = (SgClReportBookModelManager)SgMainModel.MainModel.ReportBookModelManager;
            lManager.UpdateModel((DxModel)aData);
            
            return aData;
        }

        #endregion

        //begin - Subproyecto Agregar hoja de estilos a Creacion de libro de reportes
        protected override object ExecuteUpdateReportStyle(object aSource, object aData)
        {
            SgClReportBookModelManager lManager = (SgClReportBookModelManager)SgMainModel.MainModel.ReportBookModelManager;
            SgReportBookModel lNewReportBook = (SgReportBookModel)aData;
            SgReportBookModel lReportBook = (SgReportBookModel)lManager.GetModelByID(lNewReportBook.ID);
            // Only the style of the book already held is changed; other received fields are
            // ignored, and a book not held locally is skipped.
            if (lReportBook != null && lReportBook.ReportStyle != lNewReportBook.ReportStyle)
            {
                lReportBook.ReportStyle = lNewReportBook.ReportStyle; ;                
            }            
            return aData; 
        }
        //end - Subproyecto Agregar hoja de estilos a Creacion de libro de reportes
        protected override object ExecuteClone(object aSource, object aData)
        {
            // Cloning leaves the manager untouched and returns the received data.
            return aData;
        }

        protected override object ExecuteReportBookExport(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteReportBookImport(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteReportBookOfflineImport(object aSource, object aData)
        {
            return null;
        }
	}
}
