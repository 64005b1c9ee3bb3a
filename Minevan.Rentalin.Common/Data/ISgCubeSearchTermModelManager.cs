/*
 * Queries narrow step by step: first a cube's dimensions, then the levels of one dimension, then
 * the models at a given cube, dimension and level.
 */
using System.Collections;

using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Manager que trabaja con los modelos de busqueda de los cubos
	/// </summary>
	public interface ISgCubeSearchTermModelManager : IDxModelManager, IDxXmlSerializable
	{
		IList GetModelsByCubeID(int aID);
		IList GetDimensionsForCubeID(int aID);
		IList GetLevelsForCubeDimension(int aID, string aDimension);
		IList GetModelsByCubeIDDimensionLevel(int aID, string aDimension, string aLevel);
		bool ExistDataForCubeID(int aID);
		int CountByTermID(int aID);
		/// <summary>
		/// Takes the full key, including the cube ID; the model lookup below takes the same key
		/// without the cube.
		/// </summary>
		bool ExistsCubeSearchTermModelFromTerm(int aCubeID, string aDimension, string aLevel, int aSearchTermID);		
		SgCubeSearchTermModel GetModelByDimensionLevelSearchTermID(string aDimension, string aLevel, int aSearchTermID);
	}
}
