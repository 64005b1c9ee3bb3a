/*
 * Applies tool project file actions to the client's in-memory store,
 * SgMainModel.MainModel.ToolProjectFileModelManager. New adds the incoming model. Checkin,
 * checkout and properties replace the stored model through UpdateModel, and delete removes it by
 * ID. Each of these returns the incoming data, while open does nothing and returns null.
 */
#region Using Directives


using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UpdateActions
{
    public class SgClUpdateToolProjectFileAction : SgToolProjectFileAction
    {
        public SgClUpdateToolProjectFileAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        #region Overrides

        protected override object ProcessNew(object aSource, object aData)
        {
            // The cast needs the main model to hold the client manager type; otherwise an
            // InvalidCastException is thrown before anything is added.
            SgClToolProjectFileModelManager lManager =
                (SgClToolProjectFileModelManager)SgMainModel.MainModel.ToolProjectFileModelManager;

            lManager.AddModel((DxModel)aData);

            return aData;
        }

        protected override object ProcessCheckin(object aSource, object aData)
        {
            SgClToolProjectFileModelManager lManager =
                (SgClToolProjectFileModelManager)SgMainModel.MainModel.ToolProjectFileModelManager;

            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        /// <summary>
        /// Checkout handles the data exactly as checkin does: the stored model is replaced by the
        /// incoming one.
        /// </summary>
        protected override object ProcessCheckout(object aSource, object aData)
        {
            SgClToolProjectFileModelManager lManager =
                (SgClToolProjectFileModelManager)SgMainModel.MainModel.ToolProjectFileModelManager;

            lManager.UpdateModel((DxModel)aData);

            return aData;
        }

        protected override object ProcessDelete(object aSource, object aData)
        {
            // Only the ID of the incoming model is used, and removal goes through the manager's
            // base type without the client cast.
            SgMainModel.MainModel.ToolProjectFileModelManager.RemoveModel(((DxModel)aData).ID);
            return aData;
        }

        protected override object ProcessProperties(object aSource, object aData)
        {
            SgMainModel.MainModel.ToolProjectFileModelManager.UpdateModel((DxModel)aData);
            return aData;
        }

        /// <summary>
        /// Opening a file needs no change to the client store, so the data is not passed on and
        /// null is returned.
        /// </summary>
        protected override object ProcessOpen(object aSource, object aData) { return null; }

        #endregion
    }
}
