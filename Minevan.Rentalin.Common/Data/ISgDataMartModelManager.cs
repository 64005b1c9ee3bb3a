/*
 * Data mart manager contract that adds a lookup of data marts by folder ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgDataMartModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByFolderID(int aFolderID);
	}
}
