/*
 * Keeps the client's report models in step with server actions. New reports are added to the
 * report manager and deleted ones are removed. Update and properties actions both go through
 * ExecuteUpdateAction, which copies OwcXmlData onto the stored report before updating. Open,
 * tabbed, tile, cascade, chart, second new-report and cube-info actions return null.
 */
using System.Windows.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateReportAction : SgReportAction
	{
        public SgClUpdateReportAction(SgActionName aActionName) : base(aActionName) { }

        protected override object ExecuteNewReportAction(object aSource, object aData)
        {
            // aData must be a DxModel; the cast throws if the manager is not a
            // SgClReportModelManager.
            SgClReportModelManager lManager = (SgClReportModelManager)SgMainModel.MainModel.ReportModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteUpdateAction(object aSource, object aData)
        {
            //Actualizar el ReportModel
            SgClReportModelManager lManager = (SgClReportModelManager)SgMainModel.MainModel.ReportModelManager;
            SgReportModel lRecivedReportModel = (SgReportModel)aData;
            SgReportModel lOldReportModel = (SgReportModel)lManager.GetModelByID(lRecivedReportModel.ID);
            
            // Only reports already in the manager are updated; when GetModelByID finds none, null
            // is returned and nothing is added.
            if (lOldReportModel == null)
                return null;

            // OwcXmlData is copied onto the stored instance before UpdateModel is given the
            // received model.
            lOldReportModel.OwcXmlData = lRecivedReportModel.OwcXmlData;

            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDeleteAction(object aSource, object aData)
        {
            //Eliminarlo del persistente
            SgClReportModelManager lManager = (SgClReportModelManager)SgMainModel.MainModel.ReportModelManager;
            // Removal needs only the ID of the received model.
            lManager.RemoveModel(((DxModel)aData).ID);
            
            return aData;
        }

        protected override object ExecuteOpenAction(object aSource, object aData)
        {
            // Opening a report changes no model here, so null is returned.
            return null;
        }

        #region ISgActor Members

        protected override object ExecutePropertiesAction(object aSource, object aData)
        {
            // the server sends a report changed on it (ReportUpdated) under this name
            return ExecuteUpdateAction(aSource, aData);
        }

        /// <summary>
        /// The window-arrangement and chart actions below change nothing on the client and return
        /// null.
        /// </summary>
        protected override object ExecuteClientReportTabbedAction(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteClientReportTileAction(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteClientReportCascadeAction(object aSource, object aData)
        {
            return null;
        }


        protected override object ExecuteClientCreateChart(object aSource, object aData)
        {
            return null;
        }

        #endregion


        /// <summary>
        /// The second new-report form and the cube-info request also return null without touching
        /// the manager.
        /// </summary>
        protected override object ExecuteNewReport2Action(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteClientCreateIndependentChart(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteReportCubeInfo(object aSource, object aData)
        {
            return null;
        }
    }
}
