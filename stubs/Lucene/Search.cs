// Stand-in for the Lucene.Net 2.0 API (not served by any registry): only the members Minevan calls,
// done by Lucene.Net 4.8.0-beta00017 (extern alias LuceneNet48). Queries, sorting, path-based searching.
extern alias LuceneNet48;
using System;
using System.Collections;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using LIndex = LuceneNet48::Lucene.Net.Index;
using LSearch = LuceneNet48::Lucene.Net.Search;
using LStore = LuceneNet48::Lucene.Net.Store;

namespace Lucene.Net.Search
{
    #region Queries
    /// <summary>A query; the wrapped 4.8 query does the work.</summary>
    public class Query
    {
        internal readonly LSearch.Query mQuery;

        internal Query(LSearch.Query aQuery)
        {
            mQuery = aQuery;
        }

        /// <summary>Old-API view of a 4.8 query, of the matching class (BooleanQuery, TermQuery...).</summary>
        internal static Query Wrap(LSearch.Query aQuery)
        {
            if (aQuery is LSearch.BooleanQuery)
                return new BooleanQuery((LSearch.BooleanQuery)aQuery);
            if (aQuery is LSearch.TermQuery)
                return new TermQuery((LSearch.TermQuery)aQuery);
            if (aQuery is LSearch.PhraseQuery)
                return new PhraseQuery((LSearch.PhraseQuery)aQuery);
            if (aQuery is LSearch.PrefixQuery)
                return new PrefixQuery((LSearch.PrefixQuery)aQuery);
            return new Query(aQuery);
        }

        public void SetBoost(float aBoost) { mQuery.Boost = aBoost; }

        /// <summary>The query in primitive queries (prefixes expanded to the terms of the reader).</summary>
        public Query Rewrite(IndexReader aReader)
        {
            return Wrap(mQuery.Rewrite(aReader.Lucene48Reader));
        }

        public override string ToString() { return mQuery.ToString(); }
    }

    /// <summary>Documents that hold a term.</summary>
    public class TermQuery : Query
    {
        public TermQuery(Term aTerm) : base(new LSearch.TermQuery(aTerm.mTerm)) { }

        internal TermQuery(LSearch.TermQuery aQuery) : base(aQuery) { }

        public Term GetTerm() { return new Term(((LSearch.TermQuery)mQuery).Term); }
    }

    /// <summary>Documents that hold the terms in sequence.</summary>
    public class PhraseQuery : Query
    {
        public PhraseQuery() : base(new LSearch.PhraseQuery()) { }

        internal PhraseQuery(LSearch.PhraseQuery aQuery) : base(aQuery) { }

        public void Add(Term aTerm) { ((LSearch.PhraseQuery)mQuery).Add(aTerm.mTerm); }
    }

    /// <summary>Documents that hold a term starting with a prefix.</summary>
    public class PrefixQuery : Query
    {
        public PrefixQuery(Term aPrefix) : base(new LSearch.PrefixQuery(aPrefix.mTerm) { MultiTermRewriteMethod = Lucene48.TermsRewrite }) { }

        internal PrefixQuery(LSearch.PrefixQuery aQuery) : base(aQuery) { }
    }

    /// <summary>A query and how it takes part in a BooleanQuery.</summary>
    public class BooleanClause
    {
        /// <summary>How a clause takes part: MUST, SHOULD or MUST_NOT.</summary>
        public sealed class Occur
        {
            public static readonly Occur MUST = new Occur(LSearch.Occur.MUST);
            public static readonly Occur SHOULD = new Occur(LSearch.Occur.SHOULD);
            public static readonly Occur MUST_NOT = new Occur(LSearch.Occur.MUST_NOT);
            internal readonly LSearch.Occur mOccur;

            private Occur(LSearch.Occur aOccur) { mOccur = aOccur; }

            internal static Occur From(LSearch.Occur aOccur)
            {
                return aOccur == LSearch.Occur.MUST ? MUST : aOccur == LSearch.Occur.MUST_NOT ? MUST_NOT : SHOULD;
            }
        }

        private readonly Query mQuery;
        private readonly Occur mOccur;

        public BooleanClause(Query aQuery, Occur aOccur)
        {
            mQuery = aQuery;
            mOccur = aOccur;
        }

        public Query GetQuery() { return mQuery; }

        public Occur GetOccur() { return mOccur; }

        public bool IsRequired() { return mOccur == Occur.MUST; }

        public bool IsProhibited() { return mOccur == Occur.MUST_NOT; }
    }

    /// <summary>A combination of clauses.</summary>
    public class BooleanQuery : Query
    {
        public BooleanQuery() : base(new LSearch.BooleanQuery()) { }

        internal BooleanQuery(LSearch.BooleanQuery aQuery) : base(aQuery) { }

        public void Add(BooleanClause aClause)
        {
            Add(aClause.GetQuery(), aClause.GetOccur());
        }

        public void Add(Query aQuery, BooleanClause.Occur aOccur)
        {
            ((LSearch.BooleanQuery)mQuery).Add(aQuery.mQuery, aOccur.mOccur);
        }

        /// <summary>The clauses (a list of <see cref="BooleanClause"/>).</summary>
        public IList Clauses()
        {
            ArrayList lClauses = new ArrayList();
            foreach (LSearch.BooleanClause lClause in ((LSearch.BooleanQuery)mQuery).Clauses)
                lClauses.Add(new BooleanClause(Wrap(lClause.Query), BooleanClause.Occur.From(lClause.Occur)));
            return lClauses;
        }
    }
    #endregion

    #region Sort, Hits
    /// <summary>Order of the hits.</summary>
    public class Sort
    {
        /// <summary>By score, best first.</summary>
        public static readonly Sort RELEVANCE = new Sort(LSearch.Sort.RELEVANCE);
        /// <summary>By document number.</summary>
        public static readonly Sort INDEXORDER = new Sort(LSearch.Sort.INDEXORDER);

        internal readonly LSearch.Sort mSort;

        private Sort(LSearch.Sort aSort)
        {
            mSort = aSort;
        }

        /// <summary>By the terms of a one-term field (text order), then by document number.</summary>
        public Sort(string aField, bool aReverse)
            : this(new LSearch.Sort(new LSearch.SortField(aField, LSearch.SortFieldType.STRING, aReverse), LSearch.SortField.FIELD_DOC)) { }
    }

    /// <summary>The result of a search: the matching documents in order.</summary>
    public sealed class Hits
    {
        private readonly IndexSearcher mSearcher;
        private readonly LSearch.Query mQuery;
        private readonly LSearch.Sort mSort;
        private LSearch.IndexSearcher mSearched;
        private LSearch.TopDocs mTopDocs;

        internal Hits(IndexSearcher aSearcher, LSearch.Query aQuery, LSearch.Sort aSort)
        {
            mSearcher = aSearcher;
            mQuery = aQuery;
            mSort = aSort;
            Run();
        }

        /// <summary>Number of hits.</summary>
        public int Length() { return Current().ScoreDocs.Length; }

        /// <summary>The stored fields of hit <paramref name="aN"/>.</summary>
        public Document Doc(int aN) { return new Document(mSearched.Doc(Current().ScoreDocs[aN].Doc)); }

        /// <summary>The document number of hit <paramref name="aN"/>.</summary>
        public int Id(int aN) { return Current().ScoreDocs[aN].Doc; }

        /// <summary>The hits; searched again when the searcher has moved on to a newer view of the index
        /// (the old view is closed then), as old Hits searched again on demand.</summary>
        private LSearch.TopDocs Current()
        {
            if (mSearched != mSearcher.Lucene48Searcher)
                Run();
            return mTopDocs;
        }

        private void Run()
        {
            mSearched = mSearcher.Lucene48Searcher;
            int lMax = Math.Max(1, mSearched.IndexReader.MaxDoc);
            mTopDocs = mSort == null ? mSearched.Search(mQuery, lMax) : mSearched.Search(mQuery, null, lMax, mSort);
        }
    }
    #endregion

    #region IndexSearcher
    /// <summary>Searches the index in a folder; each search sees the index as last committed.</summary>
    public class IndexSearcher
    {
        private readonly string mFullPath;
        private readonly LStore.Directory mDirectory;
        private LIndex.DirectoryReader mReader;
        private LSearch.IndexSearcher mSearcher;

        public IndexSearcher(string aPath)
        {
            mFullPath = Lucene48.FullPath(aPath);
            Lucene48.CommitOpenWriter(mFullPath);
            mDirectory = Lucene48.OpenDirectory(mFullPath);
            try
            {
                mReader = LIndex.DirectoryReader.Open(mDirectory);
            }
            catch
            {
                mDirectory.Dispose();
                throw;
            }
            mSearcher = new LSearch.IndexSearcher(mReader);
        }

        internal LSearch.IndexSearcher Lucene48Searcher { get { return mSearcher; } }

        public Hits Search(Query aQuery)
        {
            return Search(aQuery, null);
        }

        public Hits Search(Query aQuery, Sort aSort)
        {
            Refresh();
            return new Hits(this, aQuery.mQuery, aSort == null ? null : aSort.mSort);
        }

        /// <summary>The query in primitive queries.</summary>
        public Query Rewrite(Query aQuery)
        {
            return Query.Wrap(mSearcher.Rewrite(aQuery.mQuery));
        }

        public void Close()
        {
            try
            {
                mReader.Dispose();
            }
            finally
            {
                mDirectory.Dispose();
            }
        }

        /// <summary>Moves to the index as last committed (deletions and additions since opening included).</summary>
        private void Refresh()
        {
            Lucene48.CommitOpenWriter(mFullPath);
            LIndex.DirectoryReader lNewer = LIndex.DirectoryReader.OpenIfChanged(mReader);
            if (lNewer == null)
                return;
            mReader.Dispose();
            mReader = lNewer;
            mSearcher = new LSearch.IndexSearcher(mReader);
        }
    }
    #endregion
}
