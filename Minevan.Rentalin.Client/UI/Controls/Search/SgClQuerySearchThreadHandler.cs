/*
 * Runs a sequence of searches and reports through three caller-supplied delegates: start, one call
 * per result set, and finish. Run signals the start, then searches each parameter set whose item
 * type is Report through the report model manager and passes every non-null result on. If nothing
 * was produced, it sends one empty DxSearchResults2, and it sends finish only when the start
 * delegate returned normally. Last, it clears the application's QueryStarted flag, and every
 * exception is logged rather than thrown.
 */
using System;
using Minevan.Core.App;
using System.Collections;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
    public class SgClQuerySearchThreadHandler
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy; SearchParameters returns the same list.
        /// </summary>
        protected ArrayList mParameters;
        protected Hashtable mResults;
        protected SgSetResultsQuery mSetResultsQuery;
        protected SgFinishQuery mFinishQuery;
        protected SgStartQuery mStartQuery;

        public SgClQuerySearchThreadHandler(ArrayList aParameters, SgStartQuery aStartQuery, SgSetResultsQuery aSetResultsQuery, SgFinishQuery aFinishQuery)
        {
            mParameters = aParameters;
            mResults = new Hashtable();
            mStartQuery = aStartQuery;
            mSetResultsQuery = aSetResultsQuery;
            mFinishQuery = aFinishQuery;
        }

        public void Run()
        {
            try
            {
                Boolean lAnyResults = false;
                Boolean mSearhStarted = false;
                try
                {
                    mStartQuery();                    
                    mSearhStarted = true;
                    DxSearchResults2 lResults;

                    // Elements are cast to SgSearchParameters. A failing cast or search jumps to
                    // the catch below, which skips the remaining parameter sets but not the
                    // empty-result and finish steps.
                    foreach (SgSearchParameters lParameters in mParameters)
                    {
                        lResults = null;
                        // Only Report has a case; any other item type leaves lResults null and
                        // contributes nothing.
                        switch (lParameters.SearchItemType)
                        {
                            case SgSearchItemType.Report:
                                lResults = ((SgClModelManager)SgMainModel.MainModel.ReportModelManager).SearchModels(lParameters, null);
                                break;
                        }
                        //if any result i set them
                        if (lResults != null)
                        {
                            lAnyResults = true;
                            mSetResultsQuery(lResults);
                        }
                    }
                }
                catch (Exception aException)
                {
                    SgClApplication.Application.Log.Write(this, "" + aException, DxLogLevel.High);
                }
                {
                    if (!lAnyResults)
                    {
                        //set empty if there arent any result
                        DxSearchResults2 lResults = new DxSearchResults2();
                        mSetResultsQuery(lResults);
                    }
                    if (mSearhStarted)
                    {
                        mFinishQuery();
                    }
                    // Has its own try, so a failure clearing the flag is logged with its own
                    // message instead of reaching the outer catch.
                    try
                    {
                        SgClApplication.Application.ModelSearcher.QueryStarted = false;
                    }
                    catch (Exception aException)
                    {
                        SgClApplication.Application.Log.Write(this, "Exception on ModelSearcher disabilng: " + aException, DxLogLevel.High);
                    }
                }
            }
            catch (Exception aException)
            {
                SgClApplication.Application.Log.Write(this, "Outer Exception catche on Query Thread Run: " + aException, DxLogLevel.High);
            }
        }

        public ArrayList SearchParameters
        {
            get
            {
                return mParameters;
            }
        }

        public Hashtable SearchResults
        {
            get
            {
                return mResults;
            }
        }

        public System.Collections.ICollection SearchResultsKeys
        {
            get
            {
                return mResults.Keys;
            }
        }
    }
}
