using System;
using System.Collections;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;

using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.Managers
{
	/// <summary>
	/// Local Lucene index of the models (fields id, type, name, description, creationuserid, creationdate,
	/// modificationdate, see SgClModelManager.AddToIndex): built from the main model, or replaced by the zip the
	/// server sends; searched by the model managers.
	/// </summary>
	public class SgClModelSearcher
	{
		#region Attributes
		/// <summary>Model managers indexed (those with a search type).</summary>
		private static readonly string[] MANAGERS = { "ReportModelManager", "ReportBookModelManager", "CubeModelManager", "DataMartModelManager",
			"DataSourceModelManager", "RepositoryModelManager", "JobModelManager", "TaskModelManager", "ToolModelManager",
			"ToolFileModelManager", "UserModelManager", "UserRoleModelManager" };

		protected object mLockObject = new object();
		protected IndexSearcher mSearcher;
		protected SgClSearcherState mState = SgClSearcherState.Inactive;
		protected bool mQueryStarted;

		/// <summary>Raised when the state changes.</summary>
		public event ModelSearcherStateChanged StateChanged;
		#endregion

		#region Constructor
		/// <summary>Opens the index, building it from the main model when it is missing.</summary>
		/// <param name="aRebuildIndex">Build the index from the main model even if one exists.</param>
		/// <param name="aDeleteIndex">Drop the existing index first.</param>
		public SgClModelSearcher(bool aRebuildIndex, bool aDeleteIndex)
		{
			// Deleting first makes the folder missing, so the check below then forces a rebuild.
			if (aDeleteIndex)
				DeleteIndex();
			if (aRebuildIndex || !Directory.Exists(IndexPath))
				BuildIndex();
			// This does nothing when building failed to leave a folder behind.
			Activate();
		}
		#endregion

		#region Properties
		/// <summary>Folder of the index (DataPath\ModelsIndex\Busqueda).</summary>
		public string IndexPath
		{
			get { return Path.Combine(SgClApplication.Application.ConfigurationReader["DataPath"], Path.Combine("ModelsIndex", "Busqueda")); }
		}

		/// <summary>State of the searcher.</summary>
		public SgClSearcherState State
		{
			get { return mState; }
		}

		/// <summary>Whether a query is running (set by the search thread).</summary>
		public bool QueryStarted
		{
			get { return mQueryStarted; }
			set
			{
				mQueryStarted = value;
				// When a query ends, the state falls back to Active or Inactive depending on
				// whether a searcher is open.
				SetState(value ? SgClSearcherState.Querying : (mSearcher != null ? SgClSearcherState.Active : SgClSearcherState.Inactive));
			}
		}
		#endregion

		#region Index
		/// <summary>Opens the index for searching (does nothing when there is none).</summary>
		public void Activate()
		{
			lock (mLockObject)
			{
				// If the index cannot be opened, the error is logged and mSearcher stays null, so
				// searches return no hits.
				if (mSearcher != null || !Directory.Exists(IndexPath))
					return;
				try
				{
					mSearcher = new IndexSearcher(IndexPath);
					SetState(SgClSearcherState.Active);
				}
				catch (Exception e)
				{
					SgClApplication.Application.Log.Write(this, "Models index could not be opened\n" + e, DxLogLevel.Error);
				}
			}
		}

		/// <summary>Closes the index.</summary>
		public void Deactivate()
		{
			lock (mLockObject)
			{
				if (mSearcher == null)
					return;
				mSearcher.Close();
				mSearcher = null;
				SetState(SgClSearcherState.Inactive);
			}
		}

		/// <summary>Deletes the index.</summary>
		public void DeleteIndex()
		{
			// The searcher is closed before its folder is removed. Deactivate takes the same lock,
			// which is reentrant in C#.
			Deactivate();
			lock (mLockObject)
			{
				if (Directory.Exists(IndexPath))
					Directory.Delete(IndexPath, true);
			}
		}

		/// <summary>Builds the index from the models of the main model.</summary>
		public void BuildIndex()
		{
			Deactivate();
			lock (mLockObject)
			{
				SetState(SgClSearcherState.Updating);
				Directory.CreateDirectory(IndexPath);
				// Passing true creates a new index and overwrites whatever is already in the
				// folder.
				IndexWriter lWriter = new IndexWriter(IndexPath, new SpanishStandardAnalyzer(), true);
				try
				{
					foreach (string lName in MANAGERS)
					{
						// Every name in MANAGERS must be a property of SgMainModel. A missing one
						// throws here, outside the inner try, and aborts the whole build.
						SgClModelManager lManager = typeof(SgMainModel).GetProperty(lName).GetValue(SgMainModel.MainModel, null) as SgClModelManager;
						try
						{
							if (lManager != null && lManager.GetSearchType() != null)
								lManager.AddToIndex(lWriter);
						}
						catch (Exception e)
						{
							// A manager that fails is logged and skipped; the others are still
							// indexed.
							SgClApplication.Application.Log.Write(this, lName + " could not be indexed\n" + e, DxLogLevel.Warning);
						}
					}
					lWriter.Optimize();
				}
				finally
				{
					// The writer is closed and the state reset even when the build throws. In that
					// case the Activate below does not run.
					lWriter.Close();
					SetState(SgClSearcherState.Inactive);
				}
			}
			Activate();
		}

		/// <summary>Replaces the index with the one in a zip sent by the server.</summary>
		public void UpdateIndexWithZipFile(string aZipPath)
		{
			DeleteIndex();
			lock (mLockObject)
			{
				SetState(SgClSearcherState.Updating);
				// the server's zip holds the folder itself (Busqueda/...)
				new FastZip().ExtractZip(aZipPath, Path.GetDirectoryName(IndexPath), null);
				SetState(SgClSearcherState.Inactive);
			}
			Activate();
		}
		#endregion

		#region Search
		/// <summary>
		/// Adds to <paramref name="aResults"/> the models of type <paramref name="aItemType"/> whose fields hold the words,
		/// filtered by field 1 (equal) and fields 2, 3 (from Gte, up to but not including Lt, as integers).
		/// </summary>
		public DxSearchResults2 SearchModels(string aItemType, string aResultField, string aWords, ArrayList aFields,
			object aSortField, object aSortDesc, string aField1, string aValue1, string aField2, string aValue2Gte, string aValue2Lt,
			string aField3, string aValue3Gte, string aValue3Lt, DxSearchResults2 aResults)
		{
			DxSearchResults2 lResults = aResults == null ? new DxSearchResults2() : aResults;
			// Results passed in are added to, not replaced, so one object can gather several item
			// types. Blank words or an empty field list add nothing.
			if (aWords == null || aWords.Trim() == "" || aFields == null || aFields.Count == 0)
				return lResults;
			DateTime lStart = DateTime.Now;
			lock (mLockObject)
			{
				if (mSearcher == null)
					return lResults;
				Query lQuery;
				try
				{
					// Words that cannot be parsed are logged and treated as no match.
					lQuery = new MultiFieldQueryParser((string[])aFields.ToArray(typeof(string)), new SpanishStandardAnalyzer()).Parse(aWords);
				}
				catch (Exception e)
				{
					SgClApplication.Application.Log.Write(this, "Search words not understood: " + aWords + "\n" + e, DxLogLevel.Warning);
					return lResults;
				}
				Hits lHits = mSearcher.Search(lQuery);
				for (int i = 0; i < lHits.Length(); i++)
				{
					Document lDoc = lHits.Doc(i);
					// The type is compared ignoring case, but field 1 must match exactly. A
					// document without field 1 fails the test unless aValue1 is null.
					if (!String.Equals(lDoc.Get("type"), aItemType, StringComparison.OrdinalIgnoreCase)
						|| (aField1 != null && lDoc.Get(aField1) != aValue1)
						|| !InRange(lDoc, aField2, aValue2Gte, aValue2Lt) || !InRange(lDoc, aField3, aValue3Gte, aValue3Lt))
						continue;
					// aResultField must hold an integer in every matching document, or int.Parse
					// throws out of the search.
					lResults.AddResult(aItemType, new DxSearchResult(int.Parse(lDoc.Get(aResultField)), aItemType));
					lResults.Count++;
				}
			}
			// This adds to Milliseconds, so a shared results object collects the total time of all
			// its searches.
			lResults.Milliseconds += (int)(DateTime.Now - lStart).TotalMilliseconds;
			return lResults;
		}

		private static bool InRange(Document aDoc, string aField, string aGte, string aLt)
		{
			if (aField == null)
				return true;
			long lValue;
			// When a range is asked for, documents where the field is missing or not an integer
			// are left out.
			if (!Int64.TryParse(aDoc.Get(aField), out lValue))
				return false;
			// For example, Gte "10" and Lt "20" accept 10 to 19 and reject 20. A bound that is not
			// a number throws.
			return (aGte == null || lValue >= Int64.Parse(aGte)) && (aLt == null || lValue < Int64.Parse(aLt));
		}

		private void SetState(SgClSearcherState aState)
		{
			SgClSearcherState lPrevious = mState;
			mState = aState;
			// The event fires only on a real change. When it comes from Activate, Deactivate or
			// BuildIndex, handlers run while mLockObject is held.
			if (lPrevious != aState && StateChanged != null)
				StateChanged(this, new SgClSearcherStateChangedEventArgs(lPrevious, aState));
		}
		#endregion
	}
}
