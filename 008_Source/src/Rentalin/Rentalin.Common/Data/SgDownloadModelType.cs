using System;

namespace Minevan.Rentalin.Common.Data
{
	public enum SgDownloadModelType
	{
		Cube,
		Tool,
		Datamart,
		Index,
		ModelsIndex,
		Updatefile,
		CubeIndex
	}
}
