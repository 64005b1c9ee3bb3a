/*
 * Job manager contract that adds a lookup of jobs by data mart ID.
 */
using System.Collections;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgJobModelManager: IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByDataMartID(int aID);
	}
}
