using System;
using Token = Lucene.Net.Analysis.Token;
using StandardTokenizerConstants = Lucene.Net.Analysis.Standard.StandardTokenizerConstants;
namespace Lucene.Net.Analysis
{
    /// <summary>
    /// <p>Applied after StandardTokenizer </p>
    /// This filter tries to fix the problem of text as:
    /// <ul>
    /// <li>Text:  "MineVan, collects, analyzes,and reports "</li>
    /// <li>Tokens: num, alphanum, etc... </li>
    /// </ul>
    /// The five first tokens have been splitted with the character ","
    /// The purpouse of this filter it's keep the same TermOffset end TermStartOffset in
    /// each token, and joined if it's a number, this filter change the token num to alfanum,
    /// and joined all tokens separeted by this character (,)
    /// It's not perfect, but it's fast, and use less resources.
    /// 
    /// Created date: 31-05-2005
    /// </summary>
    public sealed class StrangeFixingFilter : TokenFilter
    {
        private static readonly System.String NUM_TYPE = StandardTokenizerConstants.tokenImage[StandardTokenizerConstants.NUM];
        private static readonly System.String ALPHANUM_TYPE = StandardTokenizerConstants.tokenImage[StandardTokenizerConstants.ALPHANUM];
        //The characters that jointly the numbers
        private static readonly char[] SEPARATOR = new char[]{'/', '_', ',', ' ', ';', '?', '¿', '*', '+', '-', '"', '"', '@', '#', '$', '%', '&', '='};
        //the token that have this caracter is an ALPH instance
        private static readonly char[] ALPHACHARACTER = new char[]{'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'ñ', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z'};
        /// <summary>
        /// Holds the pieces of a split token not yet returned. It is emptied before the input is
        /// read again, so the pieces come out in text order.
        /// </summary>
        private System.Collections.Queue termQueue = new System.Collections.Queue();

        public StrangeFixingFilter(TokenStream aInput):base(aInput)
        {

        }
        
        public override Token Next()
        {
            if(termQueue.Count>0)
            {
                return (Token)termQueue.Dequeue();
            }
            Token nextToken = input.Next();

            //Is the last token
            if (nextToken == null)
            {
                return null;
            }
            string termText = nextToken.TermText();
            System.String type = nextToken.Type();

            if (type == NUM_TYPE)
            {
                //We are only interesting by the numbers which have alfa caracters like 15kg, 154/90ºC, well, if they dont have a alfa
                //caracter mainly inserted in the number we dont interesting
                if(termText.ToLower().IndexOfAny(ALPHACHARACTER)<0)
                {
                    return nextToken;
                }
                
                // A number with letters is cut at the separators, and each piece becomes an
                // ALPHANUM token with its own offsets. For example, "15kg/90" starting at offset
                // 100 gives "15kg" at 100 to 104 and "90" at 105 to 107.
                string[] tokens = termText.Split(SEPARATOR);
                // With no separator in the text, the token passes through unchanged and keeps its
                // NUM type.
                if(tokens.Length ==1)
                    return nextToken;
                else
                {
                    int start = nextToken.StartOffset();
                    int offset = 0;
                    for(int i =0;i<tokens.Length;i++)
                    {
                        System.String tokenString = tokens[i];
                        // The search starts after the previous piece, so a repeated piece such as
                        // "5" in "5a/5" gets its own later position.
                        offset = termText.IndexOf(tokenString,offset);
                        Lucene.Net.Analysis.Token tk = 
                            new Lucene.Net.Analysis.Token(tokenString,start+offset,start+offset+tokenString.Length,ALPHANUM_TYPE);
                        termQueue.Enqueue(tk);
                        offset += tokenString.Length;
                    }
                    return (Token)termQueue.Dequeue();
                }                              
            }
            else
            {
                return nextToken;
            }
        }
    }
}
