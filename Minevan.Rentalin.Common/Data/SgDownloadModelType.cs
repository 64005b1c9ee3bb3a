using System;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// INDEX maps to ModelsIndex, while Related_Cube_Index maps to Index.
	/// </summary>
	public enum SgDownloadModelType
	{
		Cube,
		Tool,
		Datamart,
		Index,
		ModelsIndex,
		Updatefile,
		CubeIndex,

		// Meanings the callers use that had no member
		CubesDataIndex,

		// Other spellings used by the callers
		CUBE = Cube,
		Related_Cube_Index = Index,
		INDEX = ModelsIndex,
		CubeIndexDownload = CubeIndex
	}
}
