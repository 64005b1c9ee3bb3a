using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.Actions
{
	/// <summary>
    /// "User role permission" action class for the client side
	/// </summary>
    /// <remarks>
    /// This class inherits from the common SgUserRolePermissionAction class. It adds the needed actions 
    /// that must be executed in the client side. 
	/// </remarks>
    public class SgClUserRolePermissionAction : SgUserRolePermissionAction
	{
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="aActionName"> Action name </param>
        public SgClUserRolePermissionAction
        (
            SgActionName aActionName
        )
            : base(aActionName)
        {
        }

        /// <summary>
        /// Action for new user role permission. Not used in Client side
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
		///	</param>
        /// <returns> null </returns>
        protected override object ExecuteNew
        (
            object aSource,
            object aData
        )
        {
            // Overriding with an empty body makes creating a user role permission a no-op on the
            // client side; callers always receive null.
            return null;
        }

        /// <summary>
        /// Action for delete user role permission. Not used in Client side
        /// </summary>
        /// <param name="aSource">
        ///	Object that raises the event
        ///	</param>
        /// <param name="aData">
        ///	Object that contains additional information about the event
        ///	</param>
        /// <returns> null </returns>
        protected override object ExecuteDelete
        (
            object aSource,
            object aData
        )
        {
            // Deletion is likewise a no-op here, so none of the base class delete logic runs on
            // the client; callers always receive null.
            return null;
        }
	}
}
