// Stand-in for the Lucene.Net 2.0 API (not served by any registry): only the members Minevan calls,
// done by Lucene.Net 4.8.0-beta00017 (extern alias LuceneNet48). The classic query syntax.
extern alias LuceneNet48;
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Search;
using LClassic = LuceneNet48::Lucene.Net.QueryParsers.Classic;

namespace Lucene.Net.QueryParsers
{
    /// <summary>Turns query text ("+id:5 name:foo*") into a Query, analyzing the words with the analyzer.</summary>
    public class QueryParser
    {
        /// <summary>Default operator between words.</summary>
        public sealed class Operator
        {
            public static readonly Operator OR = new Operator(LClassic.Operator.OR);
            public static readonly Operator AND = new Operator(LClassic.Operator.AND);
            internal readonly LClassic.Operator mOperator;

            private Operator(LClassic.Operator aOperator) { mOperator = aOperator; }
        }

        public static readonly Operator OR_OPERATOR = Operator.OR;
        public static readonly Operator AND_OPERATOR = Operator.AND;

        private readonly LClassic.QueryParser mParser;

        /// <summary>Parser whose words without field go to <paramref name="aField"/>.</summary>
        public QueryParser(string aField, Analyzer aAnalyzer) : this(new LClassic.QueryParser(Lucene48.Version, aField, aAnalyzer.Lucene48)) { }

        internal QueryParser(LClassic.QueryParser aParser)
        {
            mParser = aParser;
            // Old parsers made a phrase of a word that the analyzer split in several tokens.
            mParser.AutoGeneratePhraseQueries = true;
            mParser.MultiTermRewriteMethod = Lucene48.TermsRewrite;
        }

        public void SetDefaultOperator(Operator aOperator)
        {
            mParser.DefaultOperator = aOperator.mOperator;
        }

        public Query Parse(string aQuery)
        {
            return Query.Wrap(mParser.Parse(aQuery));
        }
    }

    /// <summary>A QueryParser whose words without field are looked for in several fields.</summary>
    public class MultiFieldQueryParser : QueryParser
    {
        public MultiFieldQueryParser(string[] aFields, Analyzer aAnalyzer)
            : base(new LClassic.MultiFieldQueryParser(Lucene48.Version, aFields, aAnalyzer.Lucene48)) { }
    }
}
