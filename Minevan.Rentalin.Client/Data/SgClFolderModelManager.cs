/*
 * Client-side store of folder models that answers folder-tree queries and deletes a folder
 * together with everything filed under it. Each query scans the full list from GetModels and
 * returns a new ArrayList of matches. Matches are filtered by parent folder ID and type, and
 * report-folder queries also filter by access level or creator. RemoveModel reaches the data mart,
 * report book, report and data source managers through SgMainModel.MainModel, so that shared model
 * must be set up before a folder is removed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using Minevan.Core.App;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data {
	/// <summary>
	/// Summary description for FolderModelManager.
	/// </summary>
	public class SgClFolderModelManager : SgClModelManager, ISgFolderModelManager {

		public SgClFolderModelManager() {
		}

		public override string ModelManagerSerializableName {
			get { return "Folders"; }
		}

		public override string ModelSerializableName {
			get { return "Folder"; }
		}

		/// <summary>
		/// Deletes from the bottom up: the data marts, then each report book's reports followed by
		/// the book itself, then the data sources. Next come the child folders of the same type,
		/// each removed recursively. Only after all of these does the base class remove this
		/// folder's own record.
		/// </summary>
		public override void RemoveModel(int aID) {
			SgClApplication.Application.Log.Write(this, "Removing folder with ID = {0}", DxLogLevel.Debug, aID);

			SgFolderModel lFolder = (SgFolderModel)GetModelByID(aID);

			IList lMartList = SgMainModel.MainModel.DataMartModelManager.GetModelsByFolderID(aID);
			foreach (SgModel lMart in lMartList) {
				SgMainModel.MainModel.DataMartModelManager.RemoveModel(lMart.ID);
			}

			// Report books are looked up using this folder's own access level, so only books with
			// that level are removed here.
			IList lReportBookList = SgMainModel.MainModel.ReportBookModelManager.GetReportBooksByFolderID(
				aID, lFolder.AccessLevel);
			foreach (SgModel lReportBookModel in lReportBookList) {
				IList lReportList =
					SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(lReportBookModel.ID);
				foreach (SgModel lReportModel in lReportList) {
					SgMainModel.MainModel.ReportModelManager.RemoveModel(lReportModel.ID);
				}
				SgMainModel.MainModel.ReportBookModelManager.RemoveModel(lReportBookModel.ID);
			}

			IList lDataSourceList = SgMainModel.MainModel.DataSourceModelManager.GetModelsByFolderID(aID);
			foreach (SgModel lDataSource in lDataSourceList) {
				SgMainModel.MainModel.DataSourceModelManager.RemoveModel(lDataSource.ID);
			}

			// Only children sharing this folder's type are visited, and each recursive call
			// repeats the whole cascade for that child.
			IList lList = GetModelsByParentFolderID(aID, lFolder.Type);
			foreach (SgModel lModel in lList) {
				RemoveModel(lModel.ID);
			}

			base.RemoveModel(aID);
		}

		/// <summary>
		/// A folder matches only if both its parent ID and its type are equal to the arguments. For
		/// example, asking for parent 5 with type Report skips a DataMart folder under 5. No match
		/// gives an empty list, never null.
		/// </summary>
		public virtual IList GetModelsByParentFolderID(int aID, SgFolderType aType) {
			ArrayList lList = new ArrayList();
			IList lFolders = GetModels();
			int lCount = lFolders.Count;
			for (int i = 0; i < lCount; i++) {
				SgFolderModel lFolder = (SgFolderModel) lFolders[i];
				if (lFolder.ParentFolderID == aID &&
					lFolder.Type == aType) {
					lList.Add(lFolder);
				}
			}
			return lList;
		}

		/// <summary>
		/// Same scan as GetModelsByParentFolderID, with the type fixed to Report and the access
		/// level fixed to Public. The External variant below differs only in the access level it
		/// checks.
		/// </summary>
		public virtual IList GetPublicReportFoldersByParentFolderID(int aParentFolderID) {
			ArrayList lList = new ArrayList();
			IList lFolders = GetModels();
			int lCount = lFolders.Count;
			for (int i = 0; i < lCount; i++) {
				SgFolderModel lFolder = (SgFolderModel) lFolders[i];
				if (lFolder.ParentFolderID == aParentFolderID &&
					lFolder.Type == SgFolderType.Report &&
					lFolder.AccessLevel == SgAccessLevel.Public) {
					lList.Add(lFolder);
				}
			}
			return lList;
		}

		public virtual IList GetExternalReportFoldersByParentFolderID(int aParentFolderID)
		{
			ArrayList lList = new ArrayList();
			IList lFolders = GetModels();
			int lCount = lFolders.Count;
			for (int i = 0; i < lCount; i++)
			{
				SgFolderModel lFolder = (SgFolderModel) lFolders[i];
				if (lFolder.ParentFolderID == aParentFolderID &&
					lFolder.Type == SgFolderType.Report &&
					lFolder.AccessLevel == SgAccessLevel.External)
				{
					lList.Add(lFolder);
				}
			}
			return lList;
		}

		// CARPETAS DE INFORMES PRIVADOS.
		public virtual IList GetPrivateReportFoldersByParentFolderID(int aParentFolderID, int aUserID) {
			ArrayList lList = new ArrayList();
			IList lFolders = GetModels();
			int lCount = lFolders.Count;
			for (int i = 0; i < lCount; i++) {
				SgFolderModel lFolder = (SgFolderModel) lFolders[i];
				if (lFolder.ParentFolderID == aParentFolderID &&
					lFolder.Type == SgFolderType.Report &&
					lFolder.AccessLevel == SgAccessLevel.Private &&
					lFolder.CreationUserID == aUserID) {
					lList.Add(lFolder);
				}
			}
			return lList;
		}

		public override Minevan.Rentalin.Common.Data.SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement) {
			return new Minevan.Rentalin.Common.Data.SgFolderModel(aElement, null);
		}

		protected override string SearchType {
			get {
				return null;
			}
		}
	}
}
