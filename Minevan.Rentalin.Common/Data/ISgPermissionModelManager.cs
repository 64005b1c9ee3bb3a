/*
 * Permission manager contract that lists the permissions of one user role permission group ID.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgPermissionModelManager: IDxModelManager, IDxXmlSerializable
	{
		IList GetPermissionsListForGroupID(int aUserRolePermissionGroupId);
	}
}
