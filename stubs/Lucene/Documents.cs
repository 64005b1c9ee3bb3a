// Stand-in for the Lucene.Net 2.0 API (not served by any registry): only the members Minevan calls,
// done by Lucene.Net 4.8.0-beta00017 (extern alias LuceneNet48). Documents and fields.
extern alias LuceneNet48;
using System;
using LDocuments = LuceneNet48::Lucene.Net.Documents;

namespace Lucene.Net.Documents
{
    /// <summary>A set of fields: the unit of indexing and search.</summary>
    public sealed class Document
    {
        internal readonly LDocuments.Document mDocument;

        public Document() : this(new LDocuments.Document()) { }

        internal Document(LDocuments.Document aDocument)
        {
            mDocument = aDocument;
        }

        public void Add(Field aField)
        {
            mDocument.Add(aField.mField);
        }

        /// <summary>The first stored value of the field, or null.</summary>
        public string Get(string aName)
        {
            return mDocument.Get(aName);
        }

        /// <summary>All stored values of the field (empty when it has none).</summary>
        public string[] GetValues(string aName)
        {
            return mDocument.GetValues(aName);
        }

        /// <summary>Number of fields in the document.</summary>
        public int GetFieldsCount()
        {
            return mDocument.Fields.Count;
        }
    }

    /// <summary>A named text value of a document; stored and/or indexed (tokenized or as one term).</summary>
    public sealed class Field
    {
        #region Store, Index
        /// <summary>Whether the value is kept in the index to be read back.</summary>
        public sealed class Store
        {
            public static readonly Store YES = new Store(true);
            public static readonly Store NO = new Store(false);
            internal readonly bool mStored;

            private Store(bool aStored) { mStored = aStored; }
        }

        /// <summary>Whether the value is searchable, and whether it is analyzed first.</summary>
        public sealed class Index
        {
            public static readonly Index NO = new Index(false, false);
            public static readonly Index TOKENIZED = new Index(true, true);
            public static readonly Index UN_TOKENIZED = new Index(true, false);
            internal readonly bool mIndexed;
            internal readonly bool mTokenized;

            private Index(bool aIndexed, bool aTokenized) { mIndexed = aIndexed; mTokenized = aTokenized; }
        }
        #endregion

        internal readonly LDocuments.Field mField;

        public Field(string aName, string aValue, Store aStore, Index aIndex)
        {
            if (aValue == null)
                throw new ArgumentNullException("aValue", "value cannot be null");
            if (!aStore.mStored && !aIndex.mIndexed)
                throw new ArgumentException("it doesn't make sense to have a field that is neither indexed nor stored");
            LDocuments.FieldType lType = new LDocuments.FieldType
            {
                IsStored = aStore.mStored,
                IsIndexed = aIndex.mIndexed,
                IsTokenized = aIndex.mTokenized
            };
            lType.Freeze();
            mField = new LDocuments.Field(aName, aValue, lType);
        }
    }
}
