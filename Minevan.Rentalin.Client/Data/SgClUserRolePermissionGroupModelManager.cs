/*
 * Client-side manager for user role permission groups that only supplies the XML collection and
 * item element names and builds an SgUserRolePermissionGroupModel from each XmlElement.
 */
using System.Xml;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClUserRolePermissionGroupModelManager : SgClModelManager, ISgUserRolePermissionGroupModelManager
    {
		#region ISgClModelManager Members

		public SgClUserRolePermissionGroupModelManager()
		{}

		public override string ModelManagerSerializableName
		{
			get{return "UserRolePermissionGroups"; }
		}

		public override string ModelSerializableName
		{
			get{return "UserRolePermissionGroup"; }
		}

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
            return new SgUserRolePermissionGroupModel(aElement, null);
		}
		#endregion
    }
}
