/*
 * Data source manager contract that adds a lookup of data sources by folder ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgDataSourceModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByFolderID(int aID);
	}
}
