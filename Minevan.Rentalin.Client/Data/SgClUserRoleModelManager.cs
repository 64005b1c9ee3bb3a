/*
 * Client-side manager for user roles that gives their XML element names, builds SgUserRoleModel
 * instances from XML, and supplies the icon, empty object path, Profiles_System search type and
 * display name used for roles.
 */
using System;
using System.Xml;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
    public class SgClUserRoleModelManager : SgClModelManager, ISgUserRoleModelManager
    {
        #region ISgClModelManager Members

        public SgClUserRoleModelManager()
		{}

		public override string ModelManagerSerializableName
		{
			get{return "UserRoles"; }
		}

		public override string ModelSerializableName
		{
			get{return "UserRole"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgUserRoleModel(aElement, null);
		}
		#endregion

        /// <summary>
        /// Returns one path for any ID, built from the ImagesPath setting with its backslashes
        /// doubled and the role icon file name appended.
        /// </summary>
        public override string GetIconPath(int aID)
        {
            return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\", @"\\") + @"\Roles 16.ico";
        }
        public override string GetObjectPath(int aID)
        {
            return "";
        }

        protected override string SearchType
        {
            get { return SgSearchItemType.Profiles_System.ToString(); }
        }
        public override string ShowedName
        {
            get { return "Rol de usuario"; }
        }
    }
}
