/*
 * Serves job models to the client: it names the XML elements jobs are read from, builds each job
 * from its element, and filters the loaded jobs by data mart. It also builds an HTML location path
 * for a job. The path starts from the job's data mart, climbs the folder tree through the shared
 * main model's managers, and is HTML-encoded inside a span.
 */
using System;
using System.Collections;
using System.Net;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Data {
	/// <summary>
	/// Summary description for JobModelManager.
	/// </summary>
	public class SgClJobModelManager : SgClModelManager, ISgJobModelManager {

		public SgClJobModelManager() {
		}

		public override string ModelManagerSerializableName {
			get { return "Jobs"; }
		}

		public override string ModelSerializableName {
			get { return "Job"; }
		}

		public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement) {
			return new SgJobModel(aElement, null);
		}

		public IList GetModelsByDataMartID(int aID) {
			ArrayList lList = new ArrayList();
			IList lJobs = GetModels();
			int lCount = lJobs.Count;
			for (int i = 0; i < lCount; i++) {
				SgJobModel lJob = (SgJobModel) lJobs[i];
				if (lJob.DataMartID == aID) {
					lList.Add(lJob);
				}
			}
			// Gives null, not an empty list, when no job matches, so callers must check for null
			// before counting or iterating.
			return (lList.Count > 0)? lList: null;
		}

		public override string GetIconPath(int aID)
		{
			// The id is ignored. Backslashes in the configured images path are doubled before the
			// icon name is added, e.g. "C:\img" becomes "C:\\img\Trabajo.ico".
			return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace("\\", "\\\\")
				+ "\\Trabajo.ico";
		}

        public override string GetObjectPath(int aID) {
			string lPath = "";

			// Casts without checks, so the job and its data mart must both exist in the main
			// model.
			SgJobModel lJob = (SgJobModel)SgMainModel.MainModel.JobModelManager.GetModelByID(aID);
			SgDataMartModel lMart = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(lJob.DataMartID);
			lPath = lMart.Name;
            int lFolderID = lMart.FolderID;
			// Folder id 0 marks the root. Each ancestor folder name is put in front of the path,
			// e.g. mart "M" in folder "B", whose parent is "A" at the root, gives "A\B\M".
			while (lFolderID != 0) {
				SgFolderModel lFolderModel = (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(lFolderID);
				lPath = lFolderModel.Name + "\\" + lPath;
                if (lFolderModel.ParentFolderID == 0)
                {
                    break;
                }
                lFolderID = lFolderModel.ParentFolderID;
			}
			if (lPath.Length > 0) {
				// The whole path is encoded as one string, so folder names cannot inject markup,
				// and a separator is added after the span.
				lPath = "<SPAN class=\"a\">" + WebUtility.HtmlEncode(lPath) + "</SPAN>" + FillActionSeparator();
			}
			return lPath;

		}

		protected override string SearchType {
			get {
				return SgSearchItemType.CreateDataMartJob.ToString();
			}
		}

		public override String ShowedName {
			get {
				return "Trabajo";
			}
		}

	}
}
