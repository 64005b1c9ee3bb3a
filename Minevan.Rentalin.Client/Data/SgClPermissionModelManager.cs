/*
 * Client-side manager for permission models, which builds each model from an XML element and can
 * look up permissions by permission group.
 */
using System.Collections;
using System.Xml;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data {
	public class SgClPermissionModelManager: SgClModelManager, ISgPermissionModelManager {

		public SgClPermissionModelManager() { }

		public override string ModelManagerSerializableName {
			get { return "Permissions"; }
		}

		public override string ModelSerializableName {
			get { return "Permission"; }
		}

		public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement) {
			return new SgPermissionModel(aElement, null);
		}

		/// <summary>
		/// Scans the permission manager of SgMainModel.MainModel rather than this instance. Returns
		/// a new list of the permissions whose group ID equals the argument, or an empty list when
		/// none match.
		/// </summary>
		public IList GetPermissionsListForGroupID(int aUserRolePermissionGroupID) {
			ArrayList lList = new ArrayList();
			IList lPermissions = SgMainModel.MainModel.PermissionModelManager.GetModels();
			foreach (SgPermissionModel lPermission in lPermissions) {
				if (lPermission.UserRolePermissionGroupId == aUserRolePermissionGroupID) {
					lList.Add(lPermission);
				}
			}
			return lList;
		}

		protected override string SearchType {
			get {
				return null;
			}
		}
	}
}
