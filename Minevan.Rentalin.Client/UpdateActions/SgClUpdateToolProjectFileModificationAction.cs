/*
 * Handles tool project file modification actions on the client by overriding only the new case.
 * The incoming DxModel is added to the client's modification model manager and returned unchanged,
 * and other action kinds keep the base class behaviour.
 */
#region Using Directives

using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UpdateActions
{
    public class SgClUpdateToolProjectFileModificationAction : SgToolProjectFileModificationAction
    {
        public SgClUpdateToolProjectFileModificationAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        #region Overrides

        protected override object ProcessNew(object aSource, object aData)
        {
            // The cast throws InvalidCastException if the main model holds a manager that is not
            // the client type.
            SgClToolProjectFileModificationModelManager lManager =
                (SgClToolProjectFileModificationModelManager)SgMainModel.MainModel.ToolProjectFileModificationModelManager;

            lManager.AddModel((DxModel)aData);

            return aData;
        }

        #endregion
    }
}
