/*
 * Manager contract that returns a data mart's parameters, looked up by ID, as a Hashtable.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgDataMartParameterModelManager: IDxModelManager, IDxXmlSerializable
	{
		Hashtable GetDataMartParameters(int aCubeID);
	}
}
