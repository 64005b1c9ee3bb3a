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
    ///  Implements the manager of business model for user roles, granting administration of user roles for this server.
    /// </summary>
    public class SgSrvUserRoleModelManager : 
                            SgSrvModelManager, 
                            ISgUserRoleModelManager
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SgSrvUserRoleModelManager() : base() 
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
                // Name of the XML element that wraps a list of user roles.
                return "UserRoles";
            }
        }
        /// <summary>
        /// Name
        /// </summary>
        public override string ModelSerializableName
        {
            get
            {
                // Name of the XML element for one user role.
                return "UserRole";
            }
        }

        /// <summary>
        /// Property that indicates the name of the table that stores data for this model on the data base.
        /// </summary>
        public override string DbTableName
        {
            // Database table holding user role rows.
            get { return "userrole"; }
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
            return new SgUserRoleModel(aRow);
        }

        /// <summary>
        /// Constructs and returns a model from data in a XML element.
        /// </summary>
        /// <param name="aElement">XML element holding model data.</param>
        /// <returns>Requested model.</returns>
        public override SgModel GetModelFromXmlElement(XmlElement aElement)
        {
            // No es necesari  instanciar  amb la StubClass
            return new SgUserRoleModel(aElement, null);
        }

        /// <summary>
        /// Property that indicates the implemented type of search item.
        /// </summary>
        public override SgSearchItemType SearchItemType
        {
            // Tags this manager's items as user roles in search results.
            get { return SgSearchItemType.UserRole; }
        }

        #endregion
    }
}
