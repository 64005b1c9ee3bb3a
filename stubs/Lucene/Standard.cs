// Stand-in for the Lucene.Net 2.0 API (not served by any registry): only the members Minevan calls,
// done by Lucene.Net 4.8.0-beta00017 (extern alias LuceneNet48). Standard analysis: the 4.8 UAX#29 StandardTokenizer.
extern alias LuceneNet48;
using System.IO;
using L = LuceneNet48::Lucene.Net.Analysis;
using LCore = LuceneNet48::Lucene.Net.Analysis.Core;
using LStandard = LuceneNet48::Lucene.Net.Analysis.Standard;
using LUtil = LuceneNet48::Lucene.Net.Analysis.Util;
using LuceneVersion = LuceneNet48::Lucene.Net.Util.LuceneVersion;

namespace Lucene.Net.Analysis.Standard
{
    /// <summary>Lexical types of the standard tokenizer: <c>tokenImage[ALPHANUM]</c> is "&lt;ALPHANUM&gt;".</summary>
    public static class StandardTokenizerConstants
    {
        public static readonly int ALPHANUM = LStandard.StandardTokenizer.ALPHANUM;
        public static readonly int NUM = LStandard.StandardTokenizer.NUM;
        public static readonly string[] tokenImage = (string[])LStandard.StandardTokenizer.TOKEN_TYPES.Clone();
    }

    /// <summary>Splits text into words, numbers etc. (Unicode word break rules).</summary>
    public sealed class StandardTokenizer : TokenStream
    {
        private readonly TokenStream mStream;

        public StandardTokenizer(TextReader aReader)
        {
            mStream = new Lucene48TokenStream(new LStandard.StandardTokenizer(LuceneVersion.LUCENE_48, aReader));
        }

        public override Token Next() { return mStream.Next(); }

        public override void Close() { mStream.Close(); }
    }

    /// <summary>StandardTokenizer, then lower case, then stop words (English ones by default).</summary>
    public class StandardAnalyzer : Analyzer
    {
        private readonly L.Analyzer mAnalyzer;

        /// <summary>Analyzer with the English stop words.</summary>
        public StandardAnalyzer() : this(LCore.StopAnalyzer.ENGLISH_STOP_WORDS_SET) { }

        /// <summary>Analyzer with the given stop words.</summary>
        public StandardAnalyzer(string[] aStopWords) : this(new LUtil.CharArraySet(LuceneVersion.LUCENE_48, aStopWords, true)) { }

        private StandardAnalyzer(LUtil.CharArraySet aStopWords)
        {
            mAnalyzer = L.Analyzer.NewAnonymous((aField, aReader) =>
            {
                LStandard.StandardTokenizer lSource = new LStandard.StandardTokenizer(LuceneVersion.LUCENE_48, aReader);
                L.TokenStream lResult = new LStandard.StandardFilter(LuceneVersion.LUCENE_48, lSource);
                lResult = new LCore.LowerCaseFilter(LuceneVersion.LUCENE_48, lResult);
                lResult = new LCore.StopFilter(LuceneVersion.LUCENE_48, lResult, aStopWords);
                return new L.TokenStreamComponents(lSource, lResult);
            }, NoReuseStrategy.Instance);
        }

        public override TokenStream TokenStream(string aFieldName, TextReader aReader)
        {
            return new Lucene48TokenStream(mAnalyzer.GetTokenStream(aFieldName, aReader));
        }
    }
}
