using System;
using System.Collections;

using Minevan.Core.Actions;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI
{
	/// <summary>
	/// What the UI shows for one model type: name, image, context menu, search descriptor and the actions
	/// offered on a search result (by their text), each behind its permission.
	/// </summary>
	public class SgModelUIInfo
	{
		#region Attributes
		private string mName;
		private Type mModelType;
		private string mSmallImageResourceName;
		private SgCreateContextMenuDelegate mCreateContextMenuDelegate;
		private SgModelSearchUIDescriptor mSearchUIDescriptor;
		private ArrayList mActionNames = new ArrayList();
		private Hashtable mActions = new Hashtable();
		private Hashtable mPermissions = new Hashtable();
		private string mDefaultActionName = "";
		#endregion

		#region Properties
		/// <summary>Name of the model type shown to the user.</summary>
		public string Name { get { return mName; } set { mName = value; } }

		/// <summary>Model type described.</summary>
		public Type ModelType { get { return mModelType; } set { mModelType = value; } }

		/// <summary>Resource name of the 16x16 image.</summary>
		public string SmallImageResourceName { get { return mSmallImageResourceName; } set { mSmallImageResourceName = value; } }

		/// <summary>Builds the context menu of a model.</summary>
		public SgCreateContextMenuDelegate CreateContextMenuDelegate { get { return mCreateContextMenuDelegate; } set { mCreateContextMenuDelegate = value; } }

		/// <summary>Search descriptor of the model type.</summary>
		public SgModelSearchUIDescriptor SearchUIDesrcriptor { get { return mSearchUIDescriptor; } set { mSearchUIDescriptor = value; } }

		/// <summary>Texts of the actions, in the order they were added.</summary>
		public IList ActionNames { get { return mActionNames; } }

		/// <summary>Text of the default action ("" when there is none).</summary>
		public string DefaultActionName { get { return mDefaultActionName; } }

		/// <summary>The default action, or null when there is none or the user lacks its permission.</summary>
		public SgAction DefaultAction { get { return GetActionByName(mDefaultActionName) as SgAction; } }
		#endregion

		#region Methods
		/// <summary>Adds an action shown with the given text.</summary>
		public void AddAction(SgActionName aActionName, string aText, SgClUserRolePermissionManager.Permission aPermission, bool aIsDefault)
		{
			// Adding the same text twice lists it twice in ActionNames, while the later action and
			// permission replace the earlier ones in both tables.
			mActionNames.Add(aText);
			mActions[aText] = aActionName;
			mPermissions[aText] = aPermission;
			// When several actions are added as default, the last one wins.
			if (aIsDefault)
				mDefaultActionName = aText;
		}

		/// <summary>Gets the action shown with the given text; null when unknown or the user lacks the permission.</summary>
		public IDxAction GetActionByName(string aText)
		{
			// Hashtable.ContainsKey throws on a null key, so null text is turned away first.
			if (aText == null || !mActions.ContainsKey(aText))
				return null;
			// The permission enum's value is used as the ID of its permission model. It is looked
			// up on every call, so permissions removed or restored at run time take effect without
			// rebuilding this object.
			SgPermissionModel lPermission = (SgPermissionModel)SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)mPermissions[aText]);
			if (!SgClUserRolePermissionManager.UserHasPermission(lPermission))
				return null;
			return SgClApplication.Application.ActionController.GetActionByName(mActions[aText]);
		}
		#endregion
	}
}
