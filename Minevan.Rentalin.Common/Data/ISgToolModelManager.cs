using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The manager of the tools.
	/// </summary>
	public interface ISgToolModelManager : IDxModelManager, IDxXmlSerializable
	{
	}
}
