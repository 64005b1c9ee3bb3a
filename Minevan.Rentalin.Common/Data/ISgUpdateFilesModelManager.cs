/*
 * Update file manager contract that fetches one SgModelUpdateFile by its name.
 */
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgUpdateFilesModelManager : IDxModelManager, IDxXmlSerializable
	{
		SgModelUpdateFile GetModelByName(string aName);	
	}
}
