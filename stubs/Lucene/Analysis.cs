// Stand-in for the Lucene.Net 2.0 API (not served by any registry): only the members Minevan calls,
// done by Lucene.Net 4.8.0-beta00017 (extern alias LuceneNet48). Analysis: the old pull model
// (TokenStream.Next() -> Token) with bridges both ways to the 4.8 attribute model.
extern alias LuceneNet48;
using System;
using System.Collections.Generic;
using System.IO;
using L = LuceneNet48::Lucene.Net.Analysis;
using LTokenAttributes = LuceneNet48::Lucene.Net.Analysis.TokenAttributes;

namespace Lucene.Net.Analysis
{
    #region Token
    /// <summary>A term with its offsets in the source text and its lexical type.</summary>
    public class Token
    {
        /// <summary>
        /// Unlike Lucene 2.0, whose Token has setters for its text and a position increment, a
        /// token here can't be changed after it is made and has no position increment, so filters
        /// return a new Token.
        /// </summary>
        private readonly string mTermText;
        private readonly int mStartOffset;
        private readonly int mEndOffset;
        private readonly string mType;

        /// <summary>Token of type "word".</summary>
        public Token(string aText, int aStart, int aEnd) : this(aText, aStart, aEnd, "word") { }

        /// <summary>Token with a lexical type (e.g. "&lt;ALPHANUM&gt;").</summary>
        public Token(string aText, int aStart, int aEnd, string aType)
        {
            mTermText = aText;
            mStartOffset = aStart;
            mEndOffset = aEnd;
            mType = aType;
        }

        public string TermText() { return mTermText; }
        public int StartOffset() { return mStartOffset; }
        public int EndOffset() { return mEndOffset; }
        public string Type() { return mType; }
    }
    #endregion

    #region TokenStream, TokenFilter, Analyzer
    /// <summary>A sequence of tokens, pulled one by one with <see cref="Next"/>.</summary>
    public abstract class TokenStream
    {
        /// <summary>The next token, or null at the end of the stream.</summary>
        public abstract Token Next();

        /// <summary>Releases the resources of the stream.</summary>
        public virtual void Close() { }
    }

    /// <summary>A token stream whose input is another token stream.</summary>
    public abstract class TokenFilter : TokenStream
    {
        /// <summary>The source of tokens.</summary>
        protected TokenStream input;

        protected TokenFilter(TokenStream aInput)
        {
            input = aInput;
        }

        public override void Close()
        {
            input.Close();
        }
    }

    /// <summary>Makes token streams out of text.</summary>
    public abstract class Analyzer
    {
        private L.Analyzer mLucene48;

        /// <summary>The tokens of the text that the reader gives, for the field.</summary>
        public abstract TokenStream TokenStream(string aFieldName, TextReader aReader);

        /// <summary>A 4.8 analyzer whose streams are this analyzer's old-API streams (for IndexWriter/QueryParser).</summary>
        internal L.Analyzer Lucene48
        {
            get
            {
                if (mLucene48 == null)
                    mLucene48 = L.Analyzer.NewAnonymous(
                        (aField, aReader) => new L.TokenStreamComponents(new OldStreamTokenizer(TokenStream(aField, aReader), aReader)),
                        NoReuseStrategy.Instance);
                return mLucene48;
            }
        }
    }

    /// <summary>Lower-cases the text of each token.</summary>
    public sealed class LowerCaseFilter : TokenFilter
    {
        public LowerCaseFilter(TokenStream aInput) : base(aInput) { }

        public override Token Next()
        {
            Token lToken = input.Next();
            if (lToken == null)
                return null;
            return new Token(lToken.TermText().ToLower(), lToken.StartOffset(), lToken.EndOffset(), lToken.Type());
        }
    }

    /// <summary>Drops the tokens whose text is a stop word.</summary>
    public sealed class StopFilter : TokenFilter
    {
        private readonly HashSet<string> mStopWords;

        public StopFilter(TokenStream aInput, string[] aStopWords) : base(aInput)
        {
            mStopWords = new HashSet<string>(aStopWords);
        }

        public override Token Next()
        {
            for (Token lToken = input.Next(); lToken != null; lToken = input.Next())
                if (!mStopWords.Contains(lToken.TermText()))
                    return lToken;
            return null;
        }
    }
    #endregion

    #region Bridges to Lucene.Net 4.8
    /// <summary>Old-API view of a 4.8 token stream: reset on the first Next(), ended and disposed by Close().</summary>
    internal sealed class Lucene48TokenStream : TokenStream
    {
        private readonly L.TokenStream mStream;
        private readonly LTokenAttributes.ICharTermAttribute mTerm;
        private readonly LTokenAttributes.IOffsetAttribute mOffset;
        private readonly LTokenAttributes.ITypeAttribute mType;
        private bool mStarted;
        private bool mEnded;
        private bool mClosed;

        public Lucene48TokenStream(L.TokenStream aStream)
        {
            mStream = aStream;
            mTerm = aStream.AddAttribute<LTokenAttributes.ICharTermAttribute>();
            mOffset = aStream.AddAttribute<LTokenAttributes.IOffsetAttribute>();
            mType = aStream.AddAttribute<LTokenAttributes.ITypeAttribute>();
        }

        public override Token Next()
        {
            if (mEnded || mClosed)
                return null;
            if (!mStarted)
            {
                mStream.Reset();
                mStarted = true;
            }
            if (mStream.IncrementToken())
                return new Token(mTerm.ToString(), mOffset.StartOffset, mOffset.EndOffset, mType.Type);
            mStream.End();
            mEnded = true;
            return null;
        }

        public override void Close()
        {
            if (mClosed)
                return;
            mClosed = true;
            mStream.Dispose();
        }
    }

    /// <summary>4.8 view of an old-API token stream (a Tokenizer, so that it can head 4.8 analysis components).</summary>
    internal sealed class OldStreamTokenizer : L.Tokenizer
    {
        private readonly TokenStream mOld;
        private readonly LTokenAttributes.ICharTermAttribute mTerm;
        private readonly LTokenAttributes.IOffsetAttribute mOffset;
        private readonly LTokenAttributes.ITypeAttribute mType;
        private int mFinalOffset;

        public OldStreamTokenizer(TokenStream aOld, TextReader aReader) : base(aReader)
        {
            mOld = aOld;
            mTerm = AddAttribute<LTokenAttributes.ICharTermAttribute>();
            mOffset = AddAttribute<LTokenAttributes.IOffsetAttribute>();
            mType = AddAttribute<LTokenAttributes.ITypeAttribute>();
        }

        public override bool IncrementToken()
        {
            ClearAttributes();
            Token lToken = mOld.Next();
            if (lToken == null)
                return false;
            mTerm.SetEmpty().Append(lToken.TermText());
            mOffset.SetOffset(lToken.StartOffset(), lToken.EndOffset());
            mType.Type = lToken.Type();
            mFinalOffset = Math.Max(mFinalOffset, lToken.EndOffset());
            return true;
        }

        public override void End()
        {
            base.End();
            mOffset.SetOffset(mFinalOffset, mFinalOffset);
        }

        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing)
                mOld.Close();
            base.Dispose(aDisposing);
        }
    }

    /// <summary>Never reuses analysis components: every call makes a new stream, as the old analyzers did.</summary>
    internal sealed class NoReuseStrategy : L.ReuseStrategy
    {
        public static readonly NoReuseStrategy Instance = new NoReuseStrategy();

        public override L.TokenStreamComponents GetReusableComponents(L.Analyzer aAnalyzer, string aFieldName) { return null; }

        public override void SetReusableComponents(L.Analyzer aAnalyzer, string aFieldName, L.TokenStreamComponents aComponents) { }
    }
    #endregion
}
