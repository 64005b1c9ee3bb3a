namespace Minevan.Rentalin.Client.UI
{
	using System;
	using System.Collections;

	using Minevan.Core.Actions;
	using Minevan.Rentalin.Client.App;
	using Minevan.Rentalin.Client.Managers;
	using Minevan.Rentalin.Client.UI.Controls.Base.Search;
	using Minevan.Rentalin.Common.Actions;
	using Minevan.Rentalin.Common.Data;

	/// <summary>
	/// Datos de interfaz de un tipo de modelo: nombre, imagen, menú contextual, descriptor de búsqueda
	/// y las acciones que se ofrecen sobre un modelo de ese tipo (enlaces de los resultados de búsqueda).
	/// </summary>
	public class SgModelUIInfo
	{
		#region Attributes

		private string mName;
		private Type mModelType;
		private string mSmallImageResourceName;
		private SgCreateContextMenuDelegate mCreateContextMenuDelegate;
		private SgModelSearchUIDescriptor mSearchUIDescriptor;

		/// <summary>Textos de las acciones, en el orden en que se agregaron.</summary>
		private ArrayList mActionNames;

		/// <summary>Texto de la acción → nombre de la acción (SgActionName).</summary>
		private Hashtable mActions;

		/// <summary>Texto de la acción → permiso que exige.</summary>
		private Hashtable mPermissions;

		private string mDefaultActionName;
		private SgActionName mDefaultAction;
		private bool mHasDefaultAction;

		#endregion

		#region Constructors

		/// <summary>
		/// Crea los datos de interfaz vacíos (sin acciones).
		/// </summary>
		public SgModelUIInfo()
		{
			mActionNames = new ArrayList();
			mActions = new Hashtable();
			mPermissions = new Hashtable();
			mDefaultActionName = "";
		}

		#endregion

		#region Methods

		/// <summary>
		/// Agrega una acción sobre los modelos de este tipo.
		/// </summary>
		/// <param name="aActionName">Acción que se ejecuta.</param>
		/// <param name="aText">Texto que ve el usuario (también identifica la acción en el HTML de resultados).</param>
		/// <param name="aPermission">Permiso que exige la acción.</param>
		/// <param name="aIsDefault">Indica si es la acción por omisión (la del nombre del modelo).</param>
		public void AddAction(SgActionName aActionName, string aText, SgClUserRolePermissionManager.Permission aPermission, bool aIsDefault)
		{
			if (!mActions.ContainsKey(aText))
			{
				mActionNames.Add(aText);
			}
			mActions[aText] = aActionName;
			mPermissions[aText] = aPermission;

			if (aIsDefault)
			{
				mDefaultActionName = aText;
				mDefaultAction = aActionName;
				mHasDefaultAction = true;
			}
		}

		/// <summary>
		/// Obtiene la acción que corresponde a un texto de acción.
		/// </summary>
		/// <param name="aText">Texto de la acción.</param>
		/// <returns>La acción, o null si no existe o si el usuario actual no tiene el permiso que exige.</returns>
		public IDxAction GetActionByName(string aText)
		{
			if (aText == null || !mActions.ContainsKey(aText))
			{
				return null;
			}

			if (!UserHasPermission((SgClUserRolePermissionManager.Permission)mPermissions[aText]))
			{
				return null;
			}

			return SgClApplication.Application.ActionController.GetActionByName((SgActionName)mActions[aText]);
		}

		/// <summary>
		/// Indica si el usuario actual tiene un permiso (un permiso que el modelo no conoce no restringe).
		/// </summary>
		protected bool UserHasPermission(SgClUserRolePermissionManager.Permission aPermission)
		{
			SgPermissionModel lPermission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)aPermission) as SgPermissionModel;

			if (lPermission == null)
			{
				return true;
			}

			return SgClUserRolePermissionManager.UserHasPermission(lPermission);
		}

		#endregion

		#region Properties

		/// <summary>Nombre del tipo de modelo que ve el usuario.</summary>
		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		/// <summary>Tipo (clase) del modelo.</summary>
		public Type ModelType
		{
			get { return mModelType; }
			set { mModelType = value; }
		}

		/// <summary>Nombre del recurso de la imagen pequeña del tipo de modelo.</summary>
		public string SmallImageResourceName
		{
			get { return mSmallImageResourceName; }
			set { mSmallImageResourceName = value; }
		}

		/// <summary>Crea el menú contextual de un modelo de este tipo.</summary>
		public SgCreateContextMenuDelegate CreateContextMenuDelegate
		{
			get { return mCreateContextMenuDelegate; }
			set { mCreateContextMenuDelegate = value; }
		}

		/// <summary>Descriptor de búsqueda del tipo de modelo.</summary>
		public SgModelSearchUIDescriptor SearchUIDesrcriptor
		{
			get { return mSearchUIDescriptor; }
			set { mSearchUIDescriptor = value; }
		}

		/// <summary>Textos de las acciones, en orden.</summary>
		public IList ActionNames
		{
			get { return mActionNames; }
		}

		/// <summary>Texto de la acción por omisión, o "" si no hay.</summary>
		public string DefaultActionName
		{
			get { return mDefaultActionName; }
		}

		/// <summary>Acción por omisión (registrada en el controlador de acciones), o null.</summary>
		public SgAction DefaultAction
		{
			get
			{
				if (!mHasDefaultAction)
				{
					return null;
				}
				return SgClApplication.Application.ActionController.GetActionByName(mDefaultAction) as SgAction;
			}
		}

		#endregion
	}
}
