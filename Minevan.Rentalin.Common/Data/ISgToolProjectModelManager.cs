using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// The manager of the tool projects.
	/// </summary>
	public interface ISgToolProjectModelManager : IDxModelManager, IDxXmlSerializable
	{
	}
}
