/*
 * Keeps the client's repository models, loaded from XML as "Repository" elements under
 * "Repositories", and lists them by folder or by the data mart that uses them as sources. Display
 * helpers give a fixed repository icon under the configured images folder and an HTML breadcrumb
 * made only of the repository's enclosing folder names. Removal logs at debug level before it
 * hands off to the base manager.
 */
using System;
using System.Xml;
using System.Collections;
using System.Net;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Core.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClRepositoryModelManager : SgClModelManager, ISgRepositoryModelManager
	{
		public SgClRepositoryModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "Repositories";
			}
		}

		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "Repository";
			}
		}

		#endregion

		#endregion

		#region Methods

		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgRepositoryModel(aElement,null);
		}

		public override void RemoveModel(int aID)
		{
			SgClApplication.Application.Log.Write(this,"Removing repository Model with ID = {0}",DxLogLevel.Debug,aID);
			SgRepositoryModel lModel = (SgRepositoryModel)this.GetModelByID(aID);
			base.RemoveModel(aID);
		}
		/// <summary>
		/// Returns repositories whose FolderID equals the argument exactly, in GetModels order.
		/// </summary>
		public IList GetModelsByFolderID(int aFolderID)
		{
			ArrayList lList = new ArrayList();
			IList lRepositories = this.GetModels();
			int index = 0;
			int count = lRepositories.Count;
			SgRepositoryModel lModel;

			for (; index < count; index++)
			{
				lModel = (SgRepositoryModel)lRepositories[index];
				if (lModel.FolderID == aFolderID)
				{
					lList.Add(lModel);
				}
			}
			return lList;
		}
		public IList GetModelsByDataMartID(int aDataMartID)
		{
			// The data mart's SourceRepositoryIDs decides membership; repositories keep the order
			// of GetModels.
			SgDataMartModel lDataMartModel = (SgDataMartModel)((SgMainModel)SgClApplication.Application.MainModel).DataMartModelManager.GetModelByID(aDataMartID);

			ArrayList lList = new ArrayList();
			IList lRepositories = this.GetModels();
			int index = 0;
			int count = lRepositories.Count;
			SgRepositoryModel lModel;

			for (; index < count; index++)
			{
				lModel = (SgRepositoryModel)lRepositories[index];
				if (lDataMartModel.SourceRepositoryIDs.Contains(lModel.ID))
				{
					lList.Add(lModel);
				}
			}
			return lList;
		}

		/// <summary>
		/// The client builds no ADO connection string and returns null for every repository ID.
		/// </summary>
		public string GetADOConnectionString(int aRepositoryID)
		{
			return null;
		}

		#region GetIconPath ()

		public override String GetIconPath(int aID)
		{
			// Each backslash in the images path is doubled before the icon name is appended with a
			// single backslash.
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\Repositorio.ico";
		}

		#endregion

		#region GetObjectPath()
		
		/// <summary>
		/// The breadcrumb holds folder names only, not the repository's own name. For example, a
		/// repository in "Datos" under root "Central" gives "Central\Datos\". A repository with
		/// FolderID 0 gives an empty string with no span or separator.
		/// </summary>
		public override String GetObjectPath(int aID)
		{
			string lPath = "";
			SgRepositoryModel lRepositoryModel = (SgRepositoryModel)SgMainModel.MainModel.RepositoryModelManager.GetModelByID(aID);
			
			int lFolder = lRepositoryModel.FolderID;
			while (lFolder != 0)
			{
				SgFolderModel folderActual = (SgFolderModel) SgMainModel.MainModel.FolderModelManager.GetModelByID(lFolder);
				lPath = folderActual.Name +@"\"+ lPath;
				if (folderActual.ParentFolderID == 0)
				{
					break;
				}
				lFolder = folderActual.ParentFolderID;
			}
			if (lPath.Length > 0)
			{
				lPath = @"<SPAN class=""a"">" + WebUtility.HtmlEncode(lPath) + @"</SPAN>" + FillActionSeparator();
			}
			return lPath;
		}

		#endregion
		#region SearchType

		protected override string SearchType
		{
			get
			{
				return SgSearchItemType.Repository.ToString();
			}
		}

		#endregion

		#region ShowedName()

		public override String ShowedName
		{
			get
			{
				return "Repositorio";
			}
		}

		#endregion

		#endregion
	}
}
