/*
 * Applies data-mart changes that arrive as actions to the client's model. New, deleted and changed
 * data marts go to the data-mart manager of the shared main model. Retrieve-updates, save-data and
 * update-XML actions change nothing on the client.
 */
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
    /// <summary>
    /// Acciones clientes relacionadas con el DataMart
    /// </summary>
    public class SgClUpdateDataMartAction: SgDataMartAction
    {
        /// <summary>
        /// Inicializadora
        /// </summary>
        /// <param name="aActionName">Nombre de la acción</param>
        public SgClUpdateDataMartAction(SgActionName aActionName)
            : base(aActionName) { }

        /// <summary>
        /// aData must be a DxModel and the manager must be a SgClDataMartModelManager, or the casts
        /// throw; the same object is returned.
        /// </summary>
        protected override object ExecuteNew(object aSource, object aData)
        {
            SgClDataMartModelManager lManager = (SgClDataMartModelManager)SgMainModel.MainModel.DataMartModelManager;
            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ExecuteDelete(object aSource, object aData)
        {
            SgClDataMartModelManager lManager = (SgClDataMartModelManager)SgMainModel.MainModel.DataMartModelManager;
            // Removal needs only the model's ID.
            lManager.RemoveModel(((DxModel)aData).ID);

            return aData;
        }

        protected override object ExecuteProperties(object aSource, object aData)
        {
            SgClDataMartModelManager lManager = (SgClDataMartModelManager)SgMainModel.MainModel.DataMartModelManager;
            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        /// <summary>
        /// This and the two actions below return null and leave the model untouched.
        /// </summary>
        protected override object ExecuteRetrieveUpdates(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteSaveData(object aSource, object aData)
        {
            return null;
        }

        protected override object ExecuteCreateUpdateXML(object aSource, object aData)
        {
            return null;
        }
    }
}
