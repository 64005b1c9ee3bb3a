/*
 * Manager contract that returns one cube's parameters, looked up by cube ID, as a Hashtable.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgCubeParameterModelManager: IDxModelManager, IDxXmlSerializable
	{
		Hashtable GetCubeParameters(int aCubeID);
	}
}
