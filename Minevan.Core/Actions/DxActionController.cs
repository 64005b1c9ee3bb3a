/*
 * Keeps a name-keyed registry of actions for a controller whose subclasses implement
 * ExecuteAction; the paused flag is only stored and exposed here.
 */
using System.Collections;

namespace Minevan.Core.Actions
{
	public abstract class DxActionController : IDxActionable
	{
		public abstract object ExecuteAction(object aSource, object aActionName, object aData);

		protected bool mControllerPaused = false;

		public bool ControllerPaused
		{
			get
			{
				return mControllerPaused;
			}
			set
			{
				mControllerPaused = value;
			}
		}

		protected Hashtable mActionHashTable = null;

		public DxActionController()
		{
			mActionHashTable = new Hashtable();
		}

		public virtual void AddAction(IDxAction aAction)
		{
			// Hashtable.Add throws if an action with the same name is already registered, so
			// replacing one needs RemoveAction first.
			mActionHashTable.Add(aAction.GetName(), aAction);
		}

		public virtual void RemoveAction(IDxAction aAction)
		{
			if (mActionHashTable.ContainsKey(aAction.GetName()))
				mActionHashTable.Remove(aAction.GetName());
		}

		public virtual IDxAction GetActionByName(object aName)
		{
			return (IDxAction)mActionHashTable[aName];
		}
	}
}
