using System.Data;
using System.Xml;
using System.Collections;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Remote;
using Minevan.Rentalin.Common.Tools;
using Minevan.Core.Data;
using Minevan.XTral.DataBase;
using Minevan.Core.App;

namespace Minevan.Rentalin.Server.Data
{
    /// <summary>
    ///  Implements the manager of business model for user role permissions, granting administration of user role permissions for this server.
    /// </summary>
    public class SgSrvUserRolePermissionModelManager : 
                            SgSrvModelManager, 
                            ISgUserRolePermissionModelManager
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SgSrvUserRolePermissionModelManager() : base() 
        {
        }

        #region Metodos 
        /// <summary>
        /// Property that indicates the name to use when serializing a list of models.
        /// 
        /// </summary>
        public override string ModelManagerSerializableName
        {
            get
            {
                return "UserRolePermissions";
            }
        }
        /// <summary>
        /// Name
        /// </summary>
        public override string ModelSerializableName
        {
            get
            {
                return "UserRolePermission";
            }
        }

        /// <summary>
        /// Property that indicates the name of the table that stores data for this model on the data base.
        /// </summary>
        public override string DbTableName
        {
            get { return "userrolepermission"; }
        }

        /// <summary>
        /// Constructs and returns a model from data in a data row.
        /// </summary>
        /// <param name="aRow">Datarow holding model data.</param>
        /// <returns>Requested model.</returns>
        public override DxModel GetModelFromDataRow(DataRow aRow)
        {
            return new SgUserRolePermissionModel(aRow);
        }

        /// <summary>
        /// Constructs and returns a model from data in a XML element.
        /// </summary>
        /// <param name="aElement">XML element holding model data.</param>
        /// <returns>Requested model.</returns>
        public override SgModel GetModelFromXmlElement(XmlElement aElement)
        {
            // No es neccessari instanciar amb la StubClass
            return new SgUserRolePermissionModel(aElement, null);

        }

        /// <summary>
        /// Builds the list of user role permissions for a user role permission group (given its id).
        /// </summary>
        /// <param name="aUserRolePermissionGroupId">Id of the user role permission group to search for its user role permissions.</param>
        /// <returns>List with the user role permissions of the group with the indicated id.</returns>
        public IList GetUserRolePermissionsListForGroupID(int aUserRolePermissionGroupId)
        {
            // Never returns null. No result table or no rows gives an empty list.
            ArrayList upList = new ArrayList();
            // The group id is an int and is written straight into the query. The table name is
            // wrapped in the connector's enclosing character.
            string query = "SELECT * FROM " +
                       SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                       " WHERE userrolepermissiongroupid=" + aUserRolePermissionGroupId;

            DataSet dataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(query);
            if (dataSet.Tables.Count == 0)
                return upList;
            int tableIndex = 0;
            // When the result holds more than one table, the table at index 1 is read and any
            // further tables are ignored.
            if (dataSet.Tables.Count > 1)
                tableIndex++;
            int count = dataSet.Tables[tableIndex].Rows.Count;
            if (count == 0)
                return upList;

            for (int index = 0; index < count; index++)
            {
                DataRow row = dataSet.Tables[tableIndex].Rows[index];
                // Each row becomes a model through GetModelFromDataRow, in row order.
                upList.Add(GetModelFromDataRow(row));
            }
            return upList;
        }

        public SgUserRolePermissionModel GetUserRolePermissionModelForRoleIDAndPermissionID(int aRoleId, int aPermissionId)
        {
			// The table name is written out here instead of read from DbTableName. Both give
			// "userrolepermission".
			string query = "SELECT * FROM " +
                       SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + "userrolepermission" + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +
                       " WHERE userroleid=" + aRoleId+
                       " AND permissionid=" + aPermissionId;

            DataSet dataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(query);
            if (dataSet.Tables.Count == 0)
                return null;
            int tableIndex = 0;
            // Same table choice as above: the table at index 1 when there is more than one,
            // otherwise the table at index 0.
            if (dataSet.Tables.Count > 1)
                tableIndex++;
            int count = dataSet.Tables[tableIndex].Rows.Count;
            // Returns null when nothing matches. If several rows match the role and permission,
            // only the first row is used.
            if (count == 0)
                return null;
            // The cast holds because GetModelFromDataRow always builds an
            // SgUserRolePermissionModel.
            return (SgUserRolePermissionModel)this.GetModelFromDataRow(dataSet.Tables[tableIndex].Rows[0]);
        }


        #endregion
    }
}
