using System;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Actions
{
    /**
	 * Class SgUserRolePermissionAction.
	 * This is the abstract class to define the actions that could occurs at the user role permissions.
	 * @version 1.0, Nov. 23, 2008
	 */
    public abstract class SgUserRolePermissionAction : SgAction
    {
        /**
        * Function ExecuteNew.
        * The abstract function that executes the action "New User Role Permission".
        * @param aSource The source whose the action comes from.
        * @param aData The data about the models the actions is about.
        * @return Possible return value when executing this action, null in any other case.
        * Last modified at Jan. 21, 2008
        */
        protected abstract Object ExecuteNew(Object aSource, Object aData);

        /**
        * Function ExecuteDelete.
        * The abstract function that executes the action "Delete User Role Permission".
        * @param aSource The source whose the action comes from.
        * @param aData The data about the models the actions is about.
        * @return Possible return value when executing this action, null in any other case.
        * Last modified at Jan. 21, 2008
        */
        protected abstract Object ExecuteDelete(Object aSource, Object aData);


        /**
	    * Constructor SgUserRolePermissionAction.
	    * The constructor of the class that constructs a new instance of the class with its action name.
	    * @param aActionName The action name the action has.
	    * Last modified at Nov. 23, 2008
	    */
        public SgUserRolePermissionAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        /**
        * Function Execute.
        * The function that executes the action according to the saved command type.
        * @param aSource The source whose the action comes from.
        * @param aData The data about the models the actions is about.
        * @return Possible return value when executing this action, null in any other case.
        * Last modified at Jan. 21, 2008
        */
        public override Object Execute(Object aSource, Object aData)
        {
            // Exceptions from ExecuteNew or ExecuteDelete go to the application handler and are
            // not rethrown, so callers get null.
            try
            {
                // Only the two permission names dispatch. No properties action exists here, so
                // UserRolePermission names other than New and Delete, and all other names, return
                // null.
                switch (mActionName)
                {
                    case SgActionName.UserRolePermissionNew:
                        return this.ExecuteNew(aSource, aData);
                    case SgActionName.UserRolePermissionDelete:
                        return this.ExecuteDelete(aSource, aData);
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                DxApplication.Application.ProcessException(null, ex);
            }
            // Null is returned for an unmatched name, for a handled exception, or when a subclass
            // returns null itself.
            return null;
        }
    }
}
