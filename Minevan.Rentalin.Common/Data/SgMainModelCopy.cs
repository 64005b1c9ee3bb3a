/*
 * Holds one instance of every model manager type and moves the whole set to and from a single XML
 * element. A subclass supplies the concrete managers through InitManagers, which both constructors
 * call before doing anything else, so every manager field must be assigned there. The XML
 * constructor hands each child element of the root to every manager in turn. Each manager's
 * PopulateFromXmlElement ignores elements that do not carry its own section name, so each section
 * is loaded by the manager whose name it bears. Serialize does the reverse: each manager appends
 * its section under the element written by the base class.
 */
using System.Xml;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Summary description for SgMainModelCopy.
	/// </summary>
	public abstract class SgMainModelCopy : SgModel
	{
		/// <summary>
		/// Only the subclass's InitManagers assigns these fields; this class never replaces them,
		/// and the read-only properties below hand out these same instances.
		/// </summary>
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

		/// <summary>
		/// Called from both constructors, so it runs before the body of any derived constructor and
		/// can rely only on state set by field initializers. It must assign every manager field,
		/// because the XML constructor and Serialize call through each of them without a null
		/// check.
		/// </summary>
		public abstract void InitManagers();

		/// <summary>
		/// Creates an empty set whose model ID is fixed at 0; the managers start with whatever
		/// InitManagers puts in them.
		/// </summary>
		public SgMainModelCopy() : base(0)
		{
			InitManagers();
		}

		/// <summary>
		/// Unlike the per-model XML constructors, this one does not pass aElement to the base
		/// class. The ID stays 0 and attributes on aElement are not read; only its child elements
		/// are.
		/// </summary>
		public SgMainModelCopy(XmlElement aElement) : base(0)
		{
			InitManagers();
			int vChildrenCount = aElement.ChildNodes.Count;
			XmlNode vChildNode;
			XmlElement vChildElement;
			for (int i = 0; i < vChildrenCount; ++i)
			{
				vChildNode = aElement.ChildNodes[i];
				// Text, comment and whitespace nodes are skipped; only element children reach the
				// managers.
				if (vChildNode is XmlElement) 
				{
					// Every manager receives the same element. The cast requires each concrete
					// manager to derive from SgModelManager; otherwise an InvalidCastException
					// stops the load. If two managers shared a section name, both would load that
					// section.
					vChildElement = (XmlElement)vChildNode;
					((SgModelManager)mDataMartModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mDataSourceModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mFolderModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mReportBookModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mReportModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mUserModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mUserRoleModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mJobModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mTaskModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mCubeModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mRepositoryModelManager).PopulateFromXmlElement(vChildElement);
					
					((SgModelManager)mToolProjectModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mToolModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mToolProjectFileModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mToolFileModelManager).PopulateFromXmlElement(vChildElement);
					((SgModelManager)mToolProjectFileModificationModelManager).PopulateFromXmlElement(vChildElement);
					
					((SgModelManager)mUserRolePermissionModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mUserRolePermissionGroupModelManager).PopulateFromXmlElement(vChildElement);

					((SgModelManager)mPermissionModelManager).PopulateFromXmlElement(vChildElement);

				}
			}
		}

		#region Propiedad UserModelManager
		public ISgUserModelManager UserModelManager
		{
			get 
			{
				return mUserModelManager;
			}
		}
		#endregion

		#region Propiedad UserRoleModelManager
		public ISgUserRoleModelManager UserRoleModelManager
		{
			get 
			{
				return mUserRoleModelManager;
			}
		}
		#endregion

		#region Propiedad DataMartModelManager
		public ISgDataMartModelManager DataMartModelManager
		{
			get 
			{
				return mDataMartModelManager;
			}
		}
		#endregion

		#region Propiedad DataSourceModelManager
		public ISgDataSourceModelManager DataSourceModelManager
		{
			get 
			{
				return mDataSourceModelManager;
			}
		}
		#endregion
	
		#region Propiedad FolderModelManager
		public ISgFolderModelManager FolderModelManager
		{
			get 
			{
				return mFolderModelManager;
			}
		}
		#endregion

		#region Propiedad ReportBookModelManager
		public ISgReportBookModelManager ReportBookModelManager
		{
			get 
			{
				return mReportBookModelManager;
			}
		}
		#endregion

		#region Propiedad ReportModelManager
		public ISgReportModelManager ReportModelManager
		{
			get 
			{
				return mReportModelManager;
			}
		}
		#endregion

		#region
		public ISgJobModelManager JobModelManager
		{
			get 
			{
				return mJobModelManager;
			}
		}
		#endregion

		#region
		public ISgTaskModelManager TaskModelManager
		{
			get 
			{
				return mTaskModelManager;
			}
		}
		#endregion

		#region
		public ISgCubeModelManager CubeModelManager
		{
			get 
			{
				return mCubeModelManager;
			}
		}
		#endregion

		#region
		public ISgRepositoryModelManager RepositoryModelManager
		{
			get 
			{
				return mRepositoryModelManager;
			}
		}
		#endregion

		#region
		public ISgToolProjectModelManager ToolProjectModelManager
		{
			get 
			{
				return mToolProjectModelManager;
			}
		}
		#endregion

		#region
		public ISgToolModelManager ToolModelManager
		{
			get 
			{
				return mToolModelManager;
			}
		}
		#endregion

		#region
		public ISgToolProjectFileModelManager ToolProjectFileModelManager
		{
			get 
			{
				return mToolProjectFileModelManager;
			}
		}
		#endregion

		#region
		public ISgToolFileModelManager ToolFileModelManager
		{
			get 
			{
				return mToolFileModelManager;
			}
		}
		#endregion

		#region
		public ISgToolProjectFileModificationModelManager ToolProjectFileModificationModelManager
		{
			get 
			{
				return mToolProjectFileModificationModelManager;
			}
		}
		#endregion

		#region Propiedad UserRolePermissionModelManager
		public ISgUserRolePermissionModelManager UserRolePermissionModelManager
		{
			get 
			{
				return mUserRolePermissionModelManager;
			}
		}
		#endregion
	
		#region Propiedad UserRolePermissionGroupModelManager
		public ISgUserRolePermissionGroupModelManager UserRolePermissionGroupModelManager
		{
			get 
			{
				return mUserRolePermissionGroupModelManager;
			}
		}
		#endregion

		#region
		public ISgPermissionModelManager PermissionModelManager
		{
			get 
			{
				return mPermissionModelManager;
			}
		}
		#endregion

		#region IDxXmlSerializable members
		/// <summary>
		/// The base class writes the root element, and each manager then appends one child element
		/// named by its ModelManagerSerializableName, holding its models. Loading matches sections
		/// by name, so the order of these calls need not match the order used in the XML
		/// constructor.
		/// </summary>
		public override XmlElement Serialize(XmlNode aNode)
		{
			XmlElement vElement = base.Serialize(aNode);
			mDataMartModelManager.Serialize(vElement);
			mDataSourceModelManager.Serialize(vElement);
			mFolderModelManager.Serialize(vElement);
			mReportBookModelManager.Serialize(vElement);
			mReportModelManager.Serialize(vElement);
			mJobModelManager.Serialize(vElement);
			mTaskModelManager.Serialize(vElement);
			mCubeModelManager.Serialize(vElement);
			mRepositoryModelManager.Serialize(vElement);
			mUserModelManager.Serialize(vElement);
			mUserRoleModelManager.Serialize(vElement);
			mToolModelManager.Serialize(vElement);
			mToolProjectModelManager.Serialize(vElement);
			mToolProjectFileModelManager.Serialize(vElement);
			mToolFileModelManager.Serialize(vElement);
			mToolProjectFileModificationModelManager.Serialize(vElement);
			mUserRolePermissionModelManager.Serialize(vElement);
			mUserRolePermissionGroupModelManager.Serialize(vElement);
			mPermissionModelManager.Serialize(vElement);
			return vElement;
		}

		/// <summary>
		/// Name of the root element written by Serialize; the XML constructor does not check it.
		/// </summary>
		public override string XmlElementName
		{
			get { return "MinevanRentalin"; }
		}
		#endregion
	}
}
