/*
 * Manager contract for role-permission links: lists the links in one permission group, or fetches
 * the single link for a role ID and permission ID pair.
 */
using System.Collections;

using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgUserRolePermissionModelManager: IDxModelManager, IDxXmlSerializable
	{
		IList GetUserRolePermissionsListForGroupID(int aUserRolePermissionGroupId);
		SgUserRolePermissionModel GetUserRolePermissionModelForRoleIDAndPermissionID(int aRoleId, int aPermissionId);
	}
}
