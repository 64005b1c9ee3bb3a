using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The manager of the history of the user actions.
	/// </summary>
	public interface ISgHistoryModelManager : IDxModelManager, IDxXmlSerializable
	{
	}
}
