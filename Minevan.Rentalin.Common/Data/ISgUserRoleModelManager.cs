using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The manager of the user roles.
	/// </summary>
	public interface ISgUserRoleModelManager : IDxModelManager, IDxXmlSerializable
	{
	}
}
