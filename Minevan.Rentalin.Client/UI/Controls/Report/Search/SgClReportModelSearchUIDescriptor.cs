/*
 * Supplies the report-specific parts of a model search: the advanced-options control, the criteria
 * tab page, the parameter set built from that page, and the panel that shows the results.
 * GetSearchOptionsTabPages must run before GetSearchParameters, because parameters are gathered
 * only from the pages kept in mSearchTabPages. GetSearchParameters can set mNeedsOfflineSearch
 * from the gathered "mSearchInCubes" value. When NeedsOfflineSearch holds, ProcessSearchResults
 * adds the reports reached through cubes that match the search words, then fills the result panel.
 */
using System;
using System.Collections;


using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Core.UI;

using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;

using Minevan.Rentalin.Client.UI.Controls.Base.Search;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Client.UI.Controls.Report.Search
{
    /// <summary>
    /// Summary description for SgClReportModelSearchUIDescriptor.
    /// </summary>
    public class SgClReportModelSearchUIDescriptor : SgModelSearchUIDescriptor
    {
        #region Member variables

        /// <summary>
        /// Holds the pages built by the latest GetSearchOptionsTabPages call. The same list
        /// instance is returned to the caller and later read by GetSearchParameters.
        /// </summary>
        protected ArrayList mSearchTabPages;

        #endregion
        #region Constructors

        /// <summary>
        /// Hands the base descriptor the report model manager from the application's main model,
        /// the "Reportes" title, the ReportModel item type and the SgReportModel type name; both
        /// casts throw if the main model or its manager is of another type.
        /// </summary>
        public SgClReportModelSearchUIDescriptor() : base((SgClReportModelManager)((SgClMainModel)SgClApplication.Application.MainModel).ReportModelManager, "Reportes", SgSearchItemType.ReportModel, typeof(SgReportModel).ToString())
        {
            mSearchTabPages = new ArrayList();            
        }

        #endregion		
        #region Overriden methods

        public override IDxControl GetAdvancedSearchOptionsControl(DxForm aContainerForm)
        {
            return new SgClReportModelAdvancedOptionsGroupBox(this.mName, aContainerForm);
        }

        public override ArrayList GetSearchOptionsTabPages(DxIDETabControl aTabControl)
        {
            // The list is cleared instead of replaced, so a caller still holding an earlier result
            // sees only the new page; after repeated calls a single page remains.
            mSearchTabPages.Clear();
            mSearchTabPages.Add(new SgClReportModelSearchTabPage(this, aTabControl));
            return mSearchTabPages;
        }

        public override SgSearchParameters GetSearchParameters()
        {
            // The parameter set is tied to the session's user ID before any page adds its
            // criteria.
            SgSearchParameters lParameters = new SgSearchParameters(SgClApplication.Application.SessionModel.UserID);
            lParameters.SearchItemType = this.SearchItemType;
            // Each page writes its own criteria into the shared parameter object; if no pages have
            // been built yet, only the user ID and item type are set.
            foreach (DxAbstractModelSearchTabPage lTabPage in mSearchTabPages)
            {
                lTabPage.AddParameters(lParameters);
            }
            // The unboxing cast needs some page to have stored a bool under "mSearchInCubes". The
            // flag is only ever set to true here, never back to false.
            if ((bool)lParameters.GetValue("mSearchInCubes"))
            {
                mNeedsOfflineSearch = true;
            }
            return lParameters;
        }

        #region ProcessSearchResults

        /// <summary>
        /// This method takes care of processing the results that were retrieved by the search. 
        /// </summary>
        public override SgClSearchResultControl ProcessSearchResults(DxForm aContainerForm, SgSearchParameters aParameters, SgSearchResults aResults)
        {
            SgClSearchResultControl lSearchResultPanel = new SgClReportModelSearchResultPanel(aContainerForm);

            // Reports reachable from cubes whose terms match the search words are merged into
            // aResults before display; a null cube list adds nothing.
            if (NeedsOfflineSearch)
            {
                ArrayList lCubeIDs = SgClApplication.Application.CubeDimensionSearcher.GetCubesByTerm(aParameters.SearchWords);
                if (lCubeIDs != null)
                {
                    ArrayList lReports = new ArrayList();
                    // For every matching cube, each linked report is kept if its report book is
                    // public, or private and created by the current user; books with any other
                    // access level are skipped.
                    foreach (int lCubeID in lCubeIDs)
                    {
                        IList lReportIDs = SgMainModel.MainModel.ReportModelManager.GetReportIDsByCubeID(lCubeID);
                        if (lReportIDs != null)
                        {
                            foreach (int lReportID in lReportIDs)
                            {
                                SgReportModel lReportModel = (SgReportModel)SgMainModel.MainModel.ReportModelManager.GetModelByID(lReportID);

                                SgReportBookModel lReportBookModel = (SgReportBookModel)SgMainModel.MainModel.ReportBookModelManager.GetModelByID(lReportModel.ReportBookID);
                                if (lReportBookModel.AccessLevel.Equals(SgAccessLevel.Public))
                                {
                                    // The Contains check keeps each report ID once across cubes;
                                    // for example, report 7 reached from cubes 1 and 2 is added a
                                    // single time.
                                    if (!lReports.Contains(lReportModel.ID))
                                    {
                                        lReports.Add(lReportModel.ID);
                                    }
                                }
                                else if (lReportBookModel.AccessLevel.Equals(SgAccessLevel.Private) && lReportBookModel.CreationUserID == SgClApplication.Application.CurrentUser.ID)
                                {
                                    if (!lReports.Contains(lReportModel.ID))
                                    {
                                        lReports.Add(lReportModel.ID);
                                    }
                                }
                            }
                        }
                    }
                    if (lReports.Count > 0)
                    {
                        foreach (int lReportID in lReports)
                        {
                            aResults.AddResult(SgSearchItemType.ReportModel.ToString(), lReportID);
                        }
                    }
                }
            }

            // The panel is populated whether or not cube results were merged in.
            lSearchResultPanel.PopulateSearchResults(aResults);

            return lSearchResultPanel;
        }
        #endregion
        #region AddSearchParameters

        /// <summary>
        /// This method was left empty as there's no base criteria for a report search.
        /// </summary>
        public override void AddSearchParameters(SgSearchParameters aParameters)
        {
        }
        #endregion
        #endregion
    }
}
