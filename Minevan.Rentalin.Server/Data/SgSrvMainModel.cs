	/*
	 * Holds the server-side set of model managers and makes the most recently constructed instance
	 * available through a static accessor. The constructor stores itself in a shared static field,
	 * so MainModel returns whichever SgSrvMainModel was built last, and null before any is built.
	 * InitManagers, an override of the base-class hook, assigns the inherited manager fields and
	 * the extra server-only fields declared here. The read-only properties then hand those manager
	 * instances to other code, such as the path builders in the report and repository managers.
	 */
	using System;

	using Minevan.Rentalin.Common.Data;

	namespace Minevan.Rentalin.Server.Data
	{
		/// <summary>
		/// Descripción breve de SgSrvMainModel.
		/// </summary>
		public class SgSrvMainModel : SgMainModel
		{
			/// <summary>
			/// Server-only managers that the base class does not declare; they are assigned only in
			/// InitManagers and stay null until it runs.
			/// </summary>
			protected SgSrvSessionModelManager mSessionModelManager;
			protected SgSrvHistoryModelManager mHistoryModelManager;
			protected SgSrvLicenseModelManager mLicenseModelManager;
			protected SgSrvTaskHistoryModelManager mTaskHistoryModelManager;
			protected SgSrvIndexQueueItemModelManager mIndexQueueItemModelManager;
			protected SgSrvIndexQueueCubeModelManager mIndexQueueCubeModelManager;
			/// <summary>
			/// Same manager type as the field above, but a separate instance built with its own
			/// name string.
			/// </summary>
			protected SgSrvIndexQueueCubeModelManager mIndexQueueCubeDataModelManager;

			/// <summary>
			/// Shared by the whole process; each constructor call overwrites it, so a second
			/// instance replaces the first for every caller of MainModel.
			/// </summary>
			protected static SgSrvMainModel mMainModel = null;

			public SgSrvMainModel()
			{
				mMainModel = this;
			}

			/// <summary>
			/// Fills every inherited manager field with a server-side subclass, so code that reads
			/// those fields through this model gets the server implementations.
			/// </summary>
			protected override void InitManagers()
			{
				mDataMartModelManager = new SgSrvDataMartModelManager();
				mDataSourceModelManager = new SgSrvDataSourceModelManager();
				mFolderModelManager = new SgSrvFolderModelManager();
				mReportBookModelManager = new SgSrvReportBookModelManager();
				mReportModelManager = new SgSrvReportModelManager();
				mUserModelManager = new SgSrvUserModelManager();
				mUserRoleModelManager = new SgSrvUserRoleModelManager();
				mJobModelManager = new SgSrvJobModelManager();
				mTaskModelManager = new SgSrvTaskModelManager();
				mCubeModelManager = new SgSrvCubeModelManager();
				mRepositoryModelManager = new SgSrvRepositoryModelManager();
				mSessionModelManager = new SgSrvSessionModelManager();
				mToolProjectModelManager = new SgSrvToolProjectModelManager();
				mToolModelManager = new SgSrvToolModelManager();
				mToolProjectFileModelManager = new SgSrvToolProjectFileModelManager();
				mToolFileModelManager = new SgSrvToolFileModelManager();
				mToolProjectFileModificationModelManager = new SgSrvToolProjectFileModificationModelManager();
				mHistoryModelManager = new SgSrvHistoryModelManager();
				mLicenseModelManager = new SgSrvLicenseModelManager();
				mUserRolePermissionModelManager = new SgSrvUserRolePermissionModelManager();
				mUserRolePermissionGroupModelManager = new SgSrvUserRolePermissionGroupModelManager();
				mPermissionModelManager = new SgSrvPermissionModelManager();
				mTaskHistoryModelManager = new SgSrvTaskHistoryModelManager();
				mIndexQueueItemModelManager = new SgSrvIndexQueueItemModelManager();
				mIndexQueueCubeModelManager = new SgSrvIndexQueueCubeModelManager();
				// Built with the name "IndexQueueCubeData" instead of the default constructor used
				// on the line above, giving a second instance of the same manager type.
				mIndexQueueCubeDataModelManager = new SgSrvIndexQueueCubeModelManager("IndexQueueCubeData");
				mUpdateFilesModelManager = new SgSrvUpdateFilesModelManager();
			}

			public override String DbTableName
			{
				get { return "MainModel"; }
			}

			public SgSrvIndexQueueCubeModelManager IndexQueueCubeDataModelManager
			{
				get { return mIndexQueueCubeDataModelManager; }
			}

			public SgSrvIndexQueueCubeModelManager IndexQueueCubeModelManager
			{
				get { return mIndexQueueCubeModelManager; }
			}

			public SgSrvIndexQueueItemModelManager IndexQueueItemModelManager
			{
				get { return mIndexQueueItemModelManager; }
			}

			public SgSrvTaskHistoryModelManager TaskHistoryModelManager
			{
				get { return mTaskHistoryModelManager; }
			}

			public SgSrvSessionModelManager SessionModelManager
			{
				get { return mSessionModelManager; }
			}

			/// <summary>
			/// Returns null until an SgSrvMainModel has been constructed; GetObjectPath in the
			/// report, report book and repository managers reads folder and book managers through
			/// it.
			/// </summary>
			public static SgSrvMainModel MainModel
			{
				get { return mMainModel; }
			}

			public SgSrvHistoryModelManager HistoryModelManager
			{
				get { return mHistoryModelManager; }
			}

			public SgSrvLicenseModelManager LicenseModelManager
			{
				get { return mLicenseModelManager; }
			}
		}
	}
