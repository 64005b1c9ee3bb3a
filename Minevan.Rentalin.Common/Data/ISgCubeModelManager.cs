/*
 * Cube manager contract: cube lookups by data mart or data source ID, synchronization of physical
 * cubes, and cube state changes.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	public interface ISgCubeModelManager: IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByDataMartID(int aID);
		IList GetModelsByDataSource(int aID);
		void SynchronizePhysicalCubes();
		bool ChangeCubeState(SgCubeModel aCubeModel);
	}
}
