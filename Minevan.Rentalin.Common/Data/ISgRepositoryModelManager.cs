/*
 * Repository manager contract: repositories by folder or data mart ID, and the ADO connection
 * string for one repository ID.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgRepositoryModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByFolderID(int aFolderID);
		IList GetModelsByDataMartID(int aDataMartID);
		string GetADOConnectionString(int aRepositoryID);
	}
}
