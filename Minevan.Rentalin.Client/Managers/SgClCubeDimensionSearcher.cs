/*
 * Runs Lucene searches over a cube index folder on disk and groups the hits by cube ID. Activate
 * opens a searcher and a reader on the index folder when it exists, and Deactivate closes them.
 * Every search returns null while the searcher is not activated. Searches, opening and closing all
 * take the same lock object, so they never overlap. GetCubesByTerm returns distinct cube IDs,
 * GetCubesDimensionByTerm maps cube IDs to distinct dimension names, and
 * GetCubesDimensionLevelByTerm maps cube IDs to highlighted fragments with optional related
 * values. The index location comes from the "IndexDir" setting or defaults to a folder under the
 * application directory.
 */
using System;
using System.Collections;
using System.IO;

using Minevan.Core.App;
using Minevan.Rentalin.Client.App;

using Lucene.Net;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.QueryParsers;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Highlight;

namespace Minevan.Rentalin.Client.Managers
{
	public class SgClCubeDimensionSearcher
	{
		#region Variables 
		/// <summary>
		/// Set to true only after both the searcher and the reader have opened.
		/// </summary>
		protected bool mActivated		= false;
        protected object mLockObject    = new object();
		protected bool mCantBeActivated = false;
		protected IndexSearcher mSearchTermSearcher		= null;
		protected IndexReader mSearchTermReader			= null;

		#endregion

		#region Constructors 

		/// <summary>
		/// If the index folder does not exist yet, the instance stays inactive until Activate is
		/// called again.
		/// </summary>
		public SgClCubeDimensionSearcher()
		{
			this.Activate();
		}
		#endregion

		#region Public Methods 

		public void DeleteIndex()
		{
			// Closing the searcher and reader first releases the index files before the recursive
			// delete removes the folder and all its contents.
			this.Deactivate();
			lock(mLockObject)
			{
				if(Directory.Exists(this.IndexPath))
				{
					DxApplication.Application.Log.Write(this,this.IndexPath+" BORRANDO index",DxLogLevel.INFO);
					Directory.Delete(this.IndexPath,true);
				}	
			}
		}
        
		public void Activate()
		{
			lock(mLockObject)
			{
				if (this.Activated)
				{
					return;
				}
				//No existe entonces no tenemos que iniciar los searchers;
				if (!Directory.Exists(this.IndexPath)) 
				{
					return;
				}
				// On failure the exception is logged at DEBUG level and mActivated stays false, so
				// a later Activate tries again.
				try 
				{
					mSearchTermSearcher	= new IndexSearcher(this.IndexPath);
					mSearchTermReader	= IndexReader.Open(this.IndexPath);
				} 
				catch (Exception lException) 
				{
					DxApplication.Application.Log.Write(this,"Ex\n"+lException,DxLogLevel.DEBUG);
					return;
				}
				mActivated = true;
			}
		}

		public void Deactivate()
		{
			lock(mLockObject)
			{
				if (!this.Activated)
				{
					return;
				}
				// The reader is closed together with the searcher because Activate opens them as a
				// pair.
				if (mSearchTermSearcher!=null)
				{
					mSearchTermSearcher.Close();
					mSearchTermReader.Close();
					mSearchTermSearcher	= null;
					mSearchTermReader	= null;
				}
				mActivated = false;
			}
		}
		#endregion

		#region Search methods 

		/// <summary>
		/// Parses aTerm against the dimension, level and term fields. Every stored value of those
		/// fields in each hit is highlighted with &lt;B&gt; tags, and only values for which the
		/// highlighter returns a fragment are kept. Results are keyed by the raw "cubeid" string,
		/// unlike the other searches, which parse it to int. aRelatedFields maps a field name to an
		/// ArrayList of other field names whose values are attached to matches in that field.
		/// Returns null when inactive or when no fragment was found.
		/// </summary>
		public Hashtable GetCubesDimensionLevelByTerm(string aTerm, Hashtable aRelatedFields)
		{   
			lock(mLockObject)
			{
				if (!this.Activated)
				{
					return null;
				}
				Hashtable lHits	= new Hashtable();
				
				StandardAnalyzer lStandardAnalyzer	= new StandardAnalyzer();
				
				string[] lFields = new string[]{"dimension","level","term"};
				MultiFieldQueryParser lMfqp = new MultiFieldQueryParser(lFields,lStandardAnalyzer);
				// A malformed query makes Parse throw, and the exception leaves this method.
				Query lQuery = lMfqp.Parse(aTerm);

				
				String lQueryText = lQuery.ToString();

				DxApplication.Application.Log.Write(this,"QUERY:"+lQueryText,DxLogLevel.INFO);
				Hits lHitsArr	= this.mSearchTermSearcher.Search(lQuery, Sort.INDEXORDER);
				
				SimpleHTMLFormatter lSimpleHTMLFormatter	= new SimpleHTMLFormatter("<B>","</B>");
				
				// Rewriting against the reader expands wildcard and prefix queries into concrete
				// terms that the scorer can find in the text.
				Highlighter lHighlighter	= new Highlighter(lSimpleHTMLFormatter,new QueryScorer(lQuery.Rewrite(this.mSearchTermReader)));
				
				// Text is cut into fragments of about 100 characters. GetBestFragment returns the
				// best-scoring one, or null when no query term occurs in the value.
				lHighlighter.SetTextFragmenter(new SimpleFragmenter(100));

				for(int i=0; i<lHitsArr.Length();i++)
				{

					Document lDoc	= lHitsArr.Doc(i);

					string lCubeID	= lDoc.Get("cubeid");
					TokenStream lTokenStream = null;
					String[] lFloatsAndNumbers =null;
					string lFragment;
					foreach(string lAnalysisField in lFields)
					{
						if(lDoc.GetFieldsCount() > 0)
						{
							lFloatsAndNumbers = lDoc.GetValues(lAnalysisField);
							lTokenStream	= null;
							lFragment		= null;
							foreach(string lFloatOrNumber in lFloatsAndNumbers)
							{						
								if (lFloatOrNumber != null) 
								{
									lTokenStream = lStandardAnalyzer.TokenStream(lAnalysisField, new StringReader(lFloatOrNumber));
									lFragment = lHighlighter.GetBestFragment(lTokenStream, lFloatOrNumber);

									if(lFragment!=null)
									{
										// Both branches build the same CubeResult and differ only
										// in whether the cube's list exists yet. For example, a
										// hit for cube "7" whose dimension and term values both
										// match produces one list with two entries, in the order
										// dimension, then term.
										if (lHits.ContainsKey(lCubeID))
										{
											ArrayList lResults	= (ArrayList)lHits[lCubeID];
											CubeResult lCubeResult	= new CubeResult();
											lCubeResult.Field		= lAnalysisField;
											lCubeResult.Term		= lFragment;
											/*se recorren los campos relacionados que se recibieron como parámetro y se buscan en el hit actual los valores que
											 * tienen y se agregan al resultado*/
											if(aRelatedFields!=null && aRelatedFields.Count>0 && aRelatedFields.ContainsKey(lAnalysisField))
											{
												ArrayList lAnalysisFieldRelatedFields	= (ArrayList)aRelatedFields[lAnalysisField];
												foreach(string lRelatedFieldName in lAnalysisFieldRelatedFields)
												{
													String[] lRelatedFieldsValues	= lDoc.GetValues(lRelatedFieldName);
													if(lRelatedFieldsValues!=null && lRelatedFieldsValues.Length>0)
													{
														CubeResult lRelatedCubeResult	= new CubeResult();
														lRelatedCubeResult.Field		= lRelatedFieldName;
														// Only the first stored value of each related field
														// is attached; related fields with no value are
														// skipped.
														lRelatedCubeResult.Term			= lRelatedFieldsValues[0];
														lCubeResult.Related.Add(lRelatedCubeResult);
													}
												}
											}
											lResults.Add(lCubeResult);
											lHits[lCubeID]	= lResults;
										}
										else
										{
											ArrayList lResults	= new ArrayList();
											CubeResult lCubeResult	= new CubeResult();
											lCubeResult.Field		= lAnalysisField;
											lCubeResult.Term		= lFragment;
											/*se recorren los campos relacionados que se recibieron como parámetro y se buscan en el hit actual los valores que
											 * tienen y se agregan al resultado*/
											if(aRelatedFields!=null && aRelatedFields.Count>0 && aRelatedFields.ContainsKey(lAnalysisField))
											{
												ArrayList lAnalysisFieldRelatedFields	= (ArrayList)aRelatedFields[lAnalysisField];
												foreach(string lRelatedFieldName in lAnalysisFieldRelatedFields)
												{
													String[] lRelatedFieldsValues	= lDoc.GetValues(lRelatedFieldName);
													if(lRelatedFieldsValues!=null && lRelatedFieldsValues.Length>0)
													{
														CubeResult lRelatedCubeResult	= new CubeResult();
														lRelatedCubeResult.Field		= lRelatedFieldName;
														lRelatedCubeResult.Term			= lRelatedFieldsValues[0];
														lCubeResult.Related.Add(lRelatedCubeResult);
													}
												}
											}
											lResults.Add(lCubeResult);
											lHits[lCubeID]		= lResults;
										}
									}
								}
							}
						}
					}
				}

				if (lHits.Count>0)
				{
					return lHits;
				}
				else
				{
					return null;
				}
			}
		}
		/// <summary>
		/// A cube's dimension is added only once even if several hits repeat it. For example, hits
		/// (3, "A"), (3, "A"), (5, "B") produce {3: ["A"], 5: ["B"]}.
		/// </summary>
		public Hashtable GetCubesDimensionByTerm(string aTerm)
		{   
			lock(mLockObject)
			{
				if (!this.Activated)
				{
					return null;
				}
			
				Hashtable lCubeHashtable			= new Hashtable();
				QueryParser lQueryParser			= new QueryParser("term", new StandardAnalyzer());
				Query lQuery						= lQueryParser.Parse(aTerm);

				Hits lHits							= mSearchTermSearcher.Search(lQuery, Sort.INDEXORDER);

				for(int i=0; i<lHits.Length();i++)
				{
					Document lDoc	= lHits.Doc(i);
					
					int lCubeID		= int.Parse(lDoc.Get("cubeid"));
					string lDimension	= lDoc.Get("dimension");
					
					if(lCubeHashtable.ContainsKey(lCubeID))
					{
						ArrayList lDimensions		= (ArrayList)lCubeHashtable[lCubeID];
						if(!lDimensions.Contains(lDimension))
						{
							lDimensions.Add(lDimension);
						}

						// The list is changed in place, so this assignment leaves the table as it
						// was.
						lCubeHashtable[lCubeID]		= lDimensions;
					}
					else
					{
						ArrayList lDimensions		= new ArrayList();
						lDimensions.Add(lDimension);
						lCubeHashtable[lCubeID]		= lDimensions;
					}	

				}
			
				if(lCubeHashtable.Count == 0) { return null; }
			
				return lCubeHashtable;
			}
		}

		public ArrayList GetCubesByTerm(string aTerm)
		{   
			lock(mLockObject)
			{
				if (!this.Activated)
				{
					return null;
				}
				ArrayList lCubes				= new ArrayList();
				// Only an exactly empty term is rejected before parsing; a whitespace-only term
				// still goes to the parser.
				if(aTerm == "") { return null; }

				QueryParser lQueryParser		= new QueryParser("term", new StandardAnalyzer());
				Query lQuery					= lQueryParser.Parse(aTerm);

				// INDEXORDER returns hits in the order documents were added, not by relevance, so
				// cube IDs appear in the order of their first indexed document.
				Hits lHits						= mSearchTermSearcher.Search(lQuery, Sort.INDEXORDER);

				for(int i=0; i < lHits.Length(); i++)
				{
					Document lDoc = lHits.Doc(i);

					int lCubeID = int.Parse(lDoc.Get("cubeid"));

					// ArrayList.Contains compares the boxed ints by value, so each cube ID is
					// listed once.
					if(!lCubes.Contains(lCubeID))
					{
						lCubes.Add(lCubeID);
					}
				}
			
				if(lCubes.Count == 0) { return null; }
			
				return lCubes;
			}
		}
		#endregion
		public struct DimensionLevel
		{
			public string Dimension;
			public string Level;
			public string Term;
		}
        /// <summary>
        /// Field is the matched field name. Term holds the highlighted fragment, or for related
        /// entries the raw first value. Related starts empty, so callers can add to it straight
        /// away.
        /// </summary>
        public class CubeResult
        {
            public string Field;
            public string Term;
            public ArrayList Related;

            public CubeResult()
            {
                this.Related    = new ArrayList();
            }
        }
		#region Properties 
		/// <summary>
		/// All paths are rebuilt from BasePath on every read, so a changed "IndexDir" setting
		/// applies on the next access.
		/// </summary>
		public string IndexZipPath
		{
			get
			{
				return this.BasePath + "\\IndexDir.zip";
			}
		}
		public string IndexPath
		{
			get
			{
				return this.BasePath + "\\Busqueda";
			}
		}
		public string SearchPath
		{
			get
			{
				return this.BasePath;
			}
		}
		/// <summary>
		/// A missing or blank setting falls back to "CubeIndexes" appended directly to the
		/// application base directory. One trailing backslash is removed so that later appends do
		/// not double it: "D:\Idx\" becomes "D:\Idx", and IndexPath becomes "D:\Idx\Busqueda".
		/// </summary>
		protected string BasePath
		{
			// si no hay ninguna configuracion usa el directorio actual de la aplicacion 
			get
			{
				string lCubeIndexDir = SgClApplication.Application.ConfigurationReader["IndexDir"];
				if ((lCubeIndexDir	== null) || (lCubeIndexDir.Trim().Length == 0))
				{
					lCubeIndexDir		= AppDomain.CurrentDomain.BaseDirectory+"CubeIndexes";	 
				}
				else
				{
					if (lCubeIndexDir.EndsWith("\\") ) 
					{
						lCubeIndexDir = lCubeIndexDir.Remove(lCubeIndexDir.Length - 1, 1);
					}
				}
				return lCubeIndexDir;
			}
		}
		
		public bool CantBeActivated
		{
			get
			{
				return mCantBeActivated;
			}
			set
			{
				mCantBeActivated = value;
			}
		}

		/// <summary>
		/// The setter acts only on a change. Setting it to true can still leave it false when the
		/// index folder is missing or fails to open.
		/// </summary>
		public bool Activated
		{
			get
			{
				return mActivated;
			}
			set
			{
				if (value != mActivated)
				{	
					if (value)
					{
						this.Activate();
					}
					else
					{	
						this.Deactivate();
					}
				}
			}
		}
		#endregion
	}
}
