/*
 * Holds the cube model and index build operation given at construction, and exposes the cube model
 * through a read-only property. Run only writes a fixed series of DL3 log entries, marking its
 * entry, the before and after points of each named stage, and its exit.
 */
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Core.App;

namespace Minevan.Rentalin.Server.Managers
{
	public class SgSrvIndexBuildThreadHandler
	{
		private SgCubeModel mCubeModel;
		private IndexBuildOperation mOperation;

		public SgSrvIndexBuildThreadHandler(SgCubeModel aCubeModel, IndexBuildOperation aOperation)
		{
			mCubeModel = aCubeModel;
			mOperation = aOperation;
		}
		
		/// <summary>
		/// Each log entry goes through the application-wide log, so SgSrvApplication.Application
		/// must already exist when Run is called.
		/// </summary>
		public void Run()
		{
			SgSrvApplication.Application.Log.Write(this, "IN:Run", DxLogLevel.DL3);
			
			SgSrvApplication.Application.Log.Write(this, "IN:Run CubeRemoveBuild finished", DxLogLevel.DL3);
			
			SgSrvApplication.Application.Log.Write(this, "IN:Run OnIndexBuilded before", DxLogLevel.DL3);

			SgSrvApplication.Application.Log.Write(this, "IN:Run OnIndexBuilded finished", DxLogLevel.DL3);

			SgSrvApplication.Application.Log.Write(this, "IN:Run RemoveCubeModel before", DxLogLevel.DL3);

			SgSrvApplication.Application.Log.Write(this, "IN:Run RemoveCubeModel finished", DxLogLevel.DL3);
			
			SgSrvApplication.Application.Log.Write(this, "OUT:Run", DxLogLevel.DL3);
		}
						
		/// <summary>
		/// Returns the same reference passed to the constructor, which may be null.
		/// </summary>
		public SgCubeModel CubeModel
		{
			get
			{
				return mCubeModel;
			}
		}
	}
}
