/*
 * Acts as the root model. It holds one manager per entity kind and exposes the most recently
 * constructed instance through the static MainModel. Both constructors record this as MainModel
 * and then call the abstract InitManagers, in which a subclass fills the manager fields. The
 * default constructor then indexes every manager in a Hashtable keyed by its runtime type. The XML
 * constructor instead offers each child element to every non-null manager. Serialize does the
 * reverse of the XML constructor: it lets each non-null manager append its content under this
 * model's element.
 */
using System.Xml;
using System.Collections;

namespace Minevan.Rentalin.Common.Data
{
	public abstract class SgMainModel : SgModel
	{

		#region Attributes

		/// <summary>
		/// Set before InitManagers runs, so MainModel already returns this instance while the
		/// managers are being created. A later construction replaces it.
		/// </summary>
		protected static SgMainModel mMainModel = null;

		protected ISgDataMartModelManager mDataMartModelManager;
		protected ISgDataSourceModelManager mDataSourceModelManager;
		protected ISgFolderModelManager mFolderModelManager;
		protected ISgReportBookModelManager mReportBookModelManager;
		protected ISgReportModelManager mReportModelManager;
		protected ISgUserModelManager mUserModelManager;
		protected ISgUserRoleModelManager mUserRoleModelManager;
		protected ISgJobModelManager mJobModelManager;
		protected ISgTaskModelManager mTaskModelManager;
		protected ISgCubeModelManager mCubeModelManager;
		protected ISgRepositoryModelManager mRepositoryModelManager;
		protected ISgToolProjectModelManager mToolProjectModelManager;
		protected ISgToolProjectFileModificationModelManager mToolProjectFileModificationModelManager;
		protected ISgToolModelManager mToolModelManager;
		protected ISgToolProjectFileModelManager mToolProjectFileModelManager;
		protected ISgToolFileModelManager mToolFileModelManager;
		protected ISgUserRolePermissionModelManager mUserRolePermissionModelManager;
		protected ISgUserRolePermissionGroupModelManager mUserRolePermissionGroupModelManager;
		protected ISgPermissionModelManager mPermissionModelManager;
		protected ISgUpdateFilesModelManager mUpdateFilesModelManager ;

		/// <summary>
		/// Keyed by each manager's concrete runtime type (GetType), not by its interface, so
		/// lookups must use the implementing class. Only InitializeModelManagerList fills it.
		/// </summary>
		protected Hashtable mModelManagers; 
		
		#endregion
		
		#region Constructors & Destructor 

		/// <summary> 
		///  Constructor de la clase,
		/// </summary>
		public SgMainModel():base(0)
		{
			// The order matters: the static is set first, then managers are created, then they are
			// indexed. InitManagers is a virtual call made from a constructor, so the subclass
			// override runs before the subclass constructor body; fields assigned only in that
			// body are still unset.
			mMainModel = this;	
			InitManagers();
			InitializeModelManagerList();
		}

		/// <summary>
		/// Must assign every manager field that InitializeModelManagerList reads; if any is left
		/// null, that method throws NullReferenceException on GetType.
		/// </summary>
		protected abstract void InitManagers();

	
		/// <summary>
		/// Agregamos los managers a la lista
		/// </summary>
		protected virtual void InitializeModelManagerList()
		{

			// Builds a new table on every call. Hashtable.Add throws ArgumentException if two
			// managers share the same concrete type.
			mModelManagers = new Hashtable();

			mModelManagers.Add(mDataMartModelManager.GetType(),mDataMartModelManager);
			mModelManagers.Add(mDataSourceModelManager.GetType(),mDataSourceModelManager);
			mModelManagers.Add(mFolderModelManager.GetType(),mFolderModelManager);
			mModelManagers.Add(mReportBookModelManager.GetType(),mReportBookModelManager);
			mModelManagers.Add(mReportModelManager.GetType(),mReportModelManager);
			mModelManagers.Add(mUserModelManager.GetType(),mUserModelManager);
			mModelManagers.Add(mUserRoleModelManager.GetType(),mUserRoleModelManager);
			mModelManagers.Add(mJobModelManager.GetType(),mJobModelManager);
			mModelManagers.Add(mTaskModelManager.GetType(),mTaskModelManager);
			mModelManagers.Add(mCubeModelManager.GetType(),mCubeModelManager);
			mModelManagers.Add(mRepositoryModelManager.GetType(),mRepositoryModelManager);
			mModelManagers.Add(mToolProjectModelManager.GetType(),mToolProjectModelManager);
			mModelManagers.Add(mToolProjectFileModificationModelManager.GetType(),mToolProjectFileModificationModelManager);
			mModelManagers.Add(mToolModelManager.GetType(),mToolModelManager);
			mModelManagers.Add(mToolProjectFileModelManager.GetType(),mToolProjectFileModelManager);
			mModelManagers.Add(mToolFileModelManager.GetType(),mToolFileModelManager);
			mModelManagers.Add(mUserRolePermissionModelManager.GetType(),mUserRolePermissionModelManager);
			mModelManagers.Add(mUserRolePermissionGroupModelManager.GetType(),mUserRolePermissionGroupModelManager);
			mModelManagers.Add(mPermissionModelManager.GetType(),mPermissionModelManager);
			mModelManagers.Add(mUpdateFilesModelManager.GetType(),mUpdateFilesModelManager);

		}
		
        /// <summary> Constructor que recibe un XmlElement desde el cual inicializa los atributos de la clase.
		/// </summary>
        public SgMainModel(XmlElement aElement):base(0)
		{
			// This constructor never calls InitializeModelManagerList, so ModelManagers stays null
			// for a model built from XML. Managers left null by InitManagers are skipped instead
			// of throwing.
			mMainModel = this;
			InitManagers();
			foreach (XmlNode node in aElement.ChildNodes)
			{
				// Skips text, whitespace and comment nodes; only elements are passed on.
				if(node is XmlElement)
				{
					XmlElement el = (XmlElement)node;
					// Every non-null manager receives every child element, and
					// PopulateFromXmlElement decides which ones it takes. The cast throws
					// InvalidCastException if a manager does not derive from SgModelManager.
					if(mDataMartModelManager!=null) ((SgModelManager)mDataMartModelManager).PopulateFromXmlElement(el);
					if(mDataSourceModelManager!=null) ((SgModelManager)mDataSourceModelManager).PopulateFromXmlElement(el);
					if(mFolderModelManager!=null) ((SgModelManager)mFolderModelManager).PopulateFromXmlElement(el);
					if(mReportBookModelManager!=null) ((SgModelManager)mReportBookModelManager).PopulateFromXmlElement(el);
					if(mReportModelManager!=null) ((SgModelManager)mReportModelManager).PopulateFromXmlElement(el);
					if(mUserModelManager!=null) ((SgModelManager)mUserModelManager).PopulateFromXmlElement(el);
					if(mUserRoleModelManager!=null) ((SgModelManager)mUserRoleModelManager).PopulateFromXmlElement(el);
					if(mJobModelManager!=null) ((SgModelManager)mJobModelManager).PopulateFromXmlElement(el);
					if(mTaskModelManager!=null) ((SgModelManager)mTaskModelManager).PopulateFromXmlElement(el);
					if(mCubeModelManager!=null) ((SgModelManager)mCubeModelManager).PopulateFromXmlElement(el);
					if(mRepositoryModelManager!=null) ((SgModelManager)mRepositoryModelManager).PopulateFromXmlElement(el);
					if(mToolProjectModelManager!=null) ((SgModelManager)mToolProjectModelManager).PopulateFromXmlElement(el);
					if(mToolModelManager!=null) ((SgModelManager)mToolModelManager).PopulateFromXmlElement(el);
					if(mToolProjectFileModelManager!=null) ((SgModelManager)mToolProjectFileModelManager).PopulateFromXmlElement(el);
					if(mToolFileModelManager!=null) ((SgModelManager)mToolFileModelManager).PopulateFromXmlElement(el);
					if(mToolProjectFileModificationModelManager!=null) ((SgModelManager)mToolProjectFileModificationModelManager).PopulateFromXmlElement(el);
					if(mUserRolePermissionModelManager!=null) ((SgModelManager)mUserRolePermissionModelManager).PopulateFromXmlElement(el);
					if(mUserRolePermissionGroupModelManager!=null) ((SgModelManager)mUserRolePermissionGroupModelManager).PopulateFromXmlElement(el);
					if(mPermissionModelManager!=null) ((SgModelManager)mPermissionModelManager).PopulateFromXmlElement(el);
					if(mUpdateFilesModelManager!=null) ((SgModelManager)mUpdateFilesModelManager).PopulateFromXmlElement(el);
				}
			}
		}
		#endregion

		#region Getters and Setters
		/// <summary>
		/// Null until some SgMainModel has been constructed; after that it holds the latest one.
		/// </summary>
		public static SgMainModel MainModel
		{
			get{return mMainModel;}
		}
		
		/// <summary>
		/// Filled only by the default constructor; after the XML constructor it returns null.
		/// </summary>
		public Hashtable ModelManagers
		{
			get{return mModelManagers;}
		}
		
		public ISgUserModelManager UserModelManager
		{
			get{return mUserModelManager;}
		}

		public ISgUserRoleModelManager UserRoleModelManager
		{
			get{return mUserRoleModelManager;}
		}

		public ISgDataMartModelManager DataMartModelManager
		{
			get{return mDataMartModelManager;}
		}

		public ISgDataSourceModelManager DataSourceModelManager
		{
			get{return mDataSourceModelManager;}
		}

		public ISgFolderModelManager FolderModelManager
		{
			get{return mFolderModelManager;}
		}

		public ISgReportBookModelManager ReportBookModelManager
		{
			get{return mReportBookModelManager;}
		}

		public ISgReportModelManager ReportModelManager
		{
			get{return mReportModelManager;}
		}

		public ISgJobModelManager JobModelManager
		{
			get{return mJobModelManager;}
		}
		public ISgTaskModelManager TaskModelManager
		{
			get{return mTaskModelManager;}
		}
		public ISgCubeModelManager CubeModelManager
		{
			get{return mCubeModelManager;}
		}
		public ISgRepositoryModelManager RepositoryModelManager
		{
			get{return mRepositoryModelManager;}
		}
		public ISgToolProjectModelManager ToolProjectModelManager
		{
			get{return mToolProjectModelManager;}
		}
		public ISgToolModelManager ToolModelManager
		{
			get{return mToolModelManager;}
		}
		
		public ISgToolProjectFileModelManager ToolProjectFileModelManager
		{
			get{return mToolProjectFileModelManager;}
		}
		
		public ISgToolFileModelManager ToolFileModelManager
		{
			get{return mToolFileModelManager;}
		}
		
		public ISgToolProjectFileModificationModelManager ToolProjectFileModificationModelManager
		{
			get{return mToolProjectFileModificationModelManager;}
		}

		public ISgUserRolePermissionModelManager UserRolePermissionModelManager
		{
			get{return mUserRolePermissionModelManager;}
		}

		public ISgUserRolePermissionGroupModelManager UserRolePermissionGroupModelManager
		{
			get{return mUserRolePermissionGroupModelManager;}
		}

		public ISgPermissionModelManager PermissionModelManager
		{
			get{return mPermissionModelManager;}
		}

		public ISgUpdateFilesModelManager UpdateFilesModelManager
		{
			get{return mUpdateFilesModelManager;}
		}
		#endregion
		
        #region Serialization Methods

		/// <summary>
		/// Serializa las propiedades de este modelo y las asigna a un nuevo 
		/// elemento en el nodo que viene como parámetro.
		/// </summary>
		/// <param name="aNode"></param>
		/// <returns></returns>
		public override XmlElement Serialize(System.Xml.XmlNode aNode)
		{
			//Serializamos los atributos del padre
			XmlElement node = base.Serialize(aNode);
			// Managers write their content under this element in the order of these lines, which
			// sets the child order in the output. This order differs from the order the XML
			// constructor uses, and managers that are null write nothing.
			if(mDataMartModelManager!=null) mDataMartModelManager.Serialize(node);
			if(mDataSourceModelManager!=null) mDataSourceModelManager.Serialize(node);
			if(mFolderModelManager!=null) mFolderModelManager.Serialize(node);
			if(mReportBookModelManager!=null) mReportBookModelManager.Serialize(node);
			if(mReportModelManager!=null) mReportModelManager.Serialize(node);
			if(mJobModelManager!=null) mJobModelManager.Serialize(node);
			if(mTaskModelManager!=null) mTaskModelManager.Serialize(node);
			if(mCubeModelManager!=null) mCubeModelManager.Serialize(node);
			if(mRepositoryModelManager!=null) mRepositoryModelManager.Serialize(node);
			if(mUserModelManager!=null) mUserModelManager.Serialize(node);
			if(mUserRoleModelManager!=null) mUserRoleModelManager.Serialize(node);
			if(mToolModelManager!=null) mToolModelManager.Serialize(node);
			if(mToolProjectModelManager!=null) mToolProjectModelManager.Serialize(node);
			if(mToolProjectFileModelManager!=null) mToolProjectFileModelManager.Serialize(node);
			if(mToolFileModelManager!=null) mToolFileModelManager.Serialize(node);
			if(mToolProjectFileModificationModelManager!=null) mToolProjectFileModificationModelManager.Serialize(node);
			if(mUserRolePermissionModelManager!=null) mUserRolePermissionModelManager.Serialize(node);
			if(mUserRolePermissionGroupModelManager!=null) mUserRolePermissionGroupModelManager.Serialize(node);
			if(mPermissionModelManager!=null) mPermissionModelManager.Serialize(node);
			if(mUpdateFilesModelManager!=null) mUpdateFilesModelManager.Serialize(node);
			return node;
		}
		public override string XmlElementName
		{
			// The name of the root element that holds all the managers' serialized content.
			get{return "MinevanRentalin";}
		}
		
        #endregion
    }
}
