using System;
using Minevan.Core.App;

namespace Minevan.Rentalin.Common.Actions
{
    /**
	 * Class SgUserRoleAction.
	 * This is the abstract class to define the actions that could occurs at the user roles.
	 * @version 1.0, Nov. 23, 2008
	 */
    public abstract class SgUserRoleAction : SgAction
    {
        /**
        * Function ExecuteNew.
        * The abstract function that executes the action "New User Role".
        * @param aSource The source whose the action comes from.
        * @param aData The data about the models the actions is about.
        * @return Possible return value when executing this action, null in any other case.
        * Last modified at Jan. 21, 2008
        */
        protected abstract Object ExecuteNew(Object aSource, Object aData);

        /**
        * Function ExecuteDelete.
        * The abstract function that executes the action "Delete User Role".
        * @param aSource The source whose the action comes from.
        * @param aData The data about the models the actions is about.
        * @return Possible return value when executing this action, null in any other case.
        * Last modified at Jan. 21, 2008
        */
        protected abstract Object ExecuteDelete(Object aSource, Object aData);

        /**
        * Function ExecuteProperties.
        * The abstract function that executes the action "User Role Properties".
        * @param aSource The source whose the action comes from.
        * @param aData The data about the models the actions is about.
        * @return Possible return value when executing this action, null in any other case.
        * Last modified at Jan. 21, 2008
        */
        protected abstract Object ExecuteProperties(Object aSource, Object aData);


        /**
	    * Constructor SgUserRoleAction.
	    * The constructor of the class that constructs a new instance of the class with its action name.
	    * @param aActionName The action name the action has.
	    * Last modified at Nov. 23, 2008
	    */
        public SgUserRoleAction(SgActionName aActionName)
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
            // Any exception from ExecuteNew, ExecuteDelete or ExecuteProperties is caught here and
            // passed to the application handler. Callers never see it and get null instead.
            try
            {
                // Dispatch uses only the action name given to the constructor. Any name other than
                // the three user-role names falls through to the null return.
                switch (mActionName)
                {
                    case SgActionName.UserRoleNew:
                        return this.ExecuteNew(aSource, aData);
                    case SgActionName.UserRoleDelete:
                        return this.ExecuteDelete(aSource, aData);
                    case SgActionName.UserRoleProperties:
                        return this.ExecuteProperties(aSource, aData);
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported with a null source, not with aSource.
                DxApplication.Application.ProcessException(null, ex);
            }
            // This is reached for an unmatched action name and after a handled exception. Neither
            // case can be told apart from a subclass method that itself returns null.
            return null;
        }
    }
}
