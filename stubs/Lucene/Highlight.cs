// Stand-in for the Lucene.Net 2.0 contrib Highlighter (not served by any registry): only the members Minevan calls,
// done by Lucene.Net.Highlighter 4.8.0-beta00017 (extern alias LuceneNet48).
extern alias LuceneNet48;
using Lucene.Net.Analysis;
using Lucene.Net.Search;
using LHighlight = LuceneNet48::Lucene.Net.Search.Highlight;

namespace Lucene.Net.Highlight
{
    /// <summary>Marks up the words of a text that match a query.</summary>
    public abstract class Formatter
    {
        internal abstract LHighlight.IFormatter Lucene48 { get; }
    }

    /// <summary>Scores text fragments against a query.</summary>
    public abstract class Scorer
    {
        internal abstract LHighlight.IScorer Lucene48 { get; }
    }

    /// <summary>Encodes the text of a fragment around the marked-up words.</summary>
    public abstract class Encoder
    {
        internal abstract LHighlight.IEncoder Lucene48 { get; }
    }

    /// <summary>Splits text into fragments.</summary>
    public abstract class Fragmenter
    {
        internal abstract LHighlight.IFragmenter Lucene48 { get; }
    }

    /// <summary>Puts a matching word between a pre and a post tag.</summary>
    public class SimpleHTMLFormatter : Formatter
    {
        private readonly LHighlight.SimpleHTMLFormatter mFormatter;

        public SimpleHTMLFormatter(string aPreTag, string aPostTag)
        {
            mFormatter = new LHighlight.SimpleHTMLFormatter(aPreTag, aPostTag);
        }

        internal override LHighlight.IFormatter Lucene48 { get { return mFormatter; } }
    }

    /// <summary>Writes the text as HTML (markup characters as entities).</summary>
    public class SimpleHTMLEncoder : Encoder
    {
        private readonly LHighlight.SimpleHTMLEncoder mEncoder = new LHighlight.SimpleHTMLEncoder();

        internal override LHighlight.IEncoder Lucene48 { get { return mEncoder; } }
    }

    /// <summary>Scores fragments by the query's terms (of any field) that they hold.</summary>
    public class QueryScorer : Scorer
    {
        private readonly LHighlight.QueryTermScorer mScorer;

        /// <summary>Scorer for a query (rewritten, so that prefix queries have their terms).</summary>
        public QueryScorer(Query aQuery)
        {
            mScorer = new LHighlight.QueryTermScorer(aQuery.mQuery);
        }

        internal override LHighlight.IScorer Lucene48 { get { return mScorer; } }
    }

    /// <summary>Fragments of about the same size.</summary>
    public class SimpleFragmenter : Fragmenter
    {
        private readonly LHighlight.SimpleFragmenter mFragmenter;

        public SimpleFragmenter(int aFragmentSize)
        {
            mFragmenter = new LHighlight.SimpleFragmenter(aFragmentSize);
        }

        internal override LHighlight.IFragmenter Lucene48 { get { return mFragmenter; } }
    }

    /// <summary>Picks the best fragments of a text and marks its matching words up.</summary>
    public class Highlighter
    {
        private readonly LHighlight.Highlighter mHighlighter;

        public Highlighter(Formatter aFormatter, Scorer aScorer)
        {
            mHighlighter = new LHighlight.Highlighter(aFormatter.Lucene48, aScorer.Lucene48);
        }

        public Highlighter(Formatter aFormatter, Encoder aEncoder, Scorer aScorer)
        {
            mHighlighter = new LHighlight.Highlighter(aFormatter.Lucene48, aEncoder.Lucene48, aScorer.Lucene48);
        }

        public void SetTextFragmenter(Fragmenter aFragmenter)
        {
            mHighlighter.TextFragmenter = aFragmenter.Lucene48;
        }

        /// <summary>The best fragment of <paramref name="aText"/>, marked up; null when no word matches.
        /// <paramref name="aTokenStream"/> holds the tokens of <paramref name="aText"/> and is closed afterwards.</summary>
        public string GetBestFragment(TokenStream aTokenStream, string aText)
        {
            return mHighlighter.GetBestFragment(new OldStreamTokenizer(aTokenStream, new System.IO.StringReader(aText)), aText);
        }
    }
}
