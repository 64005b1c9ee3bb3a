using System;
using System.Windows.Forms;
using Minevan.Core.Actions;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
    /// "Window" action class for the client side
	/// </summary>
    /// <remarks>
    /// This class shows many action to real native windows
	/// </remarks>
    public class SgClWindowAction : SgAction
	{
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="aActionName"> Action name </param>
        public SgClWindowAction
        (
            SgActionName aActionName
        )
            : base(aActionName)
        {
        }

        /// <summary>
		/// Handles actions regarding windows
		/// </summary>
		/// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
		///	</param>
        /// <returns> true </returns>
        public override object Execute
        (
            object aSource,
            object aData
        )
        {
            // The action name fixed at construction decides the branch, so one instance always
            // performs the same window operation.
            switch(this.mActionName)
            {
                case SgActionName.SG_CLOSE_ALL_WINDOWS:
                    return ExecuteCloseAll(aSource, aData);
                
                case SgActionName.SG_CLOSE_WINDOW:
                    return ExecuteClose(aSource, aData);
                
                case SgActionName.SG_SELECT_WINDOW:
                    return ExecuteSelect(aSource, aData);
                
                // Unrecognised action names do nothing and return true, unlike the handled cases,
                // which return null.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Closes all views
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
        ///	</param>
        /// <returns> null </returns>
        protected object ExecuteCloseAll
        (
            object aSource,
            object aData
        )
        {
            SgClMainIDETabControl IDETabControl = SgClApplication.Application.MainForm.MainIDETabControl;
            // The count is read once before any page is removed, so later removals do not change
            // the loop bounds.
            int tabs = IDETabControl.TabPages.Count;

            // Iterating from the last index down keeps lower indices valid while pages are
            // removed; with 3 tabs it closes indices 2, 1, then 0. With no tabs the loop body
            // never runs.
            for (int i = tabs - 1; i >= 0; i--)
            {
                // Para que se ejecute la accion Anterior()
                IDxAction action = SgClApplication.Application.ActionController.GetActionByName(SgActionName.SG_CLOSE_WINDOW);
                // Each page is passed as aData, which is the form ExecuteClose expects.
                action.Execute(aSource, IDETabControl.TabPages[i]);
            }

            return null;
        }
        
        /// <summary>
        /// Closes the specified window
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
        ///	</param>
        /// <returns> null </returns>
        protected object ExecuteClose
        (
            object aSource,
            object aData
        )
        {
            SgClMainIDETabControl IDETabControl = SgClApplication.Application.MainForm.MainIDETabControl;

            // aData must be a DxIDETabPage; any other non-null type throws InvalidCastException.
            IDETabControl.TabPages.Remove((DxIDETabPage)aData);

            return null;
        }

        /// <summary>
        /// Selects the specified window
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event	</param>
        /// <returns> null </returns>
        protected object ExecuteSelect
        (
            object aSource,
            object aData
        )
        {
            ((DxIDETabPage)aData).Selected = true;
            // As in ExecuteClose, aData must be a DxIDETabPage or the cast above throws.
            return null;
        }
	}

}
