// Stand-in for the Lucene.Net 2.0 API (not served by any registry): only the members Minevan calls,
// done by Lucene.Net 4.8.0-beta00017 (extern alias LuceneNet48). Path-based index reading and writing.
// Index files of Lucene 2.x are not read: indexes are rebuilt (create=true wipes the folder).
extern alias LuceneNet48;
using System;
using System.Collections.Generic;
using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using LIndex = LuceneNet48::Lucene.Net.Index;
using LSearch = LuceneNet48::Lucene.Net.Search;
using LStore = LuceneNet48::Lucene.Net.Store;
using LUtil = LuceneNet48::Lucene.Net.Util;

namespace Lucene.Net.Index
{
    #region Lucene48
    /// <summary>Shared helpers: version, directories by path, and the open writers by path.</summary>
    internal static class Lucene48
    {
        public const LUtil.LuceneVersion Version = LUtil.LuceneVersion.LUCENE_48;

        /// <summary>Prefix/wildcard queries expand to a scoring BooleanQuery of their terms, as old ones did (so the
        /// highlighter sees the terms); capped at the clause limit instead of failing.</summary>
        public static readonly LSearch.MultiTermQuery.RewriteMethod TermsRewrite =
            new LSearch.MultiTermQuery.TopTermsScoringBooleanQueryRewrite(LSearch.BooleanQuery.MaxClauseCount);

        private static readonly Dictionary<string, IndexWriter> sOpenWriters = new Dictionary<string, IndexWriter>();

        /// <summary>The full path of an index folder; Windows "\" separators become "/" elsewhere.</summary>
        public static string FullPath(string aPath)
        {
            if (Path.DirectorySeparatorChar == '/')
                aPath = aPath.Replace('\\', '/');
            return Path.GetFullPath(aPath);
        }

        public static LStore.Directory OpenDirectory(string aFullPath)
        {
            return LStore.FSDirectory.Open(new DirectoryInfo(aFullPath));
        }

        public static void Register(string aFullPath, IndexWriter aWriter)
        {
            lock (sOpenWriters)
            {
                if (aWriter == null)
                    sOpenWriters.Remove(aFullPath);
                else
                    sOpenWriters[aFullPath] = aWriter;
            }
        }

        /// <summary>Commits what an open writer of this process added to the index (old writers flushed as they went),
        /// so that readers opened now see it.</summary>
        public static void CommitOpenWriter(string aFullPath)
        {
            IndexWriter lWriter;
            lock (sOpenWriters)
                sOpenWriters.TryGetValue(aFullPath, out lWriter);
            if (lWriter != null)
                lWriter.CommitPending();
        }
    }
    #endregion

    #region Term, TermEnum
    /// <summary>A word of a field.</summary>
    public sealed class Term
    {
        internal readonly LIndex.Term mTerm;

        public Term(string aField, string aText) : this(new LIndex.Term(aField, aText)) { }

        internal Term(LIndex.Term aTerm)
        {
            mTerm = aTerm;
        }

        public string Field() { return mTerm.Field; }

        public string Text() { return mTerm.Text; }
    }

    /// <summary>Walks the terms of an index in (field, text) order, from a given term on.</summary>
    public sealed class TermEnum
    {
        private readonly LIndex.Fields mFields;
        private readonly List<string> mFieldNames = new List<string>();
        private int mFieldIndex = -1;
        private LIndex.TermsEnum mTerms;
        private Term mTerm;

        internal TermEnum(LIndex.IndexReader aReader, Term aStart)
        {
            mFields = LIndex.MultiFields.GetFields(aReader);
            if (mFields != null)
                foreach (string lField in mFields)
                    if (string.CompareOrdinal(lField, aStart.Field()) >= 0)
                        mFieldNames.Add(lField);
            mFieldNames.Sort(string.CompareOrdinal);
            if (NextField())
            {
                bool lSeek = mFieldNames[mFieldIndex] == aStart.Field();
                if (lSeek && mTerms.SeekCeil(aStart.mTerm.Bytes) != LIndex.TermsEnum.SeekStatus.END)
                    mTerm = Current();
                else if (!lSeek || NextField())
                    mTerm = Advance();
            }
        }

        /// <summary>The current term, or null past the last one.</summary>
        public Term Term() { return mTerm; }

        /// <summary>Number of documents that hold the current term.</summary>
        public int DocFreq() { return mTerm == null ? 0 : mTerms.DocFreq; }

        /// <summary>Moves to the next term; false at the end.</summary>
        public bool Next()
        {
            if (mTerm != null)
                mTerm = Advance();
            return mTerm != null;
        }

        private bool NextField()
        {
            while (++mFieldIndex < mFieldNames.Count)
            {
                LIndex.Terms lTerms = mFields.GetTerms(mFieldNames[mFieldIndex]);
                if (lTerms != null)
                {
                    mTerms = lTerms.GetEnumerator();
                    return true;
                }
            }
            mTerms = null;
            return false;
        }

        private Term Advance()
        {
            while (!mTerms.MoveNext())
                if (!NextField())
                    return null;
            return Current();
        }

        private Term Current()
        {
            return new Term(new LIndex.Term(mFieldNames[mFieldIndex], LUtil.BytesRef.DeepCopyOf(mTerms.Term)));
        }
    }
    #endregion

    #region IndexReader
    /// <summary>Reads an index folder; deletes documents by number (through a writer opened on first deletion).</summary>
    public class IndexReader
    {
        private readonly LStore.Directory mDirectory;
        private LIndex.DirectoryReader mReader;
        private LIndex.IndexWriter mWriter;
        private LIndex.DirectoryReader mWriterReader;

        private IndexReader(string aFullPath)
        {
            Lucene48.CommitOpenWriter(aFullPath);
            mDirectory = Lucene48.OpenDirectory(aFullPath);
            try
            {
                mReader = LIndex.DirectoryReader.Open(mDirectory);
            }
            catch
            {
                mDirectory.Dispose();
                throw;
            }
        }

        internal LIndex.IndexReader Lucene48Reader { get { return mReader; } }

        /// <summary>Opens the index in the folder.</summary>
        public static IndexReader Open(string aPath)
        {
            return new IndexReader(Lucene48.FullPath(aPath));
        }

        /// <summary>Terms from <paramref name="aStart"/> on.</summary>
        public TermEnum Terms(Term aStart)
        {
            return new TermEnum(mReader, aStart);
        }

        /// <summary>Deletes document number <paramref name="aDocNum"/> (numbers as of the index's last commit,
        /// as the searchers give them). Takes the write lock until Commit or Close.</summary>
        public void DeleteDocument(int aDocNum)
        {
            if (mWriter == null)
            {
                mWriter = new LIndex.IndexWriter(mDirectory,
                    new LIndex.IndexWriterConfig(Lucene48.Version, null) { OpenMode = LIndex.OpenMode.APPEND });
                mWriterReader = LIndex.DirectoryReader.Open(mWriter, false);
            }
            if (!mWriter.TryDeleteDocument(mWriterReader, aDocNum))
                throw new InvalidOperationException("Document " + aDocNum + " can no longer be deleted by number");
        }

        /// <summary>Writes the deletions to the index and gives the write lock back.</summary>
        public void Commit()
        {
            if (mWriter == null)
                return;
            mWriterReader.Dispose();
            mWriter.Dispose();
            mWriterReader = null;
            mWriter = null;
            LIndex.DirectoryReader lNewer = LIndex.DirectoryReader.OpenIfChanged(mReader);
            if (lNewer != null)
            {
                mReader.Dispose();
                mReader = lNewer;
            }
        }

        /// <summary>Commits the deletions and closes the index.</summary>
        public void Close()
        {
            try
            {
                Commit();
            }
            finally
            {
                mReader.Dispose();
                mDirectory.Dispose();
            }
        }
    }
    #endregion

    #region IndexWriter
    /// <summary>Adds documents to an index folder.</summary>
    public class IndexWriter
    {
        private readonly string mFullPath;
        private readonly LStore.Directory mDirectory;
        private readonly LIndex.IndexWriter mWriter;

        /// <summary>Opens the index in <paramref name="aPath"/> to add documents; <paramref name="aCreate"/> empties the folder
        /// and starts a new index, otherwise the index must exist.</summary>
        public IndexWriter(string aPath, Analyzer aAnalyzer, bool aCreate)
        {
            mFullPath = Lucene48.FullPath(aPath);
            if (aCreate && System.IO.Directory.Exists(mFullPath))
                foreach (string lFile in System.IO.Directory.GetFiles(mFullPath))
                    File.Delete(lFile);
            mDirectory = Lucene48.OpenDirectory(mFullPath);
            try
            {
                mWriter = new LIndex.IndexWriter(mDirectory, new LIndex.IndexWriterConfig(Lucene48.Version, aAnalyzer.Lucene48)
                {
                    OpenMode = aCreate ? LIndex.OpenMode.CREATE : LIndex.OpenMode.APPEND
                });
                if (aCreate)
                    mWriter.Commit();
            }
            catch
            {
                mDirectory.Dispose();
                throw;
            }
            Lucene48.Register(mFullPath, this);
        }

        public void AddDocument(Document aDocument)
        {
            mWriter.AddDocument(aDocument.mDocument);
        }

        /// <summary>Merges the index into one segment and commits.</summary>
        public void Optimize()
        {
            mWriter.ForceMerge(1);
            mWriter.Commit();
        }

        /// <summary>Commits and closes the index.</summary>
        public void Close()
        {
            Lucene48.Register(mFullPath, null);
            try
            {
                mWriter.Dispose();
            }
            finally
            {
                mDirectory.Dispose();
            }
        }

        internal void CommitPending()
        {
            if (mWriter.HasUncommittedChanges())
                mWriter.Commit();
        }
    }
    #endregion
}
