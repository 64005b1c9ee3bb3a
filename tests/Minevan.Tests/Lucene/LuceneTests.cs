/*
 * Exercises the project's Lucene.Net pieces: a Spanish analyzer, the indexing helper that
 * preprocesses field values, the highlighter, and a token filter that splits numbers joined to
 * words. Each call to BuildIndex writes a fresh two-document index in a new temporary directory,
 * with the fields laid out by Cube. Search parses queries against the "nombre" field with the same
 * analyzer used for indexing, so query terms and index terms are produced alike. ListStream stands
 * in for a tokenizer by feeding hand-built tokens to the filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lucene.Common.Data;
using Lucene.Common.Tools;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Highlight;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Xunit;

namespace Minevan.Tests.Lucene
{
	public class LuceneTests
	{
		/// <summary>Gives the tokens it was made with, as a tokenizer would.</summary>
		sealed class ListStream : TokenStream
		{
			private readonly Queue<Token> mTokens;
			public ListStream(params Token[] aTokens) { mTokens = new Queue<Token>(aTokens); }
			/// <summary>
			/// Returns null once the queue is empty, which is how a TokenStream signals its end.
			/// </summary>
			public override Token Next() { return mTokens.Count > 0 ? mTokens.Dequeue() : null; }
		}

		/// <summary>
		/// Shared by indexing, query parsing and highlighting. Using a different analyzer on one
		/// side could produce terms that don't match.
		/// </summary>
		private readonly Analyzer mAnalyzer = new SpanishStandardAnalyzer();

		/// <summary>An index of two cubes, written as the server's cube-data index builder writes it.</summary>
		private string BuildIndex()
		{
			string lPath = Path.Combine(Path.GetTempPath(), "minevan-lucene-" + Guid.NewGuid());
			Directory.CreateDirectory(lPath);
			// true creates a new index at the path.
			IndexWriter lWriter = new IndexWriter(lPath, mAnalyzer, true);
			lWriter.AddDocument(Cube("1", "Encuesta de Empleo", "2005-05-31", "7"));
			lWriter.AddDocument(Cube("2", "Censo de Población", "2006-01-15", "12"));
			lWriter.Optimize();
			// Closing the writer commits the documents, so searchers opened afterwards see them.
			lWriter.Close();
			return lPath;
		}

		private static Document Cube(string aID, string aName, string aDate, string aDimensions)
		{
			Document lDoc = new Document();
			// The id is indexed as one untokenized term, so only an exact value matches it.
			SgIndexingTools.AddFieldValue(lDoc, "id", aID, Field.Store.YES, Field.Index.UN_TOKENIZED);
			SgIndexingTools.AddFieldValue(lDoc, "nombre", aName, Field.Store.YES, Field.Index.TOKENIZED);
			// DateTimeYMD stores and indexes the date as yyyyMMdd, so "2005-05-31" becomes
			// "20050531".
			SgIndexingTools.AddFieldValue(lDoc, "fechadescarga", aDate, Field.Store.YES, Field.Index.UN_TOKENIZED,
				IndexValuePreprocessing.DateTimeYMD);
			// OrderPaddLeft pads the number on the left to four digits, so "7" becomes "0007" and
			// "12" becomes "0012".
			SgIndexingTools.AddFieldValue(lDoc, "numerodimensiones", aDimensions, Field.Store.YES, Field.Index.UN_TOKENIZED,
				IndexValuePreprocessing.OrderPaddLeft);
			return lDoc;
		}

		private Hits Search(IndexSearcher aSearcher, string aQuery)
		{
			return aSearcher.Search(new QueryParser("nombre", mAnalyzer).Parse(aQuery));
		}

		[Fact]
		public void IndexedDocumentsAreFoundWithTheirStoredFields()
		{
			IndexSearcher lSearcher = new IndexSearcher(BuildIndex());
			Hits lHits = Search(lSearcher, "empleo");
			Assert.Equal(1, lHits.Length());
			Assert.Equal("1", lHits.Doc(0).Get("id"));
			Assert.Equal("Encuesta de Empleo", lHits.Doc(0).Get("nombre"));
			Assert.Equal("20050531", lHits.Doc(0).Get("fechadescarga"));
			// Field-qualified queries must use the preprocessed form. Here cube 2's date finds its
			// padded dimension count.
			Assert.Equal("0012", Search(lSearcher, "fechadescarga:20060115").Doc(0).Get("numerodimensiones"));
			Assert.Equal(1, Search(lSearcher, "numerodimensiones:0007").Length());
			// OR matches either term, so both documents come back.
			Assert.Equal(2, Search(lSearcher, "empleo OR población").Length());
			// "de" is a Spanish stop word: it is neither indexed nor searched.
			Assert.Equal(0, Search(lSearcher, "de").Length());
			lSearcher.Close();
		}

		[Fact]
		public void DeletedDocumentIsGone()
		{
			string lPath = BuildIndex();
			IndexSearcher lSearcher = new IndexSearcher(lPath);
			// Id gives Lucene's internal document number, which is what the reader's delete takes.
			int lDocNum = Search(lSearcher, "censo").Id(0);
			IndexReader lReader = IndexReader.Open(lPath);
			// The delete goes through a separate reader and is written when that reader closes.
			lReader.DeleteDocument(lDocNum);
			lReader.Close();
			// The test expects the searcher opened before the delete to stop returning the deleted
			// document while still finding the other one.
			Assert.Equal(0, Search(lSearcher, "censo").Length());
			Assert.Equal(1, Search(lSearcher, "empleo").Length());
			lSearcher.Close();
		}

		[Fact]
		public void HighlightedFragmentCarriesTheMarks()
		{
			string lText = "Encuesta de Empleo";
			Query lQuery = new QueryParser("nombre", mAnalyzer).Parse("empleo");
			// SimpleHTMLFormatter wraps each matching term in the given tags, and QueryScorer
			// scores fragments by the query's terms.
			Highlighter lHighlighter = new Highlighter(new SimpleHTMLFormatter("<B>", "</B>"), new QueryScorer(lQuery));
			// A fragment size of 100 characters holds the whole 18-character text, so the best
			// fragment is the full string.
			lHighlighter.SetTextFragmenter(new SimpleFragmenter(100));
			// The text is analyzed again here. Token offsets place the marks in the original text,
			// so "Empleo" keeps its capital letter inside the tags.
			string lFragment = lHighlighter.GetBestFragment(mAnalyzer.TokenStream("nombre", new StringReader(lText)), lText);
			Assert.Equal("Encuesta de <B>Empleo</B>", lFragment);
		}

		[Fact]
		public void StrangeFixingFilterSplitsNumbersJoinedToWords()
		{
			string lNum = StandardTokenizerConstants.tokenImage[StandardTokenizerConstants.NUM];
			string lAlphanum = StandardTokenizerConstants.tokenImage[StandardTokenizerConstants.ALPHANUM];
			// Offsets 3 to 12 span the nine characters of "15kg/90ºC". The filter is expected to
			// split this token at the slash.
			TokenStream lStream = new StrangeFixingFilter(new ListStream(
				new Token("15kg/90ºC", 3, 12, lNum), new Token("1,5", 13, 16, lNum)));
			Token lToken = lStream.Next();
			Assert.Equal("15kg", lToken.TermText());
			// A piece that contains letters is retyped as ALPHANUM.
			Assert.Equal(lAlphanum, lToken.Type());
			Assert.Equal(3, lToken.StartOffset());
			// Offsets are recomputed for each piece: 3 + 4 = 7, and the second piece starts at 8,
			// just after the slash.
			Assert.Equal(7, lToken.EndOffset());
			lToken = lStream.Next();
			Assert.Equal("90ºC", lToken.TermText());
			Assert.Equal(8, lToken.StartOffset());
			Assert.Equal(12, lToken.EndOffset());
			// A number without letters is left whole.
			lToken = lStream.Next();
			Assert.Equal("1,5", lToken.TermText());
			Assert.Equal(lNum, lToken.Type());
			Assert.Null(lStream.Next());
		}
	}
}
