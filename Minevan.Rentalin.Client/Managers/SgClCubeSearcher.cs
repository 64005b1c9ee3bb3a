/*
 * Runs full-text searches over a Lucene index of cubes and turns the cube hits into pages of
 * report results. The index folder comes from the "CubesDataDir" setting, or from the
 * application's base directory plus "CubesDataIndex" when that setting is empty. Activate opens a
 * searcher and a reader on its "Busqueda" subfolder, and every open, close and search takes
 * mLockObject. Initialize compares the CRCs inside the local zip with the server's list and asks
 * the server for a new index when they differ. Search either parses "£"-prefixed raw syntax or
 * expands each optional word into prefix-matched index terms, weighted phrase and term clauses. It
 * then walks the hits, expanding each cube into its user reports and counting reports to find the
 * requested page.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Collections;
using System.Xml;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Index;
using Lucene.Net.Highlight; 
using Minevan.Rentalin.Common;
using Minevan.Rentalin.Common.Data;
using Minevan.Core;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;

namespace Minevan.Rentalin.Client.Managers
{
	public class SgClCubeSearcher
	{
		#region Internal variables
		/// <summary>
		/// Starts at -1, and the constructor always replaces it with the saved "SearchSortBy"
		/// setting or 0. The setter saves only non-negative values, so a negative value changes
		/// this instance without touching the stored setting.
		/// </summary>
		protected int resultsSortBy = -1;
		public int ResultsSortBy
		{
			get
			{
				return this.resultsSortBy;
			}
			set
			{
				this.resultsSortBy = value;
				if(value>=0)
					SgClApplication.Application.SettingsManager["SearchSortBy"] = this.resultsSortBy.ToString();
			}
		}

		/// <summary>
		/// Page size counted in reports, not cubes. Search divides the running report count by it,
		/// and GetReportResults uses it to bound each page's index window.
		/// </summary>
		protected int resultsByPage = 10;
		public int ResultsByPage
		{
			get
			{
				return this.resultsByPage;
			}
			set
			{
				this.resultsByPage = value;
			}
		}

		/// <summary>
		/// Becomes true only in Activate, after both the searcher and the reader have opened, and
		/// false only in Deactivate.
		/// </summary>
		protected bool mActivated = false;
		/// <summary>
		/// The setter acts only when the value changes, and it leaves the flag to Activate or
		/// Deactivate. Setting true can therefore leave it false when the index folder is missing
		/// or fails to open.
		/// </summary>
		public bool Activated
		{
			get
			{
				return this.mActivated;
			}
			set
			{
				if (value != this.mActivated)
				{
					if (value)
						this.Activate();
					else
						this.Deactivate();
				}
			}
		}

		protected bool mCantBeActivated = false;
		public bool CantBeActivated
		{
			get
			{
				return this.mCantBeActivated;
			}
			set
			{
				this.mCantBeActivated = value;
			}
		}
		#endregion

        protected static string reportModelType;
        protected static string cubeModelType;

        /// <summary>
        /// Fields used to parse "£"-prefixed queries and, in that mode, to build highlighted
        /// previews.
        /// </summary>
        private static string[] queryFields;
        private static string[] textFields;
        private static string[] reducedTextFields;
        private static string[] singleTextFields;

		#region Constructor and Class Initialization
		/// <summary>
		/// Runs once per type, before any instance exists, and fills the shared field-name arrays
		/// that parsing and preview building read.
		/// </summary>
		static SgClCubeSearcher()
		{
			reportModelType = typeof(SgReportModel).ToString();
			cubeModelType = typeof(SgCubeModel).ToString();
			queryFields = new string[] { "id", "nombre", "descripcion", "frecuenciaactualizacion", "frecuenciadatos",
				"fechadescarga", "fechaactualizacion", "fechainicial", "fechafinal", "web", "sigla", "fuente",
				"reportesfuentes", "numerodimensiones", "numeroniveles", "numerohechos", "hechos", "dimensiones",
				"niveles", "reportes", "reportesdesc", "terminos" };
			textFields = new string[] { "nombre", "descripcion", "frecuenciaactualizacion", "frecuenciadatos",
				"web", "sigla", "fuente", "reportesfuentes", "hechos", "dimensiones", "niveles", "reportes",
				"reportesdesc", "terminos", "todo" };
			reducedTextFields = new string[] { "nombre", "descripcion", "frecuenciaactualizacion", "frecuenciadatos",
				"web", "sigla", "fuente", "reportesfuentes", "hechos", "dimensiones", "niveles", "reportes",
				"reportesdesc", "terminos" };
			singleTextFields = new string[] { "todo" };
		}

		/// <summary>
		/// int.Parse throws if the saved sort setting is not an integer. Activate runs at the end
		/// and may leave the searcher inactive when no index folder exists yet.
		/// </summary>
		public SgClCubeSearcher()
		{
			if(SgClApplication.Application.SettingsManager.ContainsKey("SearchSortBy"))
				this.resultsSortBy = int.Parse(SgClApplication.Application.SettingsManager["SearchSortBy"]);
			else
				this.resultsSortBy = 0;
            this.Activate();
		}
		#endregion

		#region Search Methods

        /// <summary>
        /// One analyzer serves query parsing, preview tokenizing and term checks, so query terms
        /// and highlighted tokens are split the same way.
        /// </summary>
        protected Lucene.Net.Analysis.Standard.StandardAnalyzer mSearchAnalyzer = new Lucene.Net.Analysis.Standard.SpanishStandardAnalyzer();
		#endregion

        #region Indexation Methods
        /// <summary>
        /// Serializes opening and closing of the searcher and reader with Search, which runs
        /// entirely under this lock, term expansion included.
        /// </summary>
        protected object mLockObject = new object();

        /// <summary>
        /// Executes queries, rewrites queries for caching and runs the phrase checks. It is opened
        /// on the same folder as mSearchTermReader.
        /// </summary>
        protected Lucene.Net.Search.IndexSearcher mSearchTermSearcher;

        protected Lucene.Net.Index.IndexReader mSearchTermReader;

        /// <summary>
        /// Filled lazily, on first use of CubesIndexZipPath or CubesIndexDirPath, and then kept. A
        /// later change to the setting does not reach these two properties, while IndexZipPath and
        /// IndexPath read it again on every access.
        /// </summary>
        protected string mCubesIndexBaseDirPath;

        /// <summary>
        /// Example: a setting of "D:\Data\" loses its trailing backslash, giving
        /// "D:\Data\IndexDir.zip".
        /// </summary>
        public string CubesIndexZipPath
        {
            get
            {
                if (this.mCubesIndexBaseDirPath == null || this.mCubesIndexBaseDirPath == "")
                    this.ReadConfigSettings();
                return this.mCubesIndexBaseDirPath + "\\IndexDir.zip";
            }
        }

        public string CubesIndexDirPath
        {
            get
            {
                if (this.mCubesIndexBaseDirPath == null || this.mCubesIndexBaseDirPath == "")
                    this.ReadConfigSettings();
                return this.mCubesIndexBaseDirPath + "\\Busqueda";
            }
        }

        /// <summary>
        /// Deactivates first so the searcher and reader close their handles on the folder before it
        /// is deleted. The folder goes recursively, then the zip, each only if present.
        /// </summary>
        public void DeleteIndex()
        {
            this.Deactivate();
            lock (this.mLockObject)
            {
                if (Directory.Exists(this.CubesIndexDirPath))
                {
                    SgClApplication.Application.Log.Write(this, this.CubesIndexDirPath + " BORRANDO cubes index folder", DxLogLevel.TYPE_SOLODEBUG);
                    Directory.Delete(this.CubesIndexDirPath, true);
                }
                if (File.Exists(this.CubesIndexZipPath))
                {
                    SgClApplication.Application.Log.Write(this, this.CubesIndexZipPath + " BORRANDO cubes index file", DxLogLevel.TYPE_SOLODEBUG);
                    File.Delete(this.CubesIndexZipPath);
                }
            }
        }

        /// <summary>
        /// Returns quietly when already active, when the folder does not exist, or when opening
        /// throws (the exception is logged). The flag is set only after both handles opened.
        /// </summary>
        public void Activate()
        {
            lock (this.mLockObject)
            {
                if (this.Activated)
                    return;
                if (!Directory.Exists(this.CubesIndexDirPath))
                    return;
                try
                {
                    // IndexSearcher is built from the path and IndexReader.Open opens a second
                    // handle, so the folder ends up opened twice.
                    this.mSearchTermSearcher = new IndexSearcher(this.CubesIndexDirPath);
                    this.mSearchTermReader = IndexReader.Open(this.CubesIndexDirPath);
                }
                catch (Exception e)
                {
                    SgClApplication.Application.Log.Write(this, "Ex\n" + e, DxLogLevel.TYPE_ERROR);
                    return;
                }
                this.mActivated = true;
            }
        }

        /// <summary>
        /// Closes both handles only when the searcher exists, then clears the flag so Activate can
        /// reopen later.
        /// </summary>
        public void Deactivate()
        {
            lock (this.mLockObject)
            {
                if (!this.Activated)
                    return;
                if (this.mSearchTermSearcher != null)
                {
                    this.mSearchTermSearcher.Close();
                    this.mSearchTermReader.Close();
                    this.mSearchTermSearcher = null;
                    this.mSearchTermReader = null;
                }
                this.mActivated = false;
            }
        }

        /// <summary>
        /// Copies the resolved base folder into the cache read by the Cubes* path properties.
        /// </summary>
        protected void ReadConfigSettings()
        {
            this.mCubesIndexBaseDirPath = this.CubesDataDir;
        }

        /// <summary>
        /// An empty or whitespace setting falls back to the application base directory plus
        /// "CubesDataIndex". Otherwise a single trailing backslash is dropped so the "\..."
        /// suffixes added by callers do not double it: "C:\x\\" becomes "C:\x\".
        /// </summary>
        protected string CubesDataDir
        {
            get
            {
                string s = SgClApplication.Application.ConfigurationReader["CubesDataDir"];
                if (s == null || s.Trim().Length == 0)
                    s = AppDomain.CurrentDomain.BaseDirectory + "CubesDataIndex";
                else if (s.EndsWith("\\"))
                    s = s.Remove(s.Length - 1, 1);
                return s;
            }
        }

        /// <summary>
        /// Same file as CubesIndexZipPath, but the path is resolved again from configuration on
        /// each call.
        /// </summary>
        public string IndexZipPath
        {
            get
            {
                return this.BasePath + "\\IndexDir.zip";
            }
        }

        /// <summary>
        /// Same folder as CubesIndexDirPath, resolved afresh on each call.
        /// </summary>
        public string IndexPath
        {
            get
            {
                return this.BasePath + "\\Busqueda";
            }
        }

        public string SearchPath
        {
            get
            {
                return this.BasePath;
            }
        }

        /// <summary>
        /// Same resolution as CubesDataDir and recomputed on every access, with no caching.
        /// </summary>
        protected string BasePath
        {
            get
            {
                string s = SgClApplication.Application.ConfigurationReader["CubesDataDir"];
                if (s == null || s.Trim().Length == 0)
                    s = AppDomain.CurrentDomain.BaseDirectory + "CubesDataIndex";
                else if (s.EndsWith("\\"))
                    s = s.Remove(s.Length - 1, 1);
                return s;
            }
        }

        /// <summary>
        /// Decides whether the local index is outdated and, if so, runs the server action that
        /// updates it. It neither activates nor deactivates the searcher, and the result of the
        /// update action is ignored.
        /// </summary>
        public void Initialize()
        {
            bool lIndexOutdated = false;
            if (!File.Exists(this.IndexZipPath))
                lIndexOutdated = true;
            else
            {
                // The local table maps a CRC string to a file name, as the loop below reads it.
                // The server collection is keyed by file name, with the CRC as the value.
                Hashtable lLocalCrcs = Minevan.Rentalin.Common.Tools.SgCRCReader.GetCRCsFromZIP(this.IndexZipPath);
                XmlDocument lServerCrcsDocument = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.GetSearchCubesIndexCheck, null, false);
                DxParameterCollection lServerCrcs = new DxParameterCollection(lServerCrcsDocument.DocumentElement);
                // A different file count alone is enough to request an update.
                if (lLocalCrcs.Count != lServerCrcs.Count)
                    lIndexOutdated = true;
                else
                {
                    // Every local file must be in the server list with an equal CRC. Example:
                    // local {"crc1": "a.cfs"} against server {a.cfs: "crc1"} passes, while server
                    // {a.cfs: "crc2"} or a missing a.cfs marks the index outdated.
                    foreach (string key in lLocalCrcs.Keys)
                    {
                        string lFileName = (string)lLocalCrcs[key];
                        if (lServerCrcs.ContainsKey(lFileName))
                        {
                            DxParameter dp = (DxParameter)lServerCrcs.Get(lFileName);
                            string val = (string)dp.Value;
                            if (val != key)
                            {
                                lIndexOutdated = true;
                                break;
                            }
                        }
                        else
                        {
                            lIndexOutdated = true;
                            break;
                        }
                    }
                }
            }
            if (lIndexOutdated)
                SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.UpdateSearchCubesIndex, null, false);
        }
        #endregion

		#region Lucene Queries

        /// <summary>
        /// Returns null when the searcher is inactive. Otherwise it returns four items: a Hashtable
        /// from report id to DxSearchResult, the report ids of the page in display order, the
        /// cached total report count (-1 or 0 when no report matched), and the Milliseconds
        /// component of the elapsed time, which is 0–999 and not the total. The page number is
        /// 1-based.
        /// </summary>
        public ArrayList Search(string aTerm, string sortField, bool DESC, int page)
        {
            // A null sort becomes empty so Trim below works. An empty sort means relevance order.
            if (sortField == null)
                sortField = "";
            DateTime start = DateTime.Now;

            ArrayList resultList = new ArrayList(4);
            Hashtable resultsTable = new Hashtable();
            ArrayList resultsList = new ArrayList();
            Hashtable countedCubes = new Hashtable();
            // All query building, term expansion and hit walking happen under the lock, so
            // concurrent searches run one at a time.
            lock (this.mLockObject)
            {
                DateTime searchStart = DateTime.Now;
                if (!this.Activated)
                    return null;
                Query query = null;
                string queryS = null;
                string[] fields = queryFields;
                // Parsing is skipped when the same term was searched last and its query is cached.
                // In that case query stays null here and is replaced by cachedQuery below.
                if (this.cachedSearch == null || this.cachedQuery == null || this.cachedSearch != aTerm)
                {
                    // A leading "£" selects raw Lucene syntax over all queryFields. Any other text
                    // goes through Rewrite, which expands optional words against the index.
                    if (aTerm.StartsWith("£"))
                        queryS = aTerm.Remove(0, 1).Trim();
                    else
                    {
                        query = Rewrite(aTerm);
                        this.levels = 0;
                    }

                    MultiFieldQueryParser parser = null;
                    if (aTerm.StartsWith("£"))
                    {
                        parser = new MultiFieldQueryParser(fields, this.mSearchAnalyzer);
                        query = parser.Parse(queryS);
                    }
                    queryS = query.ToString();
                    SgClApplication.Application.Log.Write(this, "QUERY:" + queryS, DxLogLevel.TYPE_SOLODEBUG);
                }

                Hits hits = null;

                // Both branches share the cache logic and differ only in the Sort used. On a new
                // term the searcher rewrites the query into primitive clauses, the result is
                // cached, and cachedTotal is set to -1 so this pass counts the full total.
                if (sortField.Trim() != "")
                {
                    if (this.cachedSearch != null && this.cachedQuery != null && this.cachedSearch == aTerm)
                        query = this.cachedQuery;
                    else
                    {
                        query = this.mSearchTermSearcher.Rewrite(query);
                        queryS = query.ToString();
                        SgClApplication.Application.Log.Write(this, "POST-QUERY:" + queryS, DxLogLevel.TYPE_SOLODEBUG);
                        this.cachedQuery = query;
                        this.cachedSearch = aTerm;
                        this.cachedTotal = -1;
                    }
                    // The Sort constructor's second argument reverses the order when DESC is true.
                    hits = this.mSearchTermSearcher.Search(query, new Sort(sortField, DESC));
                }
                else
                {
                    if (this.cachedSearch != null && this.cachedQuery != null && this.cachedSearch == aTerm)
                        query = this.cachedQuery;
                    else
                    {
                        query = this.mSearchTermSearcher.Rewrite(query);
                        queryS = query.ToString();
                        SgClApplication.Application.Log.Write(this, "POST-QUERY:" + queryS, DxLogLevel.TYPE_SOLODEBUG);
                        this.cachedQuery = query;
                        this.cachedSearch = aTerm;
                        this.cachedTotal = -1;
                    }
                    hits = this.mSearchTermSearcher.Search(query, Sort.RELEVANCE);
                }

                DateTime end = DateTime.Now;
                SgClApplication.Application.Log.Write(this,
                    "Antes:" + searchStart + "\r\nDespués:" + end, DxLogLevel.TYPE_SOLODEBUG);

                // Matches are wrapped in <B> tags and the surrounding text is HTML-encoded. The
                // scorer uses the query rewritten against the reader so that expanded terms are
                // highlighted, and fragments are cut to 100 characters.
                SimpleHTMLFormatter simpleHTMLFormatter = new SimpleHTMLFormatter("<B>", "</B>");
                Highlighter highlighter =
                    new Highlighter(simpleHTMLFormatter, new SimpleHTMLEncoder(), new QueryScorer(query.Rewrite(this.mSearchTermReader)));
                highlighter.SetTextFragmenter(new SimpleFragmenter(100));

                // reportsCount is the global position of the next report slot. Pages are measured
                // in reports, so each cube hit advances the count by the number of user reports it
                // has.
                int length = hits.Length();
                int id = 0;
                int currResultsLastPage = 0;
                int reportsCount = 0;
                int currResultIndicesCount = 0;
                for (int i = 0; i < length; i++)
                {
                    // Page that the next report would fall on. Example: 10 per page and 23 reports
                    // counted gives floor(2.3)+1 = 3.
                    currResultsLastPage = (int)Math.Floor((float)reportsCount / (float)this.resultsByPage) + 1;
                    // Past the requested page, the loop can stop only when a total is already
                    // cached. On the first pass for a term it keeps counting every remaining cube
                    // to compute the total.
                    if (currResultsLastPage > page && this.cachedTotal > 0)
                        break;
                    // Counting-only path: each distinct cube id adds its report count once and
                    // builds no results.
                    if (currResultsLastPage > page)
                    {
                        Lucene.Net.Documents.Document doc2 = hits.Doc(i);
                        id = int.Parse(doc2.Get("id"));
                        if (countedCubes.ContainsKey(id))
                            continue;
                        int count = this.GetReportResultsCount(id);
                        countedCubes.Add(id, 0);
                        reportsCount = reportsCount + count;
                    }
                    else
                    {
                        Document doc = hits.Doc(i);
                        int cubeID = int.Parse(doc.Get("id"));
                        // A cube id already handled through another hit document is skipped, so
                        // its reports are not counted twice.
                        if (countedCubes.ContainsKey(cubeID) == true)
                            continue;
                        // The running count already lies inside the requested page, so this cube's
                        // reports fill page slots.
                        if (currResultsLastPage == page)
                        {
                            DxSearchResult cubeResult = this.GetCubeResult(cubeID, doc, sortField, highlighter,
                                aTerm.StartsWith("£"));
                            if (countedCubes.ContainsKey(cubeID))
                            {
                                // SI LA LLAVE EXISTE ENTONCES ESTE CUBO NO APORTA SUS 
                                // REPORTES ASOCIADOS AL CONTEO TOTAL DE REPORTES EN LOS 
                                // RESULTADOS, PORQUE YA FUERON CONTADOS AL APORTARLOS AL CONTEO
                                // DESDE EL REPORTE.
                                this.UpdateResults(resultsTable, cubeResult, cubeID);
                            }
                            else
                            {
                                // Returns the ids and results of this cube's reports whose global
                                // positions fall in the page window, or null when none do. In that
                                // case the cube stays uncounted and reportsCount is unchanged.
                                Queue resourcesQueue = this.GetReportResults(cubeID, cubeResult, reportsCount, page, highlighter);
                                if (resourcesQueue != null && resourcesQueue.Count > 0)
                                {
                                    Queue ids = (Queue)resourcesQueue.Dequeue();
                                    Queue reportsResults = (Queue)resourcesQueue.Dequeue();
                                    // Adds the reports outside the window now and each new
                                    // in-window report in the loop. Example: 10 per page, page 2,
                                    // a cube with 5 reports at position 18 gives window 10–19, so
                                    // 2 results; the count moves 18 → 21 → 23.
                                    reportsCount = reportsCount + (this.GetReportResultsCount(cubeID) - ids.Count);
                                    // The two queues were filled in step, so each dequeue pairs a
                                    // report id with its result.
                                    for (int j = ids.Count; j > 0; j--)
                                    {
                                        DxSearchResult reportResult = (DxSearchResult)reportsResults.Dequeue();
                                        int reportId = (int)ids.Dequeue();
                                        if (resultsTable.ContainsKey(reportId) == false)
                                        {
                                            // SI NO CONTIENE LA LLAVE CONTAMOS EL REPORTE, 
                                            // SI LA CONTIENE EL REPORTE YA HA SIDO CONTADO EN LA CONSULTA POR 
                                            // CUBO
                                            resultsTable.Add(reportId, reportResult);
                                            resultsList.Add(reportId);
                                            reportsCount++;
                                            currResultIndicesCount++;
                                        }
                                    }
                                    countedCubes.Add(cubeID, 0);
                                }
                            }
                        }
                        else
                        {
                            // SI EL ULTIMO INDICE EN LA COLA DEL ULTIMO RESULTADO ES MENOR AL 
                            // PRIMER INDICE DE ESTA PAGINA ENTONCES NO SE AÑADEN A LA TABLA Y SE 
                            // PERMANECE HASTA LOCALIZAR LA PAGINA REQUERIDA

                            // MODIFICACIÓN: AHORA SE ASUME QUE TANTO LOS REPORTES COMO LOS CUBOS 
                            // ESTÁN ORDENADOS SEGÚN LA ESPECIFICACIÓN, PUES EN LA ANTERIOR SE 
                            // RECUENTAN ALGUNOS REPORTES PORQUE ESTÁN CONTENIDOS EN VARIAS PÁGINAS.

                            int count = this.GetReportResultsCount(cubeID);
                            countedCubes.Add(cubeID, 0);// PARA QUE SE CONTEO EL CUBO SIN PRODUCIRLE RESULTADOS.
                            // Handles a cube that starts before the page but reaches into it.
                            // Example: 10 per page, page 2, count 7, a cube with 6 reports: 7+6 =
                            // 13 > 10, positions 10–12 yield 3 results, and the count moves 7 → 10
                            // → 13.
                            if (reportsCount + count > (page - 1) * resultsByPage)
                            {
                                DxSearchResult cubeResult = this.GetCubeResult(cubeID, doc, sortField, highlighter, aTerm.StartsWith("£"));
                                Queue resourcesQueue = this.GetReportResults(cubeID, cubeResult, reportsCount, page, highlighter);
                                if (resourcesQueue != null && resourcesQueue.Count > 0)
                                {
                                    Queue ids = (Queue)resourcesQueue.Dequeue();
                                    Queue reportsResults = (Queue)resourcesQueue.Dequeue();
                                    reportsCount = reportsCount + (count - ids.Count);
                                    for (int j = ids.Count; j > 0; j--)
                                    {
                                        DxSearchResult reportResult = (DxSearchResult)reportsResults.Dequeue();
                                        int reportId = (int)ids.Dequeue();
                                        if (resultsTable.ContainsKey(reportId) == false)
                                        {
                                            // SI NO CONTIENE LA LLAVE CONTAMOS EL REPORTE,
                                            // SI LA CONTIENE EL REPORTE YA HA SIDO CONTADO EN LA CONSULTA POR CUBO
                                            resultsTable.Add(reportId, reportResult);
                                            resultsList.Add(reportId);
                                            reportsCount++; currResultIndicesCount++;
                                        }
                                    }
                                }
                                else
                                    reportsCount = reportsCount + count;
                            }
                            else
                                reportsCount = reportsCount + count;
                        }
                    }
                }
                // The total is stored only when none is cached for this term. Because of the early
                // break above, the only pass that stores it is one that walked every hit.
                if (this.cachedTotal <= 0 && reportsCount > 0)
                    this.cachedTotal = reportsCount;
            }

            DateTime end1 = DateTime.Now;
            TimeSpan span = end1 - start;

            resultList.Add(resultsTable);
            resultList.Add(resultsList);
            resultList.Add(cachedTotal);
            resultList.Add(span.Milliseconds);
            return resultList;
        }

        /// <summary>
        /// For each of the cube's user reports already in the page table, it copies each cube
        /// preview whose field name the report does not already have, so no field appears twice on
        /// a report. A cube with no reports returns without changes.
        /// </summary>
        protected void UpdateResults(Hashtable resultsTable, DxSearchResult cubeResult, int cubeID)
        {
            SgClReportModelManager manager
                = (SgClReportModelManager)SgMainModel.MainModel.ReportModelManager;
            IList reportsIDs = manager.GetUserReportIDsByCubeID(cubeID);
            if (reportsIDs == null || reportsIDs.Count <= 0)
                return;
            DxSearchResult reportResult;
            foreach (int reportID in reportsIDs)
            {
                if (resultsTable.ContainsKey(reportID) == true)
                {
                    reportResult = (DxSearchResult)resultsTable[reportID];
                    foreach (DxPreview preview in cubeResult.PreviewsList)
                    {
                        // COMPARAR SI PREVIEW YA EXISTE
                        bool exists = false;
                        foreach (DxPreview rPreview in reportResult.PreviewsList)
                        {
                            if (rPreview.FieldName == preview.FieldName)
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (exists == false)
                            reportResult.AddPreview(preview);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a cube-level result whose previews are later copied into each report result.
        /// "SORT" carries the raw stored value of the sort field and "DATE" carries fechafinal
        /// unless that is the sort field. Highlighted fragments follow for every stored value of
        /// the preview fields, and values with no matching query term produce no fragment.
        /// </summary>
        protected DxSearchResult GetCubeResult(int cubeID, Document document, string sortField,
            Highlighter highlighter, bool isCustom)
        {
            Analyzer analyzer = this.mSearchAnalyzer;
            DxSearchResult cubeResult =
                new DxSearchResult(cubeID, SgSearchItemType.Report.ToString(), true);

            string fieldText = null;
            string sortedField;
            if (sortField != null)
            {
                // ESTO ESTA HECHO PARA IGNORAR EL ORDENAMIENTO Y TRAER LA ULTIMA FECHA CUANDO
                // SE ESTA ORDENANDO POR FECHAFUENTE
                sortedField = (sortField == "frecuenciaactualizacionorden") ? "frecuenciaactualizacion" : sortField;
                fieldText = document.Get(sortedField);
                if (fieldText != null && fieldText.Trim().Length > 0)
                    cubeResult.AddPreview(new DxPreview("SORT", fieldText));
            }
            if (sortField != "fechafinal")
            {
                fieldText = document.Get("fechafinal");
                if (fieldText != null && fieldText.Trim().Length > 0)
                    cubeResult.AddPreview(new DxPreview("DATE", fieldText));
            }

            TokenStream tokenStream = null;
            string[] values = null;
            string bestFragment = null;
            string[] tmpFields = isCustom ? queryFields : reducedTextFields;
            foreach (string field in tmpFields)
            {
                values = document.GetValues(field);
                foreach (string tmpOne in values)
                {
                    if (tmpOne == null)
                        continue;
                    tokenStream = analyzer.TokenStream(field, new StringReader(tmpOne));
                    bestFragment = highlighter.GetBestFragment(tokenStream, tmpOne);
                    if (bestFragment != null)
                        cubeResult.AddPreview(new DxPreview(field, bestFragment));
                }
            }
            return cubeResult;
        }

		#region Out of Search Methods

        /// <summary>
        /// Number of reports the report model manager lists for this cube. Search relies on it to
        /// advance its running position.
        /// </summary>
        protected int GetReportResultsCount(int cubeID)
        {
            SgClReportModelManager manager
                = (SgClReportModelManager)SgMainModel.MainModel.ReportModelManager;
            IList reportsIDs = manager.GetUserReportsByCubeID(cubeID);
            return reportsIDs.Count;
        }

        /// <summary>
        /// The page window covers global positions min to max: page 3 with 10 per page gives 20–29.
        /// The cube's first report sits at resportsCount, and each following report takes the next
        /// position. Returns null when the window is already full or no report of the cube lands in
        /// it. Otherwise it returns a queue holding the id queue and then the result queue, both in
        /// report order.
        /// </summary>
        protected Queue GetReportResults(int cubeID, DxSearchResult cubeResult, 
            int resportsCount, int page, Highlighter highlighter)
        {
            int minIndex = this.resultsByPage * (page - 1);
            int maxIndex = this.resultsByPage * page - 1;
            if (resportsCount - 1 >= maxIndex)
                return null;

            SgClReportModelManager manager
                = (SgClReportModelManager)SgMainModel.MainModel.ReportModelManager;
            IList reports = manager.GetUserReportsByCubeID(cubeID);
            if (reports.Count > 0)
            {
                Queue resultsQueue = new Queue(reports.Count);
                Queue reportsIds = new Queue(reports.Count);
                int i = 0;
                int j = resportsCount;
                while (i < reports.Count)
                {
                    // Stops as soon as the positions pass the page, so reports after it are never
                    // built.
                    if (j > maxIndex)
                        break;
                    if (j >= minIndex)
                    {
                        SgReportModel report = (SgReportModel)reports[i];
                        DxSearchResult reportResult = this.GetReportResult(report, cubeResult, highlighter);
                        resultsQueue.Enqueue(reportResult);
                        reportsIds.Enqueue(report.ID);
                    }
                    i++; j++;
                }
                if (reportsIds.Count > 0)
                {
                    Queue returnResult = new Queue(2);
                    returnResult.Enqueue(reportsIds);
                    returnResult.Enqueue(resultsQueue);
                    return returnResult;
                }
            }
            return null;
        }

        /// <summary>
        /// The report name is highlighted with the analyzer used for "nombre". When nothing
        /// matches, the HTML-encoded plain name is used, so the "name" preview is HTML-safe text
        /// either way. The cube's previews are appended after it.
        /// </summary>
        protected DxSearchResult GetReportResult(SgReportModel reportModel, DxSearchResult cubeResult, Highlighter highlighter)
        {
            TokenStream tokenStream = null;
            tokenStream = this.mSearchAnalyzer.TokenStream("nombre", new
                StringReader(reportModel.Name));
            DxSearchResult reportResult = new DxSearchResult(reportModel.ID,
                SgSearchItemType.Report.ToString());
            string bestFrag = highlighter.GetBestFragment(tokenStream, reportModel.Name);
            if (bestFrag == null)
                reportResult.AddPreview(new DxPreview("name", WebUtility.HtmlEncode(reportModel.Name)));
            else
                reportResult.AddPreview(new DxPreview("name", bestFrag));
            foreach (DxPreview preview in cubeResult.PreviewsList)
            {
                reportResult.AddPreview(preview);
            }
            return reportResult;
        }
        #endregion

		protected int levels = 0;

        /// <summary>
        /// Query rewritten by the searcher for cachedSearch, reused while the same term is searched
        /// again with any sort or page.
        /// </summary>
        private Query cachedQuery = null;

        /// <summary>
        /// Raw term text the cached query belongs to. Comparison is exact, so different spacing or
        /// case forces a new expansion.
        /// </summary>
        private string cachedSearch = null;

        /// <summary>
        /// Total report count for the cached term: -1 until a full pass stores it, 0 before any
        /// search.
        /// </summary>
        private int cachedTotal = 0;

        /// <summary>
        /// Non-boolean queries come back unchanged. In boolean queries, nested booleans are
        /// rewritten recursively with their occur kept, and required or prohibited terms, phrases,
        /// prefixes and other clauses are copied as they are. Optional single-term clauses are
        /// collected by position and replaced by one SHOULD clause built from their index
        /// expansions. Example: "agua potable" parsed with OR yields two optional terms, both
        /// expanded together.
        /// </summary>
        private Query Rewrite(Query query)
        {
            if (!(query is BooleanQuery))
                return query;
            else if (query is BooleanQuery)
            {
                BooleanQuery newQuery = new BooleanQuery();
                BooleanQuery bq = (BooleanQuery)query;
                IList clauses = bq.Clauses();
                ArrayList termList = new ArrayList();

                for (int i = 0; i < clauses.Count; i++)
                {
                    BooleanClause clause = (BooleanClause)clauses[i];
                    Object occur = clause.GetOccur();
                    bool prohibited = clause.IsProhibited();
                    bool required = clause.IsRequired();
                    Query clauseQuery = clause.GetQuery();
                    if (clauseQuery is BooleanQuery)
                    {
                        clauseQuery = this.Rewrite(clauseQuery);
                        BooleanClause neoClause = new BooleanClause(clauseQuery, (BooleanClause.Occur)occur);
                        newQuery.Add(neoClause);
                    }
                    else if (clauseQuery is TermQuery)
                    {
                        if (!prohibited && !required)
                        {
                            termList.Add(i);
                        }
                        else
                        {
                            newQuery.Add(clause);
                        }
                    }
                    else if (clauseQuery is PhraseQuery)
                    {
                        newQuery.Add(clause);
                    }
                    else if (clauseQuery is PrefixQuery)
                    {
                        newQuery.Add(clause);
                    }
                    else
                    {
                        newQuery.Add(clause);
                    }
                }
                if (termList.Count > 0)
                {
                    BooleanQuery somePq = new BooleanQuery();
                    somePq = this.CombineQueries2(clauses, termList, termList.Count, somePq, 0);
                    BooleanClause neoClause = new BooleanClause(somePq, BooleanClause.Occur.SHOULD);
                    newQuery.Add(neoClause);
                }
                return newQuery;
            }
            return query;
        }
        
        private Query Rewrite(string searchTerm)
        {
            string baseField = "todo";
            QueryParser parser = new QueryParser(baseField, this.mSearchAnalyzer);
            parser.SetDefaultOperator(QueryParser.OR_OPERATOR);
            Query baseSearchQuery = parser.Parse(searchTerm);
            return this.Rewrite(baseSearchQuery);
        }

        /// <summary>
        /// True when the analyzer produces at least one token for the text, and false for empty
        /// input, for example.
        /// </summary>
        protected bool TextThorughAnalyzerOK(string text)
        {
            TokenStream tokenStream = this.mSearchAnalyzer.TokenStream("todo", new StringReader(text));
            Lucene.Net.Analysis.Token token = tokenStream.Next();
            if (token == null)
                return false;
            return true;
        }

        protected Hashtable GetWordFrequenciesTable(string text, IList excludedWords, ref int maxFreq)
        {
            Hashtable returnTable = new Hashtable();

            Term term = new Term("todo", text);
            TermEnum terms = this.mSearchTermReader.Terms(term);
            maxFreq = 0;
            do
            {
                term = terms.Term();
                if (term == null)
                    break;
                string someText = term.Text();
                if (!someText.StartsWith(text))
                    break;
                if (term.Field() != "todo")
                    break;
                if (!returnTable.ContainsKey(someText) && !excludedWords.Contains(someText))
                {
                    int freq = someText == text ? 0 : terms.DocFreq();
                    returnTable.Add(someText, freq);
                    if (freq > maxFreq)
                        maxFreq = freq;
                }
            }
            while (terms.Next());
            if (returnTable.Count == 0)
                return null;
            if (returnTable.ContainsKey(text))
            {
                maxFreq++;
                returnTable[text] = maxFreq;
            }
            return returnTable;
        }

        protected void IncreaseWordsFrequency(Hashtable table, int frequency)
        {
            // Keys are copied first so that assigning values does not disturb the enumeration of
            // the table.
            ArrayList keysList = new ArrayList(table.Keys);
            foreach (object o in keysList)
            {
                table[o] = (int)table[o] + frequency;
            }
        }

        /// <summary>
        /// Raises every table1 count by maxFreq2 so that words matching the full prefix rank above
        /// words found only with the shortened prefix. table1 is changed in place. table2 was built
        /// excluding table1's keys, so the Add calls do not collide. Example: {aguas: 2, agua: 3}
        /// plus {agudo: 4} gives {aguas: 6, agua: 7, agudo: 4}.
        /// </summary>
        protected Hashtable MergeWordFrequenciesTables
            (Hashtable table1, int maxFreq1, Hashtable table2,
            int maxFreq2, string text)
        {
            if (table1 != null && table2 != null)
            {
                this.IncreaseWordsFrequency(table1, maxFreq2);
                Hashtable resultTable = new Hashtable(table1.Count + table2.Count);
                foreach (string key in table1.Keys)
                {
                    resultTable.Add(key, table1[key]);
                }
                foreach (string key in table2.Keys)
                {
                    resultTable.Add(key, table2[key]);
                }
                return resultTable;
            }
            else if (table1 != null)
                return table1;
            return table2;
        }

        /// <summary>
        /// Appends each word and its count divided by maxFreq to the output lists, keeping the two
        /// lists in step. With the merged sums as divisor, the example gives agua 1.0, aguas 0.86
        /// and agudo 0.57. Order follows Hashtable enumeration.
        /// </summary>
        protected void NormalizeWordFrequenciesToBoost(ArrayList words, ArrayList boosts,
            Hashtable textTable, int maxFreq, ArrayList newWords, ArrayList newBoosts)
        {
            string[] wordsStrings = new string[textTable.Count];
            int[] wordsFreqs = new int[textTable.Count];

            //SERIA DIFERENTE SI LAS LISTAS ESTUVIERAN ORDENADAS POR FRECUENCIAS
            int freqMax = maxFreq;
            int j = 0;
            foreach (string key in textTable.Keys)
            {
                wordsStrings[j] = key;
                wordsFreqs[j] = (int)textTable[key];
                j++;
            }
            //AL EXISTIR SOLO UNA TABLA PODRÍA ASIGNARSE DIRECTAMENTE
            for (int k = 0; k < wordsFreqs.Length; k++)
            {
                newWords.Add(wordsStrings[k]); newBoosts.Add((float)wordsFreqs[k] / freqMax);
            }
        }

        /// <summary>
        /// Words longer than three characters are also looked up with the last character dropped,
        /// so "casas" also finds terms beginning "casa". The normalizing divisor freqMax1 +
        /// freqMax2 equals the highest merged count. Returns a [words, boosts] pair, or null when
        /// neither lookup found a term.
        /// </summary>
        protected IList GetWordsBoostingsLists(string text)
        {
            int freqMax1 = 0, freqMax2 = 0;
            Hashtable wordFreqTable1, wordFreqTable2;
            string text1 = text;
            wordFreqTable1 = this.GetWordFrequenciesTable(text1, new string[] { }, ref freqMax1);
            wordFreqTable2 = null;
            if (text.Length > 3)
                wordFreqTable2 =
                    this.GetWordFrequenciesTable(text.Remove(text.Length - 1, 1),
                        wordFreqTable1 != null ? new ArrayList(wordFreqTable1.Keys) : new ArrayList(), ref freqMax2);
            Hashtable resultTable = this.MergeWordFrequenciesTables
                (wordFreqTable1, freqMax1, wordFreqTable2, freqMax2, text);
            if (resultTable == null)
                return null;
            ArrayList wordsArray = new ArrayList(resultTable.Count);
            ArrayList boostsArray = new ArrayList(resultTable.Count);
            foreach (string word in resultTable.Keys)
            {
                wordsArray.Add(word);
                boostsArray.Add(resultTable[word]);
            }
            ArrayList wordsResults = new ArrayList(resultTable.Count);
            ArrayList boostsResults = new ArrayList(resultTable.Count);
            this.NormalizeWordFrequenciesToBoost(wordsArray, boostsArray, resultTable,
                freqMax1 + freqMax2, wordsResults, boostsResults);
            ArrayList lists = new ArrayList(2);
            lists.Add(wordsResults);
            lists.Add(boostsResults);
            return lists;
        }

        protected IList IncreaseBoost(IList boosts, int addBoost)
        {
            for (int i = 0; i < boosts.Count; i++)
            {
                boosts[i] =(int) boosts[i] + addBoost;
            }
            return boosts;
        }

        /// <summary>
        /// Appends the second pair's words and boosts onto the first pair's lists and returns the
        /// first pair, which is changed in place.
        /// </summary>
        protected IList MergeWordsBoostsPairs(IList wordsBoosts1, IList wordsBoosts2)
        {
            ArrayList words = (ArrayList)wordsBoosts1[0];
            ArrayList boosts = (ArrayList)wordsBoosts1[1];
            words.AddRange((ICollection)wordsBoosts2[0]);
            boosts.AddRange((ICollection)wordsBoosts2[1]);
            return wordsBoosts1;
        }

        /// <summary>
        /// Builds the Cartesian product of the candidate lists, one list per original query word.
        /// Example: {agua, aguas} and {potable} give [agua, potable] and [aguas, potable], with
        /// boost lists in parallel. A later list that yields nothing leaves the combinations
        /// unchanged. The number of combinations is the product of the list sizes.
        /// </summary>
        protected ArrayList GetWordCombinations(IList wordsLists)
        {
            ArrayList wordsResults = new ArrayList();
            ArrayList boostsResults = new ArrayList();
            for (int i = 0; i < wordsLists.Count; i++)
            {
                IList wordsLists_i = (IList)wordsLists[i];
                IList words = (IList)wordsLists_i[0];
                IList boosts = (IList)wordsLists_i[1];
                ArrayList words1 = new ArrayList();
                ArrayList boosts1 = new ArrayList();
                for (int j = 0; j < words.Count; j++)
                {
                    string word_j = (string)words[j];
                    float boost_j = (float)boosts[j];
                    if (i == 0)
                    {
                        ArrayList word = new ArrayList();
                        ArrayList boost = new ArrayList();
                        word.Add(word_j);
                        boost.Add(boost_j);
                        wordsResults.Add(word);
                        boostsResults.Add(boost);
                    }
                    else
                    {
                        for (int k = 0; k < wordsResults.Count; k++)
                        {
                            ArrayList word = (ArrayList)((ArrayList)wordsResults[k]).Clone();
                            ArrayList boost = (ArrayList)((ArrayList)boostsResults[k]).Clone();
                            word.Add(word_j);
                            boost.Add(boost_j);
                            words1.Add(word);
                            boosts1.Add(boost);
                        }
                    }
                }
                if (words1.Count > 0)
                {
                    wordsResults = words1;
                    boostsResults = boosts1;
                }
            }
            ArrayList lists = new ArrayList(2);
            lists.Add(wordsResults);
            lists.Add(boostsResults);
            return lists;
        }

        /// <summary>
        /// Adds one group of clauses per word combination. notFounded is shared across all of them,
        /// so a missing two-word phrase is searched for in the index only once.
        /// </summary>
        protected BooleanQuery GetCombinationQuery(IList wordsBoosts)
        {
            BooleanQuery someQuery = new BooleanQuery();
            IList wordsLists = (IList)wordsBoosts[0];
            IList boostsLists = (IList)wordsBoosts[1];
            Hashtable notFounded = new Hashtable(128);
            for (int i = 0; i < wordsLists.Count; i++)
            {
                IList wordsList = (IList)wordsLists[i];
                IList boostsList = (IList)boostsLists[i];
                this.SetQueryForWords(someQuery, wordsList, boostsList, notFounded);
            }
            return someQuery;
        }

        /// <summary>
        /// For a combination of n words, adds clause groups for every subset size from 1 to n.
        /// </summary>
        protected void SetQueryForWords(BooleanQuery query, IList words, IList boosts, Hashtable notFounded)
        {
            for (int i = 0; i < words.Count; i++)
            {
                this.SetQueryForWordsByLevel(query, words, boosts, notFounded, i + 1);
            }
        }

        protected bool FoundedTwoWordsQuery(string text)
        {
            PhraseQuery query = new PhraseQuery();
            string[] split = text.Split(' ');
            for (int j = 0; j < split.Length; j++)
            {
                query.Add(new Term("todo",
                    split[j]));
            }
            Hits hits = this.mSearchTermSearcher.Search(query);
            return hits.Length() > 0;
        }

        /// <summary>
        /// Level 1 adds one SHOULD group that requires every word, each with boost round(b*0.25/n +
        /// 1, 2): boosts 1.0, 0.8 and 0.4 over 3 words give 1.08, 1.07 and 1.03. Higher levels add
        /// one group per subset of that size, made of a required phrase of the subset and required
        /// terms for the remaining words.
        /// </summary>
        protected void SetQueryForWordsByLevel(BooleanQuery query, IList words, IList boosts, Hashtable notFounded, int level)
        {
            ArrayList wordsResults = new ArrayList();
            ArrayList boostsResults = new ArrayList();
            if (level == 1)
            {
                string[] words_ = new string[] { };
                BooleanClause[] bcs =
                    GetWordsClauses(words_, new ArrayList(words), new ArrayList(boosts), level);
                BooleanQuery bq1 = new BooleanQuery();
                for (int i = 0; i < bcs.Length; i++)
                {
                    bq1.Add(bcs[i]);
                }
                BooleanClause someBc =
                    new BooleanClause(bq1, BooleanClause.Occur.SHOULD);
                query.Add(someBc);
                return;
            }
            Combinations(new ArrayList(words), new ArrayList(boosts), level, wordsResults, boostsResults);
            for (int i = 0; i < wordsResults.Count; i++)
            {
                string wordMarker = "";
                float globalBoost = 0;
                bool isOk = true;
                ArrayList wordX = (ArrayList)wordsResults[i];
                ArrayList boostX = (ArrayList)boostsResults[i];
                // Combinations returns subsets in reverse, so walking from the end restores query
                // order. Only the first two words are checked as a phrase. A pair that is missing,
                // found now or cached earlier, drops the subset.
                for (int j = wordX.Count - 1, cnt = 0; j >= 0; j--, cnt++)
                {
                    string wordJ = (string)wordX[j];
                    float boostJ = (float)boostX[j];
                    wordMarker = cnt != 0 ? wordMarker + " " + wordJ : wordJ;
                    globalBoost = globalBoost + boostJ;
                    if (cnt == 1)
                    {
                        if (!notFounded.ContainsKey(wordMarker))
                        {
                            //SI ESTE PEDAZO DE CONSULTA (CON LA FRASE) NO SE ENCONTRO
                            if (!FoundedTwoWordsQuery(wordMarker))
                            {
                                //SE AGREGA A LA TABLA DE NO ENCONTRADOS
                                notFounded.Add(wordMarker, 0);
                                isOk = false; break;
                            }
                        }
                        else
                        {
                            isOk = false; break;
                        }
                    }
                }
                if (isOk)
                {
                    string[] split;
                    split = wordMarker.Split(' ');
                    // With the boosts above, subset (1.0, 0.8) at level 2 gets a phrase boost of
                    // round(1.8*0.75 + 2, 2) = 3.35, and the leftover word gets round(0.4*0.25/1 +
                    // 2, 2) = 2.1. At the top level no words remain, so only the phrase is added.
                    BooleanClause someBc = this.GetPhraseClause(split, globalBoost, level);

                    BooleanClause[] bcs = GetWordsClauses(
                        split, new ArrayList(words), new ArrayList(boosts), level);
                    BooleanQuery bq1 = new BooleanQuery();
                    bq1.Add(someBc);
                    for (int j = 0; j < bcs.Length; j++)
                    {
                        bq1.Add(bcs[j]);
                    }
                    BooleanClause bc = new BooleanClause(bq1, BooleanClause.Occur.SHOULD);
                    query.Add(bc);
                }
            }
        }

        /// <summary>
        /// Default overload: the leftover words share a weight of 0.25.
        /// </summary>
        protected BooleanClause[] GetWordsClauses(
            string[] words, ArrayList wordsResults, ArrayList boostsResults,
            float initialBoost)
        {
            return GetWordsClauses(words, wordsResults, boostsResults, initialBoost, 0.25f);
        }

        protected BooleanClause[] GetWordsClauses(
            string[] words, ArrayList wordsResults, ArrayList boostsResults,
            float initialBoost, float ponderation)
        {
            ArrayList givenWords = new ArrayList(words);
            int length = wordsResults.Count - words.Length;
            float gBoost = ponderation / (float)length;
            ArrayList resultBcs = new ArrayList(length);
            for (int i = 0; i < wordsResults.Count; i++)
            {
                string word_i = (string)wordsResults[i];
                float boost_i = (float)boostsResults[i];
                if (givenWords.Contains(word_i))
                    continue;
                Term term = new Term("todo", word_i);
                TermQuery tQuery = new TermQuery(term);
                tQuery.SetBoost((float)Math.Round((boost_i * gBoost + initialBoost), 2));
                BooleanClause bc = new BooleanClause(tQuery, BooleanClause.Occur.MUST);
                resultBcs.Add(bc);
            }
            return (BooleanClause[])resultBcs.ToArray(typeof(BooleanClause));
        }

        protected BooleanClause GetPhraseClause(string[] words, float boost, float initialBoost)
        {
            PhraseQuery query = new PhraseQuery();
            for (int i = 0; i < words.Length; i++)
            {
                Term term = new Term("todo", words[i]);
                query.Add(term);
            }
            query.SetBoost((float)Math.Round((boost * 0.75f + initialBoost), 2));
            return new BooleanClause(query, BooleanClause.Occur.MUST);
        }

        /// <summary>
        /// Produces every subset of the given size exactly once by pairing each word with subsets
        /// drawn only from the words after it, C(n, length) subsets in all. Each word is appended
        /// after its tail, so subsets come out in reverse: for [a, b, c] at size 2 they are [b, a],
        /// [c, a] and [c, b]. Boost lists follow in parallel.
        /// </summary>
        private static void Combinations(
            ArrayList words, ArrayList boosts, int length,
            ArrayList wordsResults, ArrayList boostsResults)
        {
            for (int i = 0; i < words.Count; i++)
            {
                if (length == 1)
                {
                    ArrayList words1 = new ArrayList();
                    ArrayList boosts1 = new ArrayList();
                    words1.Add(words[i]);
                    boosts1.Add(boosts[i]);
                    wordsResults.Add(words1);
                    boostsResults.Add(boosts1);
                }
                else
                {
                    ArrayList words1 = new ArrayList();
                    ArrayList boosts1 = new ArrayList();
                    Combinations(words.GetRange(i + 1, words.Count - (i + 1)),
                        boosts.GetRange(i + 1, words.Count - (i + 1)), length - 1, words1, boosts1);
                    for (int j = 0; j < words1.Count; j++)
                    {
                        ArrayList word = (ArrayList)words1[j];
                        ArrayList boost = (ArrayList)boosts1[j];
                        word.Add(words[i]);
                        boost.Add(boosts[i]);
                        wordsResults.Add(word);
                        boostsResults.Add(boost);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the text of each optional term clause picked by ids, expands it through
        /// GetWordsBoostingsLists and drops words with no index matches. It then combines the
        /// survivors and builds the weighted query. If no word expands, the result is an empty
        /// BooleanQuery.
        /// </summary>
        protected BooleanQuery CombineQueries2(IList queries, IList ids, int n, BooleanQuery oldQuery, int combinationNumber)
        {
            ArrayList terms = new ArrayList(ids.Count);
            for (int i = 0; i < ids.Count; i++)
            {
                int actIndice = (int)ids[i];
                BooleanClause bc = (BooleanClause)queries[actIndice];
                TermQuery tq = (TermQuery)bc.GetQuery();
                string t = tq.GetTerm().Text();
                terms.Add(t);
            }
            ArrayList wordsResults = new ArrayList(terms.Count);
            for (int i = 0; i < terms.Count; i++)
            {
                string text1 = (string)terms[i];
                IList lists = this.GetWordsBoostingsLists(text1);
                if (lists != null)
                    wordsResults.Add(lists);
            }
            wordsResults = this.GetWordCombinations(wordsResults);
            return this.GetCombinationQuery(wordsResults);
        }

        /// <summary>
        /// Returns oldQuery unchanged once combinationNumber reaches 2. For n = 1 it adds, per
        /// term, index terms with the term as prefix at boost 1 and terms matching the prefix minus
        /// its last character at boost 0.8, in the term's own field. For larger n it builds phrases
        /// on "nombre" for each run of n consecutive terms, at boost n less 0.1 for each
        /// shortened-prefix word.
        /// </summary>
        protected BooleanQuery CombineQueries(IList queries, IList ids, int n, BooleanQuery oldQuery, int combinationNumber)
        {
            if (combinationNumber >= 2)
                return oldQuery;
            string field = "nombre";
            BooleanClause.Occur occur = BooleanClause.Occur.SHOULD;
            BooleanQuery newQuery = (oldQuery != null) ? oldQuery : new BooleanQuery();
            if (n == 1)
            {
                for (int i = 0; i < ids.Count; i++)
                {
                    BooleanClause bc = (BooleanClause)queries[(int)ids[i]];
                    TermQuery tq = (TermQuery)bc.GetQuery();
                    string term = tq.GetTerm().Text();
                    string field1 = tq.GetTerm().Field();
                    string[] newTerms = this.GetTerms(term);
                    foreach (string newTerm in newTerms)
                    {
                        TermQuery newTQ = new TermQuery(new Term(field1, newTerm));
                        newTQ.SetBoost(n);
                        BooleanClause newBC = new BooleanClause(newTQ, bc.GetOccur());
                        newQuery.Add(newBC);
                    }
                    string[] newTerms1 = this.GetTerms(term.Remove(term.Length - 1, 1), newTerms);
                    foreach (string newTerm in newTerms1)
                    {
                        TermQuery newTQ = new TermQuery(new Term(field1, newTerm));
                        newTQ.SetBoost(n + 0 - 0.2f);
                        BooleanClause newBC = new BooleanClause(newTQ, bc.GetOccur());
                        newQuery.Add(newBC);
                    }
                }
            }
            else
            {
                for (int i = 0; i < ids.Count - n + 1; i++)
                {
                    ArrayList wordsResults = new ArrayList();
                    ArrayList boostsResults = new ArrayList();
                    for (int k = 0; k < n; k++)
                    {
                        BooleanClause bc = (BooleanClause)queries[(int)ids[i + k]];
                        TermQuery tq = (TermQuery)bc.GetQuery();
                        string term = tq.GetTerm().Text();
                        string[] newTerms = this.GetTerms(term);
                        string[] newTerms1 = this.GetTerms(term.Remove(term.Length - 1, 1), newTerms);
                        if (wordsResults.Count == 0)
                        {
                            for (int j = 0; j < newTerms.Length; j++)
                            {
                                wordsResults.Add(newTerms[j]);
                                boostsResults.Add(n + 0);
                            }
                            for (int j = 0; j < newTerms1.Length; j++)
                            {
                                wordsResults.Add(newTerms1[j]);
                                boostsResults.Add(n - 0.1);
                            }
                        }
                        else
                        {
                            ArrayList wordsResults1 = new ArrayList();
                            ArrayList boostsResults1 = new ArrayList();
                            for (int j = 0; j < wordsResults.Count; j++)
                            {
                                string word = (string)wordsResults[j];
                                double boost = Convert.ToDouble(boostsResults[j]);
                                for (int h = 0; h < newTerms.Length; h++)
                                {
                                    wordsResults1.Add(word + " " + newTerms[h]);
                                    boostsResults1.Add(boost);
                                }
                                for (int h = 0; h < newTerms1.Length; h++)
                                {
                                    wordsResults1.Add(word + " " + newTerms1[h]);
                                    boostsResults1.Add(boost - 0.1);
                                }
                            }
                            if (wordsResults1.Count > 0)
                            {
                                wordsResults = wordsResults1;
                                boostsResults = boostsResults1;
                            }
                        }
                    }
                    for (int j = 0; j < wordsResults.Count; j++)
                    {
                        string word = (string)wordsResults[j];
                        double boost = Convert.ToDouble(boostsResults[j]);
                        PhraseQuery pq = new PhraseQuery();
                        string[] split = word.Split(' ');
                        foreach (string text in split)
                        {
                            Term t = new Term(field, text);
                            pq.Add(t);
                        }
                        pq.SetBoost((float)boost);
                        BooleanClause bc = new BooleanClause(pq, occur);
                        newQuery.Add(bc);
                    }
                }
            }
            return newQuery;
        }

        /// <summary>
        /// Prefix lookup with nothing excluded.
        /// </summary>
        protected string[] GetTerms(string text)
        {
            string[] nada = new string[] { };
            return GetTerms(text, nada);
        }

        protected string[] GetTerms(string text, string[] excludedWords)
        {
            Lucene.Net.Index.IndexReader searchTermReader = this.mSearchTermReader;
            Hashtable returnTable = new Hashtable();
            string field = "todo";
            Lucene.Net.Index.Term term = new Term(field, text);
            Lucene.Net.Index.TermEnum terms = searchTermReader.Terms(term);
            do
            {
                Lucene.Net.Index.Term currentTerm = terms.Term();
                string currentText = currentTerm == null ? null : currentTerm.Text();
                if (currentTerm == null || !currentText.StartsWith(text))
                    break;
                if (currentTerm.Field() != field)
                    break;
                if (!returnTable.ContainsKey(currentText))
                {
                    bool excluded = false;
                    foreach (string excluded1 in excludedWords)
                    {
                        if (excluded1 == currentText)
                        {
                            excluded = true;
                            break;
                        }
                    }
                    if (!excluded)
                        returnTable.Add(currentText, 0);
                }
            }
            while (terms.Next());
            string[] array = new string[returnTable.Keys.Count];
            int i = 0;
            foreach (string text1 in returnTable.Keys)
            {
                array[i] = text1;
                i++;
            }
            return array;
        }

        /// <summary>
        /// Simple holder whose Related list is created empty by the constructor, so it is never
        /// null on a new instance.
        /// </summary>
        public class CubeResult
        {
            public string Field;
            public string Term;
            public ArrayList Related;

            public CubeResult()
            {
                this.Related = new ArrayList();
            }
        }
		#endregion
	}
}
