/*
 * Shows search results as HTML inside an embedded editor and turns clicks on that HTML into
 * application actions, page changes and preview windows. PopulateResults empties the lists, asks
 * the matching model manager for one HTML string per result, with related results right after
 * their parent, and stores each string at the same index as its DxSearchResult. PaintResultPage
 * then writes those strings, a page bar and two counters into element ids created by FillHeader
 * and FillFooter. ProcessHtmlClickEvent reads custom attributes on the clicked anchor to choose
 * what to do. When a shown model is edited or removed, ProcessModelChanged greys its entry through
 * GetDisabledString and marks it so later clicks on it are ignored.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Text;
using System.Collections;
using mshtml;
using onlyconnect;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;



#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    /// <summary>
    /// Summary for SgClSearchResultsPanel.
    /// </summary>
    public class SgClSearchResultsPanel : DxPanel
    {
        #region "Atributos de instancia"

        /// <summary>
        /// HTML fragment for each result as returned by the model managers, replaced by its greyed
        /// version when the model changes. Index i always describes the same result as index i of
        /// mResultsArrayList, since PopulateResults adds to both together and DisableObject only
        /// replaces in place.
        /// </summary>
        protected ArrayList mResultsStringsArrayList;
        /// <summary>
        /// DxSearchResult objects parallel to mResultsStringsArrayList. ModifySearchs scans this
        /// list to find the positions of a changed model, and the click handler uses a
        /// resultpaneluniqueid attribute as an index into it.
        /// </summary>
        protected ArrayList mResultsArrayList;

        /// <summary>
        /// Total number of results reported by the search (aResults.Count). It drives the page
        /// count in GetPageLink and caps how many stored strings PaintResultPage writes.
        /// </summary>
        protected int resultsCount;

        /// <summary>
        /// Static, so one lock is shared by every panel instance: the locked sections of click
        /// handling and model-change handling never run at the same time, even across different
        /// panels.
        /// </summary>
        private static object mUILock = new object();

        /// <summary>
        /// Search duration in milliseconds as reported by the results; GetElementsCount turns it
        /// into seconds.
        /// </summary>
        protected int milliseconds;


        /// <summary>
        /// Results per page; -1 means unset, which the PageResults getter turns into 10 on first
        /// read. It must be positive, because GetPageLink divides by it; it feeds the page count
        /// and the counter, not the selection of stored strings.
        /// </summary>
        protected int mPageResults;

        public int PageResults
        {
            get
            {
                // The sentinel -1 from the constructor is replaced by 10 and stored, so later
                // reads skip this check.
                if (mPageResults == -1)
                    mPageResults = 10;

                return mPageResults;
            }
            set
            {
                mPageResults = value;
            }
        }
        #endregion

        #region "Constantes"
        /// <summary>
        /// Placeholder tokens. The same text as $icofilepath$, $objectname$, $objectdescription$,
        /// $objectpath$ and $objectaction$ appears literally in the FillPreElement and FillAction
        /// templates, so a token changed here has to be changed there as well to stay identical.
        /// </summary>
        public static string SearchItemIdReplaceString
        {
            get
            {
                return "$searchitemid$";
            }
        }
        public static string SortItemReplaceString
        {
            get
            {
                return "$objectsort$";
            }
        }

        public static string SearchItemTypeReplaceString
        {
            get
            {
                return "$searchitemtype$";
            }
        }

        public static string DescriptionEndLineString
        {
            get
            {
                return "$descriptionendline$";
            }
        }

        public static string PagesReplaceString
        {
            get
            {
                return "$pages$";
            }
        }

        public static string IconPathReplaceString
        {
            get
            {
                return "$icofilepath$";
            }
        }

        public static string NameReplaceString
        {
            get
            {
                return "$objectname$";
            }
        }

        public static string ObjectTypeReplaceString
        {
            get
            {
                return "$objecttype$";
            }
        }

        public static string DescriptionReplaceString
        {
            get
            {
                return "$objectdescription$";
            }
        }

        public static string PathReplaceString
        {
            get
            {
                return "$objectpath$";
            }
        }

        public static string ActionNameReplaceString
        {
            get
            {
                return "$objectaction$";
            }
        }

        /// <summary>
        /// Element ids written into the results skeleton by FillHeader and FillFooter and looked up
        /// by PaintResultPage: one container for the result entries, plus a page-link span and a
        /// counter cell above the results and the same pair below. Only the page loaded by
        /// ClearResults(true) contains them.
        /// </summary>
        private static string HtmlMainID
        {
            get
            {
                return "mainbody";
            }
        }

        private static string HtmlTopResultPagesID
        {
            get
            {
                return "sdTop";
            }
        }

        private static string HtmlBottomResultPagesID
        {
            get
            {
                return "sdBottom";
            }
        }

        private static string HtmlTopResultsCountID
        {
            get
            {
                return "rcTop";
            }
        }

        private static string HtmlBottomResultsCountID
        {
            get
            {
                return "rcBottom";
            }
        }


        #endregion
        #region "Instance attributes"
        /// <summary>
        /// Embedded HTML editor that displays every page of this panel. Each LoadDocument call
        /// replaces its whole document, and all DOM reads and writes in this class go through its
        /// Document.
        /// </summary>
        private HtmlEditor mHtmlEditor;





        private bool mLoadedTemplate;




        

        /// <summary>
        /// Page last painted, counted from 1. A value of 0 means nothing has been painted since the
        /// last ClearResults or SetWaiting, and RepaintResults treats it as page 1.
        /// </summary>
        protected int mActualPage;
        /// <summary>
        /// Number of stored strings written by the last PaintResultPage call that produced output.
        /// </summary>
        protected int mResultsDisplayedCount;



        #endregion
        #region "Constructor"

        /// <summary>
        /// Creates the panel: an HTML view of the results whose links run the models' actions.
        /// </summary>
        public SgClSearchResultsPanel(DxForm aContainerForm) : base(aContainerForm)
        {
            // Both lists are created before ClearResults below runs, and ClearResults clears them
            // only when they are not null.
            mResultsStringsArrayList = new ArrayList();
            mResultsArrayList = new ArrayList();
            mPageResults = -1;
            mHtmlEditor = new HtmlEditor();
            mHtmlEditor.Dock = DockStyle.Fill;
            // Added through AddControl, so the editor is inserted on the thread that owns the
            // panel.
            AddControl(mHtmlEditor);
            ((HTMLDocumentEvents2_Event)mHtmlEditor.Document).onclick += new HTMLDocumentEvents2_onclickEventHandler(ProcessHtmlClickEvent);
            // The click handler is attached first. ClearResults then loads the initial empty page
            // and waits until it has a body. Only after that does the panel start receiving
            // model-change events, whose handling reads both the document and the result lists.
            ClearResults();
            LoadModelUpdateEvents();
        }

        #endregion
        #region "LoadModelUpdateEvents"

        /// <summary>
        /// Subscribes ProcessModelChanged to both the ModelRemoved and the ModelEdited event of
        /// each of the twelve model managers reached through SgMainModel.MainModel. Dispose removes
        /// exactly the same 24 handlers, so a manager added here must also be added there.
        /// Otherwise the long-lived manager keeps a reference to the panel and goes on calling its
        /// handler after disposal.
        /// </summary>
        protected void LoadModelUpdateEvents()
        {
            SgMainModel.MainModel.CubeModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataMartModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataSourceModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.JobModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportBookModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.RepositoryModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.TaskModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolFileModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserRoleModelManager.ModelRemoved += new DxModelUpdateEventHandler(ProcessModelChanged);

            SgMainModel.MainModel.CubeModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataMartModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataSourceModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.JobModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportBookModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.RepositoryModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.TaskModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolFileModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserRoleModelManager.ModelEdited += new DxModelUpdateEventHandler(ProcessModelChanged);
        }


        #endregion
        #region "Métodos"

        /// <summary>
        /// Shows the waiting page and forgets the current page, but leaves the stored result lists
        /// as they are; the next PopulateResults clears them anyway.
        /// </summary>
        public void SetWaiting()
        {
            mActualPage = 0;
            
            mHtmlEditor.LoadDocument(GetUnicodeString(FillWaitingHeader() + "\n" + FillWaitingFooter()));

            // Pumps the message loop until the new document has a body, so callers can touch the
            // DOM as soon as this returns. The caller is blocked until then.
            while ((((DispHTMLDocument)mHtmlEditor.Document).body == null))
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Limpia los resultados que pertenezcan a una busqueda previa o 
        /// los resultados mostrados previamente.
        /// </summary>
        public void ClearResults()
        {
            this.ClearResults(false);
        }

        /// <summary>
        /// Limpia los resultados que pertenezcan a una busqueda previa o los resultados mostrados previamente.
        /// </summary>
        /// <param name="aForResults">Indica que estamos tratando de mostrar los resultados y que no estamos contando con los </param>
        public void ClearResults(bool aForResults)
        {
            // Every load resets the page to 0, so the next RepaintResults starts at page 1 unless
            // PopulateResults restores a cached page.
            mActualPage = 0;

            if (mResultsStringsArrayList != null)
            {
                mResultsStringsArrayList.Clear();
                mResultsArrayList.Clear();
            }
            // With aForResults false the loaded page has no element ids at all. Only the true
            // branch loads the skeleton whose main container, page-link and counter ids
            // PaintResultPage needs.
            if (!aForResults)
            {
                mHtmlEditor.LoadDocument(GetUnicodeString(FillEmptyHeader() + "\n" + FillEmptyFooter()));
            }
            else
            {
                mHtmlEditor.LoadDocument(GetUnicodeString(FillHeader() + "\n" + FillFooter()));
            }
           
            // Same wait as in SetWaiting: PopulateResults reads the document right after this
            // returns.
            while ((((DispHTMLDocument)mHtmlEditor.Document).body == null))
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Muestra los resultados encontrados en la busqueda. Borra los resultados previos 
        /// para mostrar los resultados nuevos.
        /// </summary>
        /// <param name="aResults"></param>
        public void PopulateResults(DxSearchResults2 aResults)
        {
            this.PopulateResults(aResults, false);
        }

        /// <summary>
        /// Muestra los resultados encontrados en la busqueda y llena el
        /// <param name="aClearPrevious">Indica si se debe borrar los resultados previos
        /// </param></summary>
        /// <param name="aResults"></param>
        public void PopulateResults(DxSearchResults2 aResults, bool aClearPrevious)
        {
            // Starts from a freshly loaded results skeleton and empty lists, so each call replaces
            // all earlier results.
            this.ClearResults(true);
            this.resultsCount = aResults.Count;
            this.milliseconds = aResults.Milliseconds;

            HTMLDocumentClass doc = (HTMLDocumentClass)mHtmlEditor.Document;

            IHTMLElement mainElement = doc.getElementById(HtmlMainID);


            ICollection keys = aResults.GetModelTypeKeys();

            // Results are grouped by model-type key. Keys with no matching model manager, and
            // types whose result list is null, add nothing. The order of the keys and of each list
            // decides both the order on screen and the indexes in the two lists.
            foreach (string key in aResults.GetModelTypeKeys())
            {
                SgClModelManager aModelManager = GetRightModelManager(key);
                if (aModelManager != null)
                {
                    DxXmlSerializableArrayList thisTypeArray = aResults.GetResultsListByModelKey(key.ToString());
                    if (thisTypeArray != null)
                    {
                        for (int j = 0; j < thisTypeArray.Count; j++)
                        {
                            DxSearchResult aSearchResult = (DxSearchResult)thisTypeArray[j];

                            // The current count is the index this entry takes in both lists, so
                            // the manager can build HTML that refers back to it. For example, with
                            // 3 entries already stored the next result gets index 3, and its
                            // related results below take indexes 4, 5 and so on.
                            string addResult = aModelManager.GetResult(aSearchResult, mResultsArrayList.Count);

                            mResultsStringsArrayList.Add(addResult);
                            mResultsArrayList.Add(aSearchResult);

                            //now manage related results

                            if (aSearchResult.HasRelatedResults)
                            {
                                // Each related result is appended directly after its parent and
                                // rendered by the manager of its own ResultType, so a parent with
                                // two related results occupies three consecutive indexes. Related
                                // results whose type has no manager are left out.
                                foreach (DxSearchResult relatedResult in aSearchResult.RelatedResultsList)
                                {
                                    SgClModelManager relatedModelManager = GetRightModelManager(relatedResult.ResultType);
                                    if (relatedModelManager != null)
                                    {
                                        addResult = relatedModelManager.GetResult(relatedResult, mResultsArrayList.Count);

                                        mResultsStringsArrayList.Add(addResult);
                                        mResultsArrayList.Add(relatedResult);
                                    }
                                }
                            }
                        }
                    }

                    // This runs once per key that has a manager and has produced stored strings,
                    // so the page is repainted after each type is added. The first repaint uses
                    // the cached page if a page link asked for one, otherwise page 1. Clearing
                    // fromSearch makes later repaints in the same call reuse mActualPage, which
                    // PaintResultPage has just set to that same page.
                    if (mResultsStringsArrayList.Count > 0)
                    {
                        if (this.fromSearch)
                        {
                            mActualPage = this.cachedPage;
                        }

                        RepaintResults();
                        fromSearch = false;
                    }
                }

                
            }
        }
        /// <summary>
        /// Paints the current page, or page 1 when nothing has been painted since the last reset.
        /// </summary>
        protected void RepaintResults()
        {
            if (this.mActualPage == 0)
            {
                PaintResultPage(1);
            }
            else
            {
                PaintResultPage(this.mActualPage);
            }
        }
        
        /// <summary>
        /// Maps a result type string to its model manager. The string is first read as a
        /// SgSearchItemType name, matching case. If that throws, for example for a full type name
        /// or null, it is compared with the full type names of the twelve model classes. Anything
        /// that matches neither, including an enum value with no case below, gives null, which
        /// PopulateResults checks before use.
        /// </summary>
        protected SgClModelManager GetRightModelManager(string aType)
        {
            try
            {
                SgSearchItemType ModelType = (SgSearchItemType)Enum.Parse(typeof(SgSearchItemType), aType, false);

                switch (ModelType)
                {
                    case SgSearchItemType.ReportBook:
                        return (SgClModelManager)SgMainModel.MainModel.ReportBookModelManager;
                    case SgSearchItemType.Report:
                        return (SgClModelManager)SgMainModel.MainModel.ReportModelManager;
                    case SgSearchItemType.Cube:
                        return (SgClModelManager)SgMainModel.MainModel.CubeModelManager;
                    case SgSearchItemType.DataMart:
                        return (SgClModelManager)SgMainModel.MainModel.DataMartModelManager;
                    case SgSearchItemType.DataSource:
                        return (SgClModelManager)SgMainModel.MainModel.DataSourceModelManager;
                    case SgSearchItemType.Job:
                        return (SgClModelManager)SgMainModel.MainModel.JobModelManager;
                    case SgSearchItemType.Repository:
                        return (SgClModelManager)SgMainModel.MainModel.RepositoryModelManager;
                    case SgSearchItemType.Task:
                        return (SgClModelManager)SgMainModel.MainModel.TaskModelManager;
                    case SgSearchItemType.Tool:
                        return (SgClModelManager)SgMainModel.MainModel.ToolModelManager;
                    case SgSearchItemType.ToolFile:
                        return (SgClModelManager)SgMainModel.MainModel.ToolFileModelManager;
                    case SgSearchItemType.User:
                        return (SgClModelManager)SgMainModel.MainModel.UserModelManager;
                    case SgSearchItemType.UserRole:
                        return (SgClModelManager)SgMainModel.MainModel.UserRoleModelManager;
 
                }
            }
            catch (Exception)
            {
                // Type.ToString returns the namespace-qualified name, so this fallback only
                // matches strings that carry the full name of the model class, not its short name.
                if (aType == typeof(SgReportBookModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.ReportBookModelManager;

                }
                if (aType == typeof(SgReportModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.ReportModelManager;

                }
                if (aType == typeof(SgCubeModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.CubeModelManager;

                }
                if (aType == typeof(SgDataMartModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.DataMartModelManager;

                }
                if (aType == typeof(SgDataSourceModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.DataSourceModelManager;

                }
                if (aType == typeof(SgJobModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.JobModelManager;

                }
                if (aType == typeof(SgRepositoryModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.RepositoryModelManager;

                }
                if (aType == typeof(SgTaskModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.TaskModelManager;

                }
                if (aType == typeof(SgToolModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.ToolModelManager;

                }
                if (aType == typeof(SgToolFileModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.ToolFileModelManager;

                }
                if (aType == typeof(SgUserModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.UserModelManager;

                }
                if (aType == typeof(SgUserRoleModel).ToString())
                {
                    return (SgClModelManager)SgMainModel.MainModel.UserRoleModelManager;

                }
                
            }

            return null;
        }

        /// <summary>
        /// Gets the main model
        /// </summary>
        protected SgClMainModel MainModel
        {
            get
            {
                // Casts the application's main model to the client type; the rest of this class
                // reaches the managers through SgMainModel.MainModel instead.
                return (SgClMainModel)SgClApplication.Application.MainModel;
            }
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Always returns true
        /// </summary>
        public bool Waiting
        {
            get
            {
                return (true);
            }
            set
            {
            }
        }


        /// <summary>
        /// Adds a control
        /// </summary>
        /// <param name="aHtmlEditor"></param>
        public void AddControl(Control aHtmlEditor)
        {
            // Control.Invoke is synchronous, so when called from another thread this still returns
            // only after the control has been added on the panel's own thread.
            if (InvokeRequired)
            {
                AddControlInvoker invoker = new AddControlInvoker(ProcessAddControl);
                Invoke(invoker, new object[] { aHtmlEditor });
            }
            else
            {
                ProcessAddControl(aHtmlEditor);
            }
        }
        #endregion
        
        #region "Delegates"

        /// <summary>
        /// These signatures match ProcessAddControl and ProcessChangeUISearchElement, which are run
        /// through Invoke when the caller is on another thread.
        /// </summary>
        private delegate void AddControlInvoker(Control aControl);

        protected delegate void ChangeUISearchElementInvoker(string aResultString, int aSearchItemID, string aSearchItemType);


        #endregion
        #region "Impl"
        /// <summary>
        /// Does the actual addition of a control (delegate invoked)
        /// </summary>
        /// <param name="aHtmlEditor"></param>
        protected void ProcessAddControl(Control aHtmlEditor)
        {
            Controls.Add(aHtmlEditor);
        }

        /// <summary>
        /// Opens the results skeleton: styles, the top bar with its page-link span and counter
        /// cell, and an unclosed DIV with HtmlMainID that receives the results. It is only valid
        /// when followed by FillFooter, which closes that DIV and the page. The counters show
        /// placeholder text until PaintResultPage writes real values.
        /// </summary>
        private string FillHeader()
        {
            string html = "\r\n<HTML>\r\n\t<HEAD>\r\n\t\t<TITLE></TITLE>\r\n\t\t<META http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\">\r\n\t\t<STYLE>\r\n\t\t\tBODY { FONT-FAMILY: arial,sans-serif }\r\n\t\t\tDIV { COLOR: #000 }\r\n\t\t\tA { COLOR: #00c }\r\n\t\t\tTD { COLOR: #000 }"
            + "\r\n\t\t\t.f { font-size: small;font-family: arial,sans-serif;line-height: 1.2;color:#36C;font-weight: normal;}"
            + "\r\n\t\t\t.g { MARGIN: 1em 0px }\r\n\t\t\t.g2 { MARGIN: 1em 0px; PADDING-LEFT: 2em }"
            + "\r\n\t\t\t.r { FONT-WEIGHT: normal; MARGIN: 0px; WIDTH: 50em; PADDING-LEFT: 0em; FONT-SIZE: 1em }\r\n\t\t\t.ln2 {color:#676767}"
            + "\r\n\t\t\t.j { WIDTH: 50em; PADDING-LEFT: 0em }\r\n\t\t\t.a { COLOR: green }"
            + "\r\n\t\t\tA.fl { COLOR: #77c }"
            + "\r\n\t\t\t.t{background:#d5dff3;color:#000;padding:5px 1px 4px}\r\n\t\t\t.bt{border-top:1px solid #36c}"
            + "\r\n\t\t\t.myown{FONT-SIZE: -1em}"
            + "\r\n\t\t\t.lim { color:#99522e }"
            + "\r\n\t\t</STYLE>\r\n\t</HEAD>\r\n  <BODY bgColor=\"#ffffff\" topMargin=\"3\" marginheight=\"3\">"
            + "\r\n      <table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" class=\"t bt\" ID=\"Table3\">"
            + "\r\n      \t<tr>"
            + "\r\n      \t\t<td nowrap><span id=\"" + HtmlTopResultPagesID + "\"></span></td>"
            + "\r\n      \t\t<td align=\"right\" nowrap id=\"" + HtmlTopResultsCountID + "\"><font size=\"-1\">Sin resultados</font></td>"
            + "\r\n      \t</tr>"
            + "\r\n      </table>"
            + "\r\n      <DIV id=\"" + HtmlMainID + "\">\r\n\t\t\t";
            return html;
        }

        /// <summary>
        /// Closes the results container opened by FillHeader and adds the bottom bar. Its page-link
        /// span and counter cell have ids that differ from the top ones, so PaintResultPage can
        /// fill both bars separately.
        /// </summary>
        private string FillFooter()
        {
            string html = "\r\n      </DIV>"
                       + "\r\n      <table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" class=\"t bt\" ID=\"Table3\">"
                        + "\r\n      \t<tr>"
                         + "\r\n      \t\t<td nowrap><span id=\"" + HtmlBottomResultPagesID + "\"></span></td>"
                          + "\r\n      \t\t<td align=\"right\" nowrap id=\"" + HtmlBottomResultsCountID + "\"><font size=\"-1\">Sin resultados</font></td>"
                           + "\r\n      \t</tr>"
                            + "\r\n      </table>"
                       + "\r\n  </BODY>\r\n</HTML>\r\n\t\t\t";
            return html;
        }

        /// <summary>
        /// Minimal page without ids, used by ClearResults(false); PaintResultPage cannot write into
        /// it.
        /// </summary>
        private string FillEmptyHeader()
        {
            string html = "\r\n<HTML>\r\n\t<HEAD>\r\n\t</HEAD>\r\n  <BODY bgColor=\"#ffffff\" topMargin=\"3\" marginheight=\"3\">\r\n\t\t\t";
            return html;
        }

        private string FillEmptyFooter()
        {
            string html = "\r\n  </BODY>\r\n</HTML>\r\n\t\t\t";
            return html;
        }

        private string FillWaitingHeader()
        {
            string html = "\r\n<HTML>\r\n\t<HEAD>\r\n\t\t<style>"
            + "\r\n\t\tbody { background: url(\"file:///" + SgClApplication.Application.ConfigurationReader["ImagesPath"] + "/Busqueda.gif\") 50% 50% no-repeat; }"
            + "\r\n\t\t</style>\r\n\t</HEAD>\r\n  <BODY bgColor=\"#ffffff\" topMargin=\"3\" marginheight=\"3\">\r\n\t\t\t";
            return html;
        }

        private string FillWaitingFooter()
        {
            return FillEmptyFooter();
        }

        /// <summary>
        /// Writes stored results, the page links and the two counters into the skeleton for page
        /// aPage, counted from 1. It needs the page loaded by ClearResults(true), because it looks
        /// up the ids from FillHeader and FillFooter. Page 0 is ignored and leaves mActualPage
        /// unchanged.
        /// </summary>
        protected void PaintResultPage(int aPage)
        {
            if (aPage == 0)
            {
                return;
            }

            HTMLDocumentClass doc = (HTMLDocumentClass)mHtmlEditor.Document;

            IHTMLElement mainElement = doc.getElementById(HtmlMainID);
            IHTMLElement topPagesSectorElement = doc.getElementById(HtmlTopResultPagesID);
            IHTMLElement bottomPagesSectorElement = doc.getElementById(HtmlBottomResultPagesID);
            IHTMLElement topElementsCountElement = doc.getElementById(HtmlTopResultsCountID);
            IHTMLElement bottomElementsCountElement = doc.getElementById(HtmlBottomResultsCountID);

            string allresults = "";

            string pageLinks = this.GetPageLink(aPage);

            int maximun = 0;
            int minimun = 0;
            int totalResults = resultsCount;
            // The upper bound is the number of stored strings, lowered to resultsCount when the
            // search reported fewer results.
            maximun = mResultsStringsArrayList.Count;
            minimun = 1;

            if (totalResults < maximun)
            {
                maximun = totalResults;
            }
            // Concatenates the stored strings from index 0 up to maximun, whatever aPage is; aPage
            // only changes the numbers in the counter and the page links.
            for (int i = minimun - 1; i < maximun; i++)
            {
                allresults += (string)mResultsStringsArrayList[i];
            }

            // Counter range: with PageResults 10, aPage 3, 10 strings written and 47 results in
            // total, this gives 21 to 30 of 47.
            string elementsCount = this.GetElementsCount(this.PageResults * (aPage - 1) + 1, this.PageResults * (aPage - 1) + maximun, totalResults);

            // When there is nothing to write, the previous DOM content stays as it is, but
            // mActualPage is still set to aPage below.
            if (allresults.Length > 0)
            {
                mainElement.innerHTML = allresults;
                topElementsCountElement.innerHTML = elementsCount;
                bottomElementsCountElement.innerHTML = elementsCount;
                topPagesSectorElement.innerHTML = "&nbsp;" + pageLinks + "&nbsp;";
                bottomPagesSectorElement.innerHTML = "&nbsp;" + pageLinks + "&nbsp;";
                mResultsDisplayedCount = maximun;
            }
            mActualPage = aPage;
        }

        /// <summary>
        /// Formats the counter text. For example, 1234 milliseconds shows as 1.234 seconds after
        /// rounding to three decimals, with the decimal separator of the current culture.
        /// </summary>
        protected string GetElementsCount(int aBottom, int aTop, int aTotal)
        {
            double seconds = (double)this.milliseconds / 1000;
            return "<font size=\"-1\">Resultados <b>" + aBottom + "</b> - <b>" + aTop + "</b> de <b>" + aTotal + "</b> en " + Math.Round(seconds, 3) + " segs.</font>";
        }
        /// <summary>
        /// Builds the page bar: up to mPagesStarEndPages links at each end, up to
        /// mPagesBeforeAfterPage links on each side of the current page, the current page in bold,
        /// and ',&amp;nbsp;...' where pages are skipped. For example, with the end size 1 and the
        /// side size 2, page 7 of 12 gives 1, ..., 5, 6, 7, 8, 9, ..., 12.
        /// </summary>
        protected string GetPageLink(int aPage)
        {

            bool showFirstPages = false;
            int firstPagesShow = 0;
            bool showFirstCut = false;
            bool showBeforePages = false;
            int beforePagesToShow = 0;
            bool showAfterPages = false;
            int afterPagesToShow = 0;
            bool showAfterCut = false;
            bool showLastPages = false;
            int lastPagesShow = 0;

            // Ceiling division: 47 results at 10 per page give 5 pages, 40 give 4, and 0 results
            // give 0.
            int totalPages = (resultsCount % PageResults) != 0 ? (resultsCount / PageResults) + 1 : resultsCount / PageResults;

            // Left side. If more than mPagesBeforeAfterPage pages come before aPage, only that
            // many are shown right before it and the earlier ones fall to the start block.
            // Otherwise all earlier pages are shown.
            if (aPage > 1)
            {
                showBeforePages = true;

                if ((aPage - mPagesBeforeAfterPage) > 1)
                {
                    beforePagesToShow = mPagesBeforeAfterPage;

                    // A cut mark is needed only when more pages lie before the window than the
                    // start block and the window can show together. With side size 2 and end size
                    // 1, page 4 gives 3 > 3, which is false, so 1, 2, 3, 4 appear without a gap.
                    if ((aPage - 1) > (mPagesBeforeAfterPage + mPagesStarEndPages))
                    {
                        showFirstCut = true;
                    }

                    // startValue counts the pages before the window: page 7 with side size 2
                    // leaves pages 1 to 4, so 4. The start block shows at most mPagesStarEndPages
                    // of them, beginning at page 1.
                    int startValue = aPage - mPagesBeforeAfterPage - 1;

                    if (startValue > 0)
                    {
                        showFirstPages = true;
                        if (startValue >= mPagesStarEndPages)
                        {
                            firstPagesShow = mPagesStarEndPages;
                        }
                        else
                        {
                            firstPagesShow = startValue;
                        }

                    }
                }
                else
                {
                    beforePagesToShow = aPage - 1;
                }

            }

            // endValue counts aPage and every page after it, so page 7 of 12 gives 6. The right
            // side mirrors the left: a window after aPage, an end block ending at totalPages, and
            // a cut mark between them when pages are skipped.
            int endValue = totalPages + 1 - aPage;

            if (endValue > 1)
            {
                showAfterPages = true;

                if ((endValue - mPagesBeforeAfterPage) > 1)
                {
                    afterPagesToShow = mPagesBeforeAfterPage;

                    if ((endValue - 1) > (mPagesBeforeAfterPage + mPagesStarEndPages))
                    {
                        showAfterCut = true;
                    }
                    int internalEndValue = endValue - mPagesBeforeAfterPage - 1;

                    if (internalEndValue > 0)
                    {
                        showLastPages = true;
                        if (internalEndValue >= mPagesStarEndPages)
                        {
                            lastPagesShow = mPagesStarEndPages;
                        }
                        else
                        {
                            lastPagesShow = internalEndValue;
                        }

                    }
                }
                else
                {
                    afterPagesToShow = endValue - 1;
                }

            }

            // The pieces are joined in screen order. The shared first flag makes GetSimpleResult
            // put ',&nbsp;' before every entry except the first, while the cut marks bring their
            // own leading separator.
            string html = "";
            bool first = true;
            if (showFirstPages)
            {
                for (int iterator = 1; iterator <= firstPagesShow; iterator++)
                {
                    html += this.GetSimpleResult(ref first, true, iterator);
                }
            }
            if (showFirstCut)
            {
                html += ",&nbsp;...";
            }
            if (showBeforePages)
            {
                for (int iterator = aPage - beforePagesToShow; iterator < aPage; iterator++)
                {
                    html += this.GetSimpleResult(ref first, true, iterator);
                }
            }
            // The current page is always emitted, even when totalPages is 0, in bold and without a
            // repaintresults attribute, so it never triggers a page change.
            html += this.GetSimpleResult(ref first, false, aPage);
            if (showAfterPages)
            {

                for (int iterator = aPage + 1; iterator <= (aPage + afterPagesToShow); iterator++)
                {
                    html += this.GetSimpleResult(ref first, true, iterator);
                }
            }
            if (showAfterCut)
            {
                html += ",&nbsp;...";
            }
            if (showLastPages)
            {
                for (int iterator = totalPages - lastPagesShow + 1; iterator <= totalPages; iterator++)
                {
                    html += this.GetSimpleResult(ref first, true, iterator);
                }
            }


            return html;
        }
        /// <summary>
        /// Renders one entry of the page bar and clears aIsFirst through ref, so only the first
        /// entry of a bar comes without the leading ',&amp;nbsp;'.
        /// </summary>
        private string GetSimpleResult(ref bool aIsFirst, bool aIsLink, int aPage)
        {
            string html = "";
            if (aIsFirst)
            {
                aIsFirst = false;
            }
            else
            {
                html += ",&nbsp;";
            }

            if (aIsLink)
            {
                // The repaintresults attribute carries the page number that ProcessHtmlClickEvent
                // reads back when the link is clicked. The anchor has no href, so that handler is
                // the only thing that acts on the click.
                html += "<font size=\"-1\"><A style=\"font-size: x-small; text-decoration: underline; cursor: hand\" repaintresults=\"" + aPage + "\">" + aPage + "</A></font>";
            }
            else
            {
                html += "<font size=\"-1\"><A style=\"font-size: small\"><B>" + aPage + "</B></A></font>";
            }
            return html;
        }
        /// <summary>
        /// Returns the text with the byte-order-mark character in front; the StringBuilder only
        /// copies the string. Every LoadDocument call in this class passes its HTML through here.
        /// </summary>
        protected string GetUnicodeString(string aString)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(aString);
            string value = builder.ToString();

            // Encoding.Unicode's preamble is the two-byte little-endian mark, which decodes to the
            // single character U+FEFF.
            byte[] preamble = Encoding.Unicode.GetPreamble();
            string strPreamble = Encoding.Unicode.GetString(preamble, 0, preamble.Length);
            value = strPreamble + value;

            return value;
        }


        /// <summary>
        /// Template for one result entry, with placeholder tokens matching the public ReplaceString
        /// properties. It opens a DIV, a table cell and a NOBR that FillPosElement closes, so the
        /// two must be used as a pair, with any actions placed between them.
        /// </summary>
        private  string FillPreElement()
        {
            string html = "\r\n<DIV class=\"g\">\r\n<H2 class=\"r\"><IMG alt=\"\" src=\"file:///$icofilepath$\">&nbsp;\r\n"
                        + "<A style=\"text-decoration: underline\" class=\"l\" onmousedown=\"\">$objectname$</A></H2>\r\n"
                        + "<TABLE cellSpacing=\"0\" cellPadding=\"0\" border=\"0\" ID=\"Table6\"><TBODY><TR><TD class=\"j\">\r\n"
                        + " <FONT size=\"-1\">$objectdescription$\r\n <BR>\r\n <SPAN class=\"a\">$objectpath$</SPAN> - \r\n <NOBR>\r\n\t\t\t";
            return html;
        }

        private  string FillPosElement()
        {
            string html = "\r\n </NOBR>\r\n </FONT>\r\n</TD></TR></TBODY></TABLE>\r\n</DIV>\r\n\t\t\t";
            return html;
        }

        /// <summary>
        /// One action link whose text is the $objectaction$ token; FillActionSeparator goes between
        /// consecutive actions.
        /// </summary>
        private  string FillAction()
        {
            string html = "\r\n <A class=\"fl\" href=\"\">$objectaction$</A>\r\n\t\t\t";
            return html;
        }

        private  string FillActionSeparator()
        {
            string html = "\r\n - \r\n\t\t\t";
            return html;
        }

        /// <summary>
        /// Builds a backslash-separated location for a cube from the folders of its data mart,
        /// ending with the data mart name; the cube's own name is not part of it. For example, data
        /// mart Sales in folder Q1 inside top-level folder Reports gives Reports\Q1\Sales, and a
        /// data mart with FolderID 0 gives just Sales.
        /// </summary>
        protected string GetCubeObjectPath(int aID)
        {
            string aPath = "";

            SgCubeModel cubeModel = (SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(aID);
            SgDataMartModel dataMartModel = (SgDataMartModel)SgMainModel.MainModel.DataMartModelManager.GetModelByID(cubeModel.DataMartID);

            aPath = dataMartModel.Name;

            int parentFolderID = dataMartModel.FolderID;

            // Folder ID 0 marks the top level and ends the walk; each step puts the current
            // folder's name in front of the path.
            while (parentFolderID != 0)
            {
                SgFolderModel folderModel = (SgFolderModel)SgMainModel.MainModel.FolderModelManager.GetModelByID(parentFolderID);
                aPath = folderModel.Name + "\\" + aPath;

                if (folderModel.ParentFolderID == 0)
                {
                    break;
                }

                parentFolderID = folderModel.ParentFolderID;
            }


            return aPath;
        }

        /// <summary>
        /// Be able to show the result of the search clicked.
        /// </summary>
        /// <param name="pEvtObj"></param>
        /// <returns></returns>
        private bool ProcessHtmlClickEvent(mshtml.IHTMLEventObj pEvtObj)
        {

            // Runs on every click in the document. The shared lock keeps this from running
            // together with ProcessModelChanged, so a model change cannot grey results while a
            // click is being handled. Errors go to the application log instead of being raised to
            // the browser.
            lock (mUILock)
            {
                // A click counts when it lands on an anchor or on a direct child of one, such as
                // the bold number inside the current-page link. Other clicks are ignored.
                if (pEvtObj.srcElement is IHTMLAnchorElement || (pEvtObj.srcElement.parentElement != null && pEvtObj.srcElement.parentElement is IHTMLAnchorElement))
                {
                    try
                    {
                        HTMLAnchorElementClass anchorElement = null;
                        if (pEvtObj.srcElement is IHTMLAnchorElement)
                        {
                            anchorElement = (HTMLAnchorElementClass)pEvtObj.srcElement;
                        }
                        else
                        {
                            anchorElement = (HTMLAnchorElementClass)pEvtObj.srcElement.parentElement;
                        }

                        // Anchors that GetDisabledString marked with disableEvent belong to
                        // results whose model changed; any value of this attribute stops the click
                        // here.
                        object dE = anchorElement.getAttribute("disableEvent", 0);

                        string disableEvent = (dE is DBNull || dE == null) ? null : dE.ToString();

                        if (disableEvent != null)
                        {
                            return false;
                        }

                        object sIT = anchorElement.getAttribute("searchitemtype", 0);

                        string searchItemType = (sIT is DBNull) ? null : sIT.ToString();

                        object sIId = anchorElement.getAttribute("searchitemid", 0);

                        string searchItemID = (sIId is DBNull) ? null : sIId.ToString();
                        
                        object sIAN = anchorElement.getAttribute("searchitemactionname", 0);

                        string searchItemActionName = (sIAN is DBNull) ? null : sIAN.ToString();

                        // Three kinds of link are tried in order: an action link (searchitemtype,
                        // searchitemid, searchitemactionname), a page link (repaintresults) and a
                        // preview link (resultpaneluniqueid). An anchor with a non-empty
                        // searchitemtype never reaches the other two checks.
                        if (searchItemType != null && searchItemType != "")
                        {
                            SgModelUIInfo modelInfo = null;
                            // Here the type name is parsed ignoring case, unlike in
                            // GetRightModelManager. An unknown name throws, and the outer catch
                            // writes it to the log.
                            modelInfo = SgClModelUITools.ModelUITools.GetModelUIInfo((SgSearchItemType)Enum.Parse(typeof(SgSearchItemType), searchItemType, true));

                            // The action runs only when searchitemactionname equals one of the
                            // type's action names exactly; with no match nothing happens.
                            for (int i = 0; i < modelInfo.ActionNames.Count; i++)
                            {
                                string actionName = (string)modelInfo.ActionNames[i];
                                if (actionName == searchItemActionName)
                                {
                                    IDxAction action = modelInfo.GetActionByName(actionName);

                                    if (action == null)
                                    {
                                        // A name that is listed but yields no action object is
                                        // reported to the user as missing permission.
                                        MessageBox.Show(mContainerForm, "No puede ejecutar la acción\npor insuficientes permisos", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }

                                    // The model is looked up by the numeric searchitemid through
                                    // the manager of the type's search descriptor. It is then
                                    // passed to the action, with this panel as the source.
                                    action.Execute(this, modelInfo.SearchUIDesrcriptor.ModelManager.GetModelByID(int.Parse(searchItemID)));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Page links. The number is remembered before the search tab page is
                            // asked to change page, so that the next PopulateResults paints this
                            // page instead of the page 1 that ClearResults would otherwise reset
                            // to.
                            object repaintresults = anchorElement.getAttribute("repaintresults", 0);
                            string StrRepaintResults = (repaintresults is DBNull) ? null : repaintresults.ToString();

                            if (StrRepaintResults != null && StrRepaintResults != "")
                            {
                                try
                                {
                                    int page = int.Parse(StrRepaintResults);

                                    this.cachedPage = page;
                                    this.fromSearch = true;
                                    SgClSearchIDETabPage.SearchIDETabPage.ChangeResultsPage(page);

                                }
                                catch (Exception e)
                                {
                                    SgClApplication.Application.Log.Write(this, "" + e, DxLogLevel.Error);
                                }
                                return false;
                            }


                            object resultPanelUniqueID = anchorElement.getAttribute("resultpaneluniqueid", 0);
                            string StrResultPanelUniqueID = (resultPanelUniqueID is DBNull) ? null : resultPanelUniqueID.ToString();

                            if (StrResultPanelUniqueID != null && StrResultPanelUniqueID != "")
                            {
                                try
                                {
                                    int resultsPanelIndex = int.Parse(StrResultPanelUniqueID);

                                    // The index is the position stored when PopulateResults added
                                    // the result, and values at or past the end are ignored. The
                                    // previews come from the manager of the result's own type.
                                    if (mResultsArrayList.Count > resultsPanelIndex)
                                    {
                                        DxSearchResult result = (DxSearchResult)mResultsArrayList[resultsPanelIndex];

                                        string previewsString = GetRightModelManager(result.ResultType).GetCompleteResultPreviews(result);

                                        if (previewsString != null && previewsString.Length > 0)
                                        {

                                            SgClSearchPreviewsForm previewsForm = new SgClSearchPreviewsForm(previewsString, pEvtObj.screenX, pEvtObj.screenY);
                                            previewsForm.Show();
                                            // Places the preview above the click point when it
                                            // fits on screen, otherwise with its top at the click,
                                            // and puts its right edge at the click's X. For
                                            // example, a 200-pixel-high form clicked at screenY
                                            // 500 gets Top 300, and at screenY 150 it gets Top
                                            // 150.
                                            previewsForm.Top = (pEvtObj.screenY - previewsForm.Height > 0) ? pEvtObj.screenY - previewsForm.Height : pEvtObj.screenY;
                                            previewsForm.Left = pEvtObj.screenX - previewsForm.Width;

                                        }



                                    }
                                }
                                catch (Exception e)
                                {
                                    SgClApplication.Application.Log.Write(this, "Error showing related results\n" + e, DxLogLevel.Error);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        SgClApplication.Application.Log.Write(this, "" + e, DxLogLevel.Error);
                    }
                }
                // Returning false from an MSHTML onclick handler cancels the default action, so
                // anchors with an href do not navigate the editor away from the results.
                return false;
            }

        }

        /// <summary>
        /// Modifies the search repport.
        /// </summary>
        /// <param name="aSource"></param>
        /// <param name="aEventArgs"></param>
        private void ProcessModelChanged(object aSource, DxModelUpdatedEventArgs aEventArgs)
        {
            // When the event is raised off the panel's thread, the same method is re-entered on
            // that thread through the synchronous Invoke, and this call returns. The lock and the
            // DOM work below therefore always run on the panel's thread. The event source must be
            // a SgClModelManager, and only Deleted and Edited updates have any effect.
            if (InvokeRequired)
            {
                Invoke(new DxModelUpdateEventHandler(ProcessModelChanged), new object[] { aSource, aEventArgs });
                return;
            }
            lock (mUILock)
            {
                SgClModelManager sender = (SgClModelManager)aSource;

                int aActiveID = aEventArgs.Model.ID;

                // The match uses the model's ID and the manager's search-type string, the same
                // pair that ModifySearchs compares against each stored result.
                if (aEventArgs.ModelUpdateType == DxModelUpdateType.Deleted || aEventArgs.ModelUpdateType == DxModelUpdateType.Edited)
                {
                    this.ModifySearchs(aActiveID, sender.GetSearchType());
                }
            }
        }

        /// <summary>
        /// Greys each position whose ID and ResultType match, so repeated entries of one model are
        /// all handled, not just the first.
        /// </summary>
        protected void ModifySearchs(int aSearchItemID, string aSearchItemType)
        {
            if (mResultsArrayList.Count > 0)
            {
                for (int i = 0; i < mResultsArrayList.Count; i++)
                {

                    DxSearchResult itemResult = (DxSearchResult)mResultsArrayList[i];

                    if (itemResult.ID == aSearchItemID && itemResult.ResultType == aSearchItemType)
                    {
                        DisableObject(i, aSearchItemID, aSearchItemType);
                    }

                }
            }
        }

        /// <summary>
        /// Replaces the stored string in place, so later repaints show the greyed version too, and
        /// then updates the live DOM. Positions past the end of the string list are ignored.
        /// </summary>
        protected void DisableObject(int aPositionID, int aSearchItemID, string aSearchItemType)
        {
            if (aPositionID < this.mResultsStringsArrayList.Count)
            {
                string disabledString = (string)mResultsStringsArrayList[aPositionID];
                disabledString = GetDisabledString(disabledString);
                mResultsStringsArrayList[aPositionID] = disabledString;
                ChangeUISearchElement(disabledString, aSearchItemID, aSearchItemType);
            }
        }

        /// <summary>
        /// Runs the DOM update on the editor's thread; Invoke blocks until it is done.
        /// </summary>
        protected void ChangeUISearchElement(string aResultString, int aSearchItemID, string aSearchItemType)
        {
            if (mHtmlEditor.InvokeRequired)
            {
                ChangeUISearchElementInvoker invoker = new ChangeUISearchElementInvoker(ProcessChangeUISearchElement);
                mHtmlEditor.Invoke(invoker, new object[] { aResultString, aSearchItemID, aSearchItemType });
            }
            else
            {
                ProcessChangeUISearchElement(aResultString, aSearchItemID, aSearchItemType);
            }
        }


        /// <summary>
        /// Finds the first DIV whose searchitemid and searchitemtype attributes equal the given ID
        /// and type and which has no disableEvent yet, and replaces its whole markup with the
        /// greyed string. Because already disabled DIVs are skipped, repeated calls for the same
        /// model, as ModifySearchs makes, each replace one further copy. Nothing changes when no
        /// such DIV is on the page.
        /// </summary>
        protected void ProcessChangeUISearchElement(string aResultString, int aSearchItemID, string aSearchItemType)
        {
            if (mHtmlEditor.Document != null)
            {

                HTMLDocumentClass htmlDoc = (HTMLDocumentClass)mHtmlEditor.Document;
                IHTMLElementCollection divs = htmlDoc.getElementsByTagName("DIV");

                if (divs != null && divs.length > 0)
                {
                    IHTMLElement divResult = null;

                    foreach (IHTMLElement element in divs)
                    {
                        if (element is HTMLDivElementClass)
                        {
                            object oItemID = element.getAttribute("searchitemid", 0);
                            string itemID = (oItemID is DBNull || oItemID == null) ? null : oItemID.ToString();

                            if (itemID != null)
                            {
                                object oItemType = element.getAttribute("searchitemtype", 0);
                                string itemType = (oItemType is DBNull || oItemType == null) ? null : oItemType.ToString();

                                if (itemType != null)
                                {
                                    if (itemID == aSearchItemID.ToString() && itemType == aSearchItemType)
                                    {
                                        object oDE = element.getAttribute("disableEvent", 0);

                                        string disableEvent = (oDE is DBNull || oDE == null) ? null : oDE.ToString();

                                        // GetDisabledString adds disableEvent to a div tag that
                                        // has no style, so such a DIV fails this test once it has
                                        // been replaced, and the search moves on to the next copy.
                                        if (disableEvent == null)
                                        {
                                            divResult = element;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (divResult != null)
                    {
                        // Setting outerHTML replaces the DIV and all its content with the new
                        // markup.
                        divResult.outerHTML = aResultString;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the result HTML with each opening tag greyed. The first pass records where
        /// opening tags start and end, skipping closing tags; the second rebuilds the string tag by
        /// tag. Each tag gets COLOR #888 in its style. A hand cursor becomes default and gets
        /// disableEvent, and a div tag without a style also gets disableEvent; the click handler
        /// and ProcessChangeUISearchElement both check that attribute. Text and closing tags are
        /// copied unchanged, and an empty string comes back empty.
        /// </summary>
        protected string GetDisabledString(string aResultString)
        {
            ArrayList startingTokensLocation = new ArrayList();
            ArrayList endingTokensLocation = new ArrayList();
            bool close = false;
            // First pass. Positions of '<' go to the start list and positions of '>' to the end
            // list, so index k of both lists describes the k-th opening tag. A '/' right after '<'
            // marks a closing tag: its start is removed, and close makes the next '>' be skipped,
            // which keeps both lists aligned. For '<div>text</div>' only the span of '<div>' is
            // recorded.
            for (int i = 0; i < aResultString.Length; i++)
            {
                char localChar = aResultString[i];
                switch (localChar)
                {
                    case '=':
                        continue;
                    case '<':
                        startingTokensLocation.Add(i);
                        continue;
                    case '>':
                        if (close)
                        {
                            close = false;
                        }
                        else
                        {
                            endingTokensLocation.Add(i);
                        }
                        continue;
                    case '/':
                        break;

                    default:
                        continue;
                }

                // Only a '/' directly after the last '<' matters. A '/' inside attribute values
                // such as paths, or in a self-closing tag, is passed over. The look-ahead cases
                // for a '/' following this one advance i without changing either list.
                if (i == ((int)startingTokensLocation[startingTokensLocation.Count - 1]) + 1)
                {
                    if ((i + 2) >= aResultString.Length)
                    {
                        startingTokensLocation.RemoveAt(startingTokensLocation.Count - 1);
                        close = true;
                    }
                    else
                    {
                        char next = aResultString[i + 1];
                        char nextnext = aResultString[i + 2];

                        if (next == '/' && nextnext == '/')
                        {
                            i = i + 2;
                            continue;
                        }
                        else
                        {
                            if (next == '/' && nextnext != '/')
                            {
                                i = i + 1;
                                continue;
                            }
                            else
                            {
                                startingTokensLocation.RemoveAt(startingTokensLocation.Count - 1);
                                close = true;
                            }
                        }
                    }
                }
            }


            string styleToken = "style";
            string disabledColor = "#888";
            string disableEventToken = " disableEvent=\"true\"";

            string newString = "";

            int startingLocation = -1;
            int endingLocation = -1;

            int previousEndinglocation = -1;

            string oldTag = "";

            string resultTag = "";

            int executed = -1;
            int startStyleLocation = -1;
            int endStyleLocation = -1;
            // Second pass. Each opening tag is cut out using its paired positions, the text since
            // the previous tag is copied unchanged, and the tag is rewritten.
            for (int iterator = 0; iterator < startingTokensLocation.Count; iterator++)
            {
                startingLocation = (int)startingTokensLocation[iterator];
                endingLocation = (int)endingTokensLocation[iterator];

                oldTag = aResultString.Substring(startingLocation, endingLocation - startingLocation + 1);

                if (startingLocation > previousEndinglocation + 1)
                {
                    newString += aResultString.Substring(previousEndinglocation + 1, startingLocation - previousEndinglocation - 1);
                }

                // IndexOf greater than 0 is enough, because a tag always starts with '<'.
                if (oldTag.ToLower().IndexOf(styleToken) > 0)
                {
                    executed = oldTag.ToLower().IndexOf(styleToken);
                    startStyleLocation = oldTag.IndexOf("\"", executed + 1);
                    endStyleLocation = oldTag.IndexOf("\"", startStyleLocation + 1);
                    string locatedColor = "";
                    // The style value runs from the first quote after 'style' to the next quote,
                    // plus the one character after that closing quote.
                    locatedColor = oldTag.Substring(startStyleLocation, endStyleLocation - startStyleLocation + 2);
                    int isColorThere = locatedColor.ToLower().IndexOf("color");

                    if (isColorThere > 0)
                    {
                        // The four characters starting at the first '#' after 'color' are replaced
                        // with #888; for example 'color:#36C' becomes 'color:#888'.
                        int colorStart = locatedColor.IndexOf("#", isColorThere);
                        string remove = locatedColor.Substring(colorStart, 4);
                        locatedColor = locatedColor.Replace(remove, disabledColor);

                    }
                    else
                    {
                        // Without a colour, ';color: #888' is inserted before the closing quote
                        // and the character after it, so '"font-size: small">' becomes
                        // '"font-size: small;color: #888">'.
                        locatedColor = locatedColor.Insert(locatedColor.Length - 2, ";color: #888");
                    }

                    resultTag = (string)oldTag.Clone();
                    resultTag = resultTag.Remove(startStyleLocation, endStyleLocation - startStyleLocation + 2);
                    resultTag = resultTag.Insert(startStyleLocation, locatedColor);

                    // Tags with the hand cursor get cursor default instead, and disableEvent is
                    // inserted before their final '>'. The style value is located again in the
                    // rewritten tag, and the whole value is lowercased during the replacement.
                    if (oldTag.ToLower().IndexOf("hand") >= 0)
                    {
                        startStyleLocation = resultTag.IndexOf("\"", executed + 1);
                        endStyleLocation = resultTag.IndexOf("\"", startStyleLocation + 1);
                        locatedColor = resultTag.Substring(startStyleLocation, endStyleLocation - startStyleLocation + 2);
                        locatedColor = locatedColor.ToLower().Replace("hand", "default");
                        resultTag = resultTag.Remove(startStyleLocation, endStyleLocation - startStyleLocation + 2);
                        resultTag = resultTag.Insert(startStyleLocation, locatedColor);
                        resultTag = resultTag.Insert(resultTag.Length - 1, disableEventToken);

                        if ((resultTag.Length > 4) && resultTag.Substring(1, 3).ToLower() == "div")
                        {
                            resultTag = resultTag.Insert(resultTag.Length - 1, disableEventToken);
                        }


                    }
                }
                else
                {
                    // A tag with no style gets one holding only the grey colour, inserted before
                    // its final '>'. For example, <DIV searchitemid="5"> becomes <DIV
                    // searchitemid="5" style="COLOR: #888" disableEvent="true">, the last
                    // attribute coming from the div check below.
                    resultTag = oldTag.Insert(oldTag.Length - 1, " " + styleToken + "=\"COLOR: " + disabledColor + "\"");
                    if ((resultTag.Length > 4) && resultTag.Substring(1, 3).ToLower() == "div")
                    {
                        resultTag = resultTag.Insert(resultTag.Length - 1, disableEventToken);
                    }
                }
                newString += resultTag;
                previousEndinglocation = (int)endingTokensLocation[iterator];

            }
            // Copies everything after the last opening tag, closing tags included. With no tags at
            // all, previousEndinglocation stays -1 and the whole input is returned as it was.
            newString += aResultString.Substring(previousEndinglocation + 1, (aResultString.Length - previousEndinglocation - 1));

            return newString;
        }
        #endregion

        #region "Overrided Methods"

        /// <summary>
        /// Removes the 24 handlers added by LoadModelUpdateEvents before the base disposal.
        /// Removing a newly created delegate works because delegates compare equal when they have
        /// the same target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SgMainModel.MainModel.CubeModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataMartModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataSourceModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.JobModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportBookModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.RepositoryModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.TaskModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolFileModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserRoleModelManager.ModelRemoved -= new DxModelUpdateEventHandler(ProcessModelChanged);

            SgMainModel.MainModel.CubeModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataMartModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.DataSourceModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.JobModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ReportBookModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.RepositoryModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.TaskModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.ToolFileModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            SgMainModel.MainModel.UserRoleModelManager.ModelEdited -= new DxModelUpdateEventHandler(ProcessModelChanged);
            base.Dispose(disposing);
        }


        #endregion














        /// <summary>
        /// Sizes used by GetPageLink: mPagesStarEndPages is the largest number of links shown at
        /// each end of the page bar, and mPagesBeforeAfterPage the largest number shown on each
        /// side of the current page.
        /// </summary>
        private int mPagesStarEndPages;
        private int mPagesBeforeAfterPage;

        /// <summary>
        /// Both are set together by a page-link click: cachedPage holds the requested page, and
        /// fromSearch tells the next PopulateResults to paint it. PopulateResults clears fromSearch
        /// after its first repaint.
        /// </summary>
        private int cachedPage;
        private bool fromSearch;
    }
}
