using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The manager of the open sessions.
	/// </summary>
	public interface ISgSessionModelManager : IDxModelManager, IDxXmlSerializable
	{
	}
}
