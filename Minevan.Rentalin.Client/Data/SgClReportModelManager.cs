/*
 * Keeps the client's report models, loaded from XML as "Report" elements under "Reports", and
 * answers lookups over them: reports of a report book, reports built on a cube, and which of those
 * the current user may open. Cube matching goes through the data source manager, because a report
 * holds a data source ID and only the data source knows its cube. Search merges the manager's own
 * name and description search with a separate cube-content search, without counting a report found
 * by both twice. Display helpers build an icon path from the configured images folder and an HTML
 * breadcrumb from the report book, its folder chain and an access-level label.
 */
using System;
using System.Xml;
using System.Collections;
using System.Net;

using Minevan.Core.Data;

using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.Data
{
	public class SgClReportModelManager : SgClModelManager, ISgReportModelManager
	{
		public SgClReportModelManager()
		{
		}

		#region Properties

		#region ModelManagerSerializableName

		public override String ModelManagerSerializableName
		{
			get
			{
				return "Reports";
			}
		}

		#endregion

		#region ModelSerializableName

		public override String ModelSerializableName
		{
			get
			{
				return "Report";
			}
		}

		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Returns the reports of the given book with every SPIM-sourced report moved after the
		/// rest, each group keeping the order of GetModels. For example, reports A (SPIM), B and C
		/// in book 5 come back as B, C, A.
		/// </summary>
		public virtual IList GetReportsByReportBookID(int aID)
		{
			ArrayList lList = new ArrayList();
			ArrayList relatedList = new ArrayList();
			IList lReports = this.GetModels();
			int index = 0;
			int count = lReports.Count;
			SgReportModel lModel;

			for (; index < count; index++)
			{
				lModel = (SgReportModel)lReports[index];
				if (lModel.ReportBookID == aID )
				{
					if (lModel.DataSourceType == SgReportDataSourceType.SPIM)
					{
						relatedList.Add(lModel);
					}
					else
					{
						lList.Add(lModel);
					}
				}
			}
			for (int i = 0; i < relatedList.Count; i++)
			{
				lList.Add(relatedList[i]);
			}
			return lList;
		}

		/// <summary>
		/// Devuelve todos los ID de Reportes que utilizan el cubo con el ID recibido
		/// </summary>
		/// <param name="cubeID">ID del cubo</param>
		/// <returns>ILista con los ID de los reportes que utilizan el cubo</returns>
		public IList GetReportIDsByCubeID(int cubeID)
		{
			// An empty list from GetModels is returned as is, and a null one becomes a new empty
			// list.
			IList reportModels = this.GetModels();
			ArrayList reportIDs = new ArrayList();
			if (reportModels == null)
				return new ArrayList();
			if (reportModels.Count == 0)
				return reportModels;
			foreach (SgReportModel reportModel in reportModels)
			{
				// Only cube-based reports can match; the cube ID is read from the data source that
				// the report points to.
				if (reportModel.DataSourceType.Equals(SgReportDataSourceType.Cube))
				{
					SgDataSourceModel dataSourceModel = SgMainModel.MainModel.DataSourceModelManager.GetModelByID(reportModel.DataSourceID) as SgDataSourceModel;
					// The Contains check keeps each report ID once, even if the same ID turns up
					// twice.
					if (dataSourceModel != null && dataSourceModel.CubeID == cubeID && !reportIDs.Contains(reportModel.ID))
						reportIDs.Add(reportModel.ID);
				}
			}
			return reportIDs;
		}


		/// <summary>
		/// Devuelve los ID de Reportes que utilizan el cubo con el ID recibido y que corresponden al usuario
		/// </summary>
		/// <param name="cubeID">ID del cubo</param>
		/// <returns>IList con los ID de los reportes que utilizan el cubo</returns>
		public IList GetUserReportIDsByCubeID(int cubeID)
		{
			// IDs come from the global report manager, while each report is looked up on this
			// instance.
			IList reportIDs = SgMainModel.MainModel.ReportModelManager.GetReportIDsByCubeID ( cubeID );
			ArrayList userReportIDs = new ArrayList();
			SgReportModel reportModel;
			foreach(int reportID in reportIDs)
			{
				reportModel = (SgReportModel)this.GetModelByID(reportID);
				// SPIM and public reports are always included; administrator-level reports only
				// when the current user created them; every other access level is left out.
				if(reportModel.AccessLevel == SgAccessLevel.ForSPIM)
				{
					userReportIDs.Add(reportID);
				}
				else if (reportModel.AccessLevel == SgAccessLevel.ForAllID)
				{
					userReportIDs.Add(reportID);
				}
				else if (reportModel.AccessLevel == SgAccessLevel.ForAdministrator && reportModel.CreationUserID == SgClApplication.Application.CurrentUser.ID)
				{
					//Owner user
					userReportIDs.Add(reportID);
				}
			}
			return userReportIDs;
		}
		public override SgModel GetModelFromXmlElement(XmlElement aElement)
		{
			return new SgReportModel(aElement,null);
		}

		#region GetIconPath ()

		public override String GetIconPath(int aID)
		{
			// The images path has each backslash doubled and then gets a single backslash and the
			// icon name. For example "C:\img" gives "C:\\img\ReporteTabla.ico". RPT reports get
			// the table icon, and every other type gets the chart icon.
			SgReportModel lReportModel = (SgReportModel) mModelHashTable[aID];
			if (lReportModel.Type == SgReportType.RPT)
			{
				return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\ReporteTabla.ico";
			}
			else
			{
				return SgClApplication.Application.ConfigurationReader["ImagesPath"].Replace(@"\",@"\\") + @"\Reporte Chart 16.ico";
			}
		}

		#endregion

		#region GetObjectPath()
		
		public override String GetObjectPath(int aID)
		{
			string lPath = "";
			SgReportModel lReportModel = (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(aID);
			SgReportBookModel lReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lReportModel.ReportBookID);
			// The path starts at the report book's name and grows leftward with each enclosing
			// folder until a folder with parent 0 is reached.
			lPath = lReportBookModel.Name;
		
			int lFolder = lReportBookModel.FolderID;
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
			// Adds a root label by access level. For example, book "Ventas" in folder "2020" under
			// root folder "Finanzas", with ForAllID, gives "Reportes
			// públicos\Finanzas\2020\Ventas". Any other level gets no label.
			switch (lReportModel.AccessLevel)
			{
				case SgAccessLevel.ForAllID:
					lPath = @"Reportes públicos\" + lPath;
					break;
				case SgAccessLevel.ForAdministrator:
					// Administrator-level reports are labelled private in the Free edition and
					// saved in every other edition.
					if(SgClApplication.Application.Edition == SgEdition.Free)
						lPath = @"Reportes privados\" + lPath;
					else
						lPath = @"Reportes guardados\" + lPath;
					break;
				case SgAccessLevel.ForSPIM:
					lPath = @"Reportes SPIM\" + lPath;
					break;
				case SgAccessLevel.ForUser:
					lPath = @"Reportes\" + lPath;
					break;
				default:
					break;
			}		

			if (lPath.Length > 0)
			{
				// The path is HTML-encoded before it goes inside the span, and the action
				// separator follows it.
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
				return SgSearchItemType.Report.ToString();
			}
		}

		#endregion

		#region GetUserReportsByCubeID()

		/// <summary>
		/// Devuelve los Reportes que pueden ser accedidos por el usuario que utiliza este cubo.
		/// </summary>
		/// <param name="cubeID">ID del cubo a analizar</param>
		public IList GetUserReportsByCubeID(int cubeID)
		{
			IList reportIDs = SgMainModel.MainModel.ReportModelManager.GetReportIDsByCubeID ( cubeID );
			ArrayList userReports = new ArrayList();
			SgReportModel reportModel;
			foreach(int reportID in reportIDs)
			{
				reportModel = (SgReportModel)GetModelByID(reportID);
				if(reportModel.AccessLevel == SgAccessLevel.ForSPIM)
				{
					userReports.Add(reportModel);
				}
				else if (reportModel.AccessLevel == SgAccessLevel.ForAllID)
				{
					userReports.Add(reportModel);
				}
				else if (reportModel.AccessLevel == SgAccessLevel.ForAdministrator && reportModel.CreationUserID == SgClApplication.Application.CurrentUser.ID)
				{
					//Owner user
					userReports.Add(reportModel);
				}
			}
			return userReports;
		
		}


		#endregion

		#region SearchModels()

		/// <summary>
		/// Combines two searches. The base search covers report names and descriptions, and the
		/// cube searcher finds reports whose cube data contain the words. When the cube searcher
		/// returns null, only the base results are returned.
		/// </summary>
		public override DxSearchResults2 SearchModels(SgSearchParameters aSearchParameters, DxSearchResults2 aSearchResults)
		{
            if (aSearchParameters == null)
                return null;
            SgSearchParameters sp = aSearchParameters;
            // the reports whose name or description hold the words (models index sent by the server)
            DxSearchResults2 sresult = base.SearchModels(aSearchParameters, aSearchResults);
            ArrayList lFoundIDs = new ArrayList();
            // Gathers the IDs already found by the base search so that cube hits can be checked
            // against them.
            foreach (string lKey in sresult.GetModelTypeKeys())
                foreach (DxSearchResult lFound in sresult.GetResultsListByModelKey(lKey))
                    lFoundIDs.Add(lFound.ID);
            // and the reports of the cubes whose data hold them (cubes index; none until it is downloaded)
            IList lRes = SgClApplication.Application.CubeSearcher.Search(sp.SearchWords, sp.SortField, sp.SortDesc, sp.ResultsPage);
            if (lRes == null)
                return sresult;
            // The cube result list is positional: [0] maps ID to result, [1] holds the ordered
            // IDs, [2] is the hit count and [3] is the elapsed milliseconds.
            Hashtable results = (Hashtable)lRes[0];
            IList ids = (IList)lRes[1];
            int count = (int)lRes[2];
            int milliseconds = (int)lRes[3];
            sresult.Count += count;
            sresult.Milliseconds += milliseconds;
			string type =  typeof(SgReportModel).ToString();
			DxSearchResult sr;
			// A cube hit already in the base results is dropped and its count taken back. For
			// example, base IDs {1,2,3} and cube IDs {2,5,6,7} with a count of 4 give 3+4-1 = 6,
			// and only 5, 6 and 7 are added.
			foreach(int id in ids)
			{
				sr = (DxSearchResult) results[id];
                if (lFoundIDs.Contains(id))
                    sresult.Count--;
                else
                    sresult.AddResult(type, sr);
			}
            return sresult;
        }	

		#endregion

		#region PreviewElementsHashtable()
		
		public override Hashtable PreviewElementsHashtable
		{
			get
			{
				Hashtable lht = base.PreviewElementsHashtable;
				// The cube-search labels are added only when the base table holds exactly one
				// entry. Hashtable.Add throws ArgumentException on a key that is already present,
				// so this block must not run twice on the same table.
				if(lht.Count == 1)
				{
					mPreviewElementsHashtable.Add("term", "Dato de dimensión");
					mPreviewElementsHashtable.Add("level", "Nivel de dimensión");
					mPreviewElementsHashtable.Add("dimension", "Nombre de dimensión");
					mPreviewElementsHashtable.Add("nombre", "Base de datos");
					mPreviewElementsHashtable.Add("descripcion", "Descripción");
					mPreviewElementsHashtable.Add("reportes", "Reportes");
					mPreviewElementsHashtable.Add("reportesdesc", "Descripción de Reportes");
					mPreviewElementsHashtable.Add("web", "URL");
					mPreviewElementsHashtable.Add("sigla", "Fuente");
					mPreviewElementsHashtable.Add("fuente", "Fuente");
					mPreviewElementsHashtable.Add("hechos", "Hechos");
					mPreviewElementsHashtable.Add("dimensiones", "Nombre de dimensión");
					mPreviewElementsHashtable.Add("niveles", "Nivel de dimensión");
					mPreviewElementsHashtable.Add("terminos", "Dato de dimensión");
					mPreviewElementsHashtable.Add("todo", "Extra");
				}
				return mPreviewElementsHashtable;
			}
		}

		#endregion

		#region ShowedName()

		public override String ShowedName
		{
			get
			{
				return "Reporte";
			}
		}

		#endregion

		#region RelatedFields

		public override Hashtable RelatedFields
		{
			get
			{
				// Built on first read and reused after that.
				if (mRelatedFields == null)
				{
					mRelatedFields = new Hashtable();
					mRelatedFields.Add("dimension", "Dimensión");
					mRelatedFields.Add("level", "Nivel");
				}
				return mRelatedFields;
			}
		}

		#endregion

		#endregion
	}
}
