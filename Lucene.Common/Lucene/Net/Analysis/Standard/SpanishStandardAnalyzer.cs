using System.IO;

namespace Lucene.Net.Analysis.Standard
{
    /// <summary>
    /// Standard analyzer for Spanish text: <see cref="StandardTokenizer"/>, then <see cref="StrangeFixingFilter"/>
    /// (numbers joined with letters are split into words), then lower case, then the Spanish stop words.
    /// Used to build the cube-data index (server) and to search it and highlight its results (client).
    /// </summary>
    public class SpanishStandardAnalyzer : StandardAnalyzer
    {
        #region Fields
        /// <summary>Spanish words too common to be searched (lower case, with and without accents as written).</summary>
        public static readonly string[] SPANISH_STOP_WORDS = new string[]
        {
            "a", "al", "ante", "bajo", "con", "contra", "de", "del", "desde", "durante", "en", "entre", "hacia",
            "hasta", "mediante", "para", "por", "segun", "según", "sin", "sobre", "tras",
            "el", "la", "lo", "los", "las", "un", "una", "unos", "unas",
            "y", "e", "o", "u", "ni", "que", "pero", "sino", "como", "cuando", "donde", "si", "porque", "pues",
            "se", "su", "sus", "le", "les", "me", "te", "nos", "os", "mi", "mis", "tu", "tus",
            "es", "son", "ser", "fue", "era", "ha", "han", "hay", "esta", "este", "esto", "estos", "estas",
            "ese", "esa", "eso", "esos", "esas", "muy", "mas", "más", "ya", "no"
        };

        /// <summary>
        /// Kept so TokenStream can build its own StopFilter with the same list the base class was
        /// given.
        /// </summary>
        private readonly string[] mStopWords;
        #endregion

        #region Constructors
        /// <summary>Analyzer with the Spanish stop words.</summary>
        public SpanishStandardAnalyzer() : this(SPANISH_STOP_WORDS) { }

        /// <summary>Analyzer with the given stop words (lower case).</summary>
        /// <param name="aStopWords">Words left out of the token streams.</param>
        public SpanishStandardAnalyzer(string[] aStopWords) : base(aStopWords)
        {
            mStopWords = aStopWords;
        }
        #endregion

        #region Analyzer
        /// <summary>The tokens of the text that the reader gives, for the field.</summary>
        /// <param name="aFieldName">Field of the text (all fields are analyzed alike).</param>
        /// <param name="aReader">Source of the text.</param>
        public override TokenStream TokenStream(string aFieldName, TextReader aReader)
        {
            // The order matters. StrangeFixingFilter needs the NUM and ALPHANUM types that
            // StandardTokenizer gives. Lower casing must run before the stop filter because the
            // stop list is lower case, so "De" is dropped as well as "de".
            TokenStream lResult = new StandardTokenizer(aReader);
            lResult = new StrangeFixingFilter(lResult);
            lResult = new LowerCaseFilter(lResult);
            lResult = new StopFilter(lResult, mStopWords);
            return lResult;
        }
        #endregion
    }
}
