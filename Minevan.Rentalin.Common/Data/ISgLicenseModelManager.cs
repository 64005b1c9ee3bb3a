/*
 * License manager contract that can fetch the last license model.
 */
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgLicenseModelManager: IDxModelManager, IDxXmlSerializable
	{
		SgLicenseModel GetLastLicenseModel();
	}
}
