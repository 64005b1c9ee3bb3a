using System.Data;
using System.Xml;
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
    ///  Implements the manager of business model for user role permission groups, granting administration of user role permission groups for this server.
    /// </summary>
    public class SgSrvUserRolePermissionGroupModelManager : 
                            SgSrvModelManager, 
                            ISgUserRolePermissionGroupModelManager
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SgSrvUserRolePermissionGroupModelManager() : base() 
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
                // Name of the XML element that wraps a list of permission groups.
                return "UserRolePermissionGroups";
            }
        }
        /// <summary>
        /// Name
        /// </summary>
        public override string ModelSerializableName
        {
            get
            {
                // Name of the XML element for one permission group.
                return "UserRolePermissionGroup";
            }
        }

        /// <summary>
        /// Property that indicates the name of the table that stores data for this model on the data base.
        /// </summary>
        public override string DbTableName
        {
            // Database table holding permission group rows.
            get { return "userrolepermissiongroup"; }
        }

        /// <summary>
        /// Constructs and returns a model from data in a data row.
        /// </summary>
        /// <param name="aRow">Datarow holding model data.</param>
        /// <returns>Requested model.</returns>
        public override DxModel GetModelFromDataRow(DataRow aRow)
        {
            // Used when loading from the database. The XML path below passes null as the second
            // constructor argument instead.
            return new SgUserRolePermissionGroupModel(aRow);
        }

        /// <summary>
        /// Constructs and returns a model from data in a XML element.
        /// </summary>
        /// <param name="aElement">XML element holding model data.</param>
        /// <returns>Requested model.</returns>
        public override SgModel GetModelFromXmlElement(XmlElement aElement)
        {
            // No es necesari  instanciar  amb la StubClass
            return new SgUserRolePermissionGroupModel(aElement, null);
        }

        #endregion
    }
}
