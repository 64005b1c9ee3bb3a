using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The manager of the permission groups of the user roles.
	/// </summary>
	public interface ISgUserRolePermissionGroupModelManager : IDxModelManager, IDxXmlSerializable
	{
	}
}
