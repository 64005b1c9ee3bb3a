/*
 * Client-side manager for user role permissions. Besides building models from XML, it looks
 * permissions up by group or by role and permission, deletes a role's permissions, and can strip
 * all permissions and later put them back. Lookups and deletions go through the main model's
 * UserRolePermissionModelManager, while backup and restore work directly on the base class's
 * mModelHashTable. Only the parameterless RemoveAllPermissions fills the backup, so it must run
 * before RestoreAllPermissions has anything to restore.
 */
using System.Xml;
using System.Collections;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClUserRolePermissionModelManager : SgClModelManager, ISgUserRolePermissionModelManager
    {
		#region ISgClModelManager Members

		public SgClUserRolePermissionModelManager()
		{}

		public override string ModelManagerSerializableName
		{
			get{return "UserRolePermissions"; }
		}

		public override string ModelSerializableName
		{
			get{return "UserRolePermission"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgUserRolePermissionModel(aElement, null);
		}
		#endregion

        #region ISgUserRolePermissionModelManager Members

        /// <summary>
        /// Returns a new list of the main model's permissions whose UserRolePermissionGroupId
        /// equals the argument; the list is empty when none match.
        /// </summary>
        public IList GetUserRolePermissionsListForGroupID(int aUserRolePermissionGroupID)
        {
            ArrayList Response = new ArrayList();
            IList Models = SgMainModel.MainModel.UserRolePermissionModelManager.GetModels();
            foreach (SgUserRolePermissionModel Model in Models)
            {
                if (Model.UserRolePermissionGroupId == aUserRolePermissionGroupID)
                    Response.Add(Model);
            }
            return Response;
        }
        /// <summary>
        /// Linear scan that returns the first permission matching both the role ID and the
        /// permission ID, or null when no such pair exists.
        /// </summary>
        public SgUserRolePermissionModel GetUserRolePermissionModelForRoleIDAndPermissionID(int aRoleId,int aPermissionId)
        {
            IList Models = SgMainModel.MainModel.UserRolePermissionModelManager.GetModels();
            foreach (SgUserRolePermissionModel Model in Models)
            {
                if (Model.UserRoleId == aRoleId && Model.PermissionId == aPermissionId)
                    return Model;
            }
            return null;
        }


        /// <summary>
        /// Matches are gathered into a separate list first, so RemoveModel runs only after the scan
        /// over Models has finished. The five permissions named in the conditions below are kept
        /// for the role.
        /// </summary>
        public void RemoveUserRolePermissionsForRoleID(int aRoleId)
        {
            IList Models = SgMainModel.MainModel.UserRolePermissionModelManager.GetModels();
            ArrayList aPermissions = new ArrayList();
            foreach (SgUserRolePermissionModel Model in Models)
            {
                if (Model.UserRoleId == aRoleId)
                    aPermissions.Add(Model);
            }
            if (aPermissions.Count > 0)
            {
                foreach (SgUserRolePermissionModel MyModel in aPermissions)
                {
                    if (MyModel.PermissionId!=4 && //Conexion Remota
                        MyModel.PermissionId != 9 && //Actualización WEB
                        MyModel.PermissionId != 16 && //Copia de Seguridad
                        MyModel.PermissionId != 62 && //Actualización desde Usb
                        MyModel.PermissionId != 14) //Ingresar al Sistema
                        SgMainModel.MainModel.UserRolePermissionModelManager.RemoveModel(MyModel.ID);
                }
            }
        }

        /// <summary>
        /// Copy of the model table taken by RemoveAllPermissions(); it stays null until the first
        /// backup and is emptied after each restore.
        /// </summary>
        private Hashtable mBackUpList;
        public void RemoveAllPermissions()
        {
            if (mBackUpList == null)
                mBackUpList = new Hashtable();
            object valor;
            // Copies every key and model into the backup; keys already present from an earlier
            // backup are overwritten.
            foreach (object obj in mModelHashTable.Keys)
            {
                valor = mModelHashTable[obj];
                mBackUpList[obj] = valor;
            }
            RemoveAllPermissions(true);
        }
        /// <summary>
        /// Removes every permission of every role except the four named ones that are always kept;
        /// permission 14 is also kept when aLeaveMimimumPermissions is true. Example: a role
        /// holding 4, 14 and 20 keeps 4 and 14 with true, and only 4 with false.
        /// </summary>
        public void RemoveAllPermissions(bool aLeaveMimimumPermissions)
        {
            IList Models = SgMainModel.MainModel.UserRolePermissionModelManager.GetModels();
            ArrayList aPermissions = new ArrayList();
            foreach (SgUserRolePermissionModel Model in Models)
            {
                aPermissions.Add(Model);
            }
            if (aPermissions.Count > 0)
            {
                foreach (SgUserRolePermissionModel MyModel in aPermissions)
                {
                    if (MyModel.PermissionId != 4 && //Conexion Remota
                        MyModel.PermissionId != 9 && //Actualización WEB
                        MyModel.PermissionId != 16 && //Copia de Seguridad
                        MyModel.PermissionId != 62 && //Actualización desde Usb
                        !(MyModel.PermissionId == 14 && aLeaveMimimumPermissions)) //Ingresar al Sistema
                        SgMainModel.MainModel.UserRolePermissionModelManager.RemoveModel(MyModel.ID);
                }
            }
        }
        /// <summary>
        /// Replaces the whole table with the backup and then clears the backup, so a second call
        /// without a new backup leaves the table unchanged.
        /// </summary>
        public void RestoreAllPermissions()
        {
            if (mBackUpList != null && mBackUpList.Count > 0)
            {
                mModelHashTable.Clear();
                object valor;
                foreach (object obj in mBackUpList.Keys)
                {
                    valor = mBackUpList[obj]; 
                    mModelHashTable.Add(obj, valor);
                }
                mBackUpList.Clear();
            }
        }

        #endregion
    }
}
