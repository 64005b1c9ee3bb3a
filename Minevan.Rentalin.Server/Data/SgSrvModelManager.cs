/*
 * Gives database-backed model managers their common storage, search and full-text index behaviour,
 * built on a table name and a row-to-model mapping that each subclass supplies. Reads, inserts,
 * updates and deletes go through the server application's database manager, and add and remove
 * operations then raise the base manager's change events. Searches build a LIKE query over the
 * parameters' non-boolean attributes and return the matching ids. Lucene index documents are keyed
 * by an "id" and a "type" field, and removal looks them up again by those same two fields.
 */
using System;
using System.Xml;
using System.Collections;
using System.Data;

using Minevan.Core.App;
using Minevan.Core.Db;
using Minevan.Core.Data;

using Minevan.XTral.DataBase;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;

using Minevan.Rentalin.Server.App;

using Lucene.Net.Search;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis;


namespace Minevan.Rentalin.Server.Data
{
	/// <summary>
	/// Subclasses provide DbTableName, GetModelFromDataRow and usually SearchItemType; every other
	/// member here builds on those.
	/// </summary>
	public abstract class SgSrvModelManager : SgModelManager
	{
		public SgSrvModelManager()
		{
		}

    #region protected properties
    /// <summary>
    /// Same connector object that the query methods reach through the full application path; only
    /// the search-query builder and EscapeSqlString use this shortcut.
    /// </summary>
    protected IDxDbConnector DbConnector
    {
      get {
        return SgSrvApplication.Application.DatabaseManager.Connector;
      }
    }
    #endregion

    #region abstract properties

    /// <summary>
    /// Written between two ParameterEnclosingChar characters in every query, so it should be the
    /// bare table name.
    /// </summary>
    public abstract string DbTableName { get; }

    /// <summary>
    /// Called once per result row by GetModelByID and GetModels, so it must build a complete model
    /// from that single row.
    /// </summary>
    public abstract DxModel GetModelFromDataRow(DataRow aRow);

    #endregion

    #region model operations
    //----------------------------------------------------------------------------------------------
    /// <summary>
    /// Return the searcheable model with identifier aID from the manager
    /// </summary>
		public override DxModel GetModelByID(int aID)
		{
      // aID is an int, so it is appended as a plain numeric literal, for example "... WHERE id =
      // 42".
      string lSQLQuery = "SELECT * FROM " + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
        + DbTableName + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
        + " WHERE id = " + aID; 
      DataSet lDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQLQuery);

      // An empty DataSet and a table with no rows both mean that no model has this id.
      if (lDataSet.Tables.Count == 0)
        return null;

      int lTableIndex = 0;
      // With two or more tables the second one holds the rows, because the first is taken to be
      // metadata: two tables give index 1, one table gives index 0.
      if (lDataSet.Tables.Count > 1)
        lTableIndex++; // metadata exists

      DataTable lTable = lDataSet.Tables[lTableIndex];
      if (lTable.Rows.Count == 0)			
        return null;		

      return GetModelFromDataRow(lTable.Rows[0]);
    }
    //----------------------------------------------------------------------------------------------
		public override void AddModel(DxModel aModel)
		{
      // The insert runs before the event is raised, so listeners only hear about a model that has
      // already been stored.
      SgSrvApplication.Application.DatabaseManager.InsertModel(aModel);

      OnModelAdded(new DxModelUpdatedEventArgs(aModel, DxModelUpdateType.eAdded));
    }
    //----------------------------------------------------------------------------------------------
		public override void UpdateModel(DxModel aModel)
		{
      SgSrvApplication.Application.DatabaseManager.UpdateModel(aModel);

      // Raised through OnModelAdded, with eModified as the update type that tells listeners this
      // was an update.
      OnModelAdded(new DxModelUpdatedEventArgs(aModel, DxModelUpdateType.eModified));
    }
    //----------------------------------------------------------------------------------------------
		public override IList GetModels()
		{
      // No WHERE clause, so every row of the table is read and turned into a model.
      string lSQLQuery = "SELECT * FROM " + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
        + DbTableName + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      DataSet lDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQLQuery);

      // An empty list is returned instead of null, so callers can always iterate the result.
      if (lDataSet.Tables.Count == 0)
        return new ArrayList();

      int lTableIndex = 0;
      if (lDataSet.Tables.Count > 1)
        lTableIndex++; // metadata exists

      DataTable lTable = lDataSet.Tables[lTableIndex];
      int lRowsCount = lTable.Rows.Count;
      if (lRowsCount == 0)			
        return new ArrayList();		

			ArrayList lModels = new ArrayList();

			// Rows are mapped in table order, and each row becomes exactly one model.
			for (int i=0; i<lRowsCount; i++) 
			{
				DataRow lRow = lTable.Rows[i];
          lModels.Add(GetModelFromDataRow(lRow));
			}

			return lModels;
		}
    //----------------------------------------------------------------------------------------------
		public override IList GetModels(IList aIDs)
		{
			ArrayList lModels = new ArrayList();

      // Each element is unboxed to int, so a non-int entry throws InvalidCastException. Every id
      // costs one query, and an id with no row adds a null entry, so the result stays aligned with
      // aIDs.
      foreach (int i in aIDs) {
        lModels.Add(GetModelByID(i));
      }

			return  lModels;
		}
    //----------------------------------------------------------------------------------------------
		public override void RemoveModel(int aID)
		{		
			// The model is read before the delete so the removal event can carry it; when no row
			// matches, lModel is null and the delete and the event still run.
			DxModel lModel = GetModelByID(aID);
			string lSQLQuery = "DELETE FROM " + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar 
        + DbTableName + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
        + " WHERE id = " + aID;

			SgSrvApplication.Application.DatabaseManager.ExecuteNonQuery(lSQLQuery);

      OnModelRemoved(new DxModelUpdatedEventArgs(lModel, DxModelUpdateType.eDeleted));
		}
    //----------------------------------------------------------------------------------------------
    public override bool ContainsModelByID(int aID) 
    {
      // Same query as GetModelByID, but it only checks whether a row exists and builds no model.
      string lSQLQuery = "SELECT * FROM " + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
        + DbTableName + 
        SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar
        + " WHERE id = " + aID; 
      DataSet lDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQLQuery);

      if (lDataSet.Tables.Count == 0)
        return false;

      int lTableIndex = 0;
      if (lDataSet.Tables.Count > 1)
        lTableIndex++; // metadata exists

      DataTable lTable = lDataSet.Tables[lTableIndex];
      if (lTable.Rows.Count == 0)			
        return false;		

      return true;
    }
    //----------------------------------------------------------------------------------------------
    /// <summary>
    /// Busca los ids directamente en la base de datos....
    /// </summary>
		public override SgSearchResults SearchModels(SgSearchParameters aSearchParameters)
		{
      // An empty results object is returned when nothing matches, never null.
      SgSearchResults lSearchResults = new SgSearchResults();

      string lSQLQuery = GetSQLSearchQueryForSearchParameters(aSearchParameters);

      DataSet lDataSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQLQuery);

      if (lDataSet.Tables.Count == 0)
        return lSearchResults;

      int lTableIndex = 0;
      if (lDataSet.Tables.Count > 1)
        lTableIndex++; // metadata exists

      DataTable lTable = lDataSet.Tables[lTableIndex];

      int lRowsCount = lTable.Rows.Count;
      if (lRowsCount == 0)			
        return lSearchResults;		

			for (int i=0; i<lRowsCount; i++) 
			{
				DataRow lRow = lTable.Rows[i];
        // Each id is filed under the search item type's name, taken from the parameters rather
        // than from this manager's SearchItemType.
        lSearchResults.AddResult(aSearchParameters.SearchItemType.ToString(),lRow["id"]);
			}
      
      return lSearchResults;
		}
    //----------------------------------------------------------------------------------------------
		public override SgSearchResults SearchModels(XmlDocument aSearchParametersDocument)
		{
      // The XML overload only parses the document element into parameters and then runs the same
      // search.
      SgSearchParameters lSearchParameters = new SgSearchParameters(aSearchParametersDocument.DocumentElement);
      return SearchModels(lSearchParameters);
    }
    //----------------------------------------------------------------------------------------------
		protected virtual string GetSQLSearchQueryForSearchParameters(SgSearchParameters aSearchParameters)
		{
      // Builds "SELECT id FROM <table> WHERE (<clauses joined by OR> )", then appends optional
      // user and date filters joined by AND.
      string lSQLQuery = "SELECT id FROM " +
        DbConnector.ParameterEnclosingChar
        + DbTableName +
        DbConnector.ParameterEnclosingChar
        + " WHERE (";
      
      Hashtable lAttributes = aSearchParameters.GetSearchAttributes();

      ICollection lAttributeKeys = lAttributes.Keys;
      int i = 0;
      // Hashtable key order is unspecified, but the clauses are joined by OR, so their order does
      // not change the result.
      foreach (string lAttributeKey in lAttributeKeys) 
      {
        // The counter only increases when a clause is written, so skipped boolean attributes never
        // leave a stray leading " OR ".
        if (i > 0)
          lSQLQuery += " OR ";
        
        Type lAttributeType = (Type)lAttributes[lAttributeKey];
        
        // Boolean attributes get no clause, because a text LIKE match does not apply to them.
        if (!lAttributeType.Equals(typeof(bool)))
        {
          // Example: for attributes name and description with search words "ab", each clause
          // compares the upper-cased column against the upper-cased, normalized words wrapped in
          // wildcards, and the two clauses are joined by " OR ".
          lSQLQuery += DbConnector.UpperWord + "(" + lAttributeKey + ") LIKE " + DbConnector.UpperWord + "(" + DbConnector.StringEnclosingChar + DbConnector.WildcardChar + EscapeSqlString(DbConnector.Normalize(aSearchParameters.SearchWords)) + DbConnector.WildcardChar + DbConnector.StringEnclosingChar + ")";
          i++;
        }
      }

      lSQLQuery += " )";

      // A UserId of zero or below means no owner filter; a positive id, for example 5, adds " AND
      // creationuserid = 5".
      if (aSearchParameters.UserId > 0)
      	lSQLQuery += " AND creationuserid = " +  aSearchParameters.UserId;

      DxApplication.Application.Log.Write(this, "Update type:{0}", 
                                                 DxLogLevel.eDebug, 
                                                 aSearchParameters.UpdateType);

      // Only creation-date and modification-date update types add a date filter, and both use the
      // same minimum date, turned into an integer date; any other type adds nothing.
      switch (aSearchParameters.UpdateType) 
      {
        case DxSearchParameters.DxSearchItemUpdateType.eCreationDate:
          lSQLQuery += " AND creationdate >= " + SgDateTimeTools.ToIntDate(aSearchParameters.GetModificationMinDate());
          break;
        case DxSearchParameters.DxSearchItemUpdateType.eModificationDate:
          lSQLQuery += " AND lastchangedate >= " + SgDateTimeTools.ToIntDate(aSearchParameters.GetModificationMinDate());
          break;
      }

      return lSQLQuery;
    }
    //----------------------------------------------------------------------------------------------
    private string EscapeSqlString(string aValue)
    {
      // A null value is returned as it is, without any replacement.
      if (aValue == null)
        return aValue;

      // Each string-enclosing character is doubled: with a single quote as that character, "o'k"
      // becomes "o''k", so the value cannot close the literal.
      string lQuote = DbConnector.StringEnclosingChar.ToString();
      return aValue.Replace(lQuote, lQuote + lQuote);
    }
    //----------------------------------------------------------------------------------------------
    public virtual bool ModelNeedsIndexUpdate(DxModel aNewModel, DxModel aOutdatedModel)
    {
      // A missing model on either side forces a reindex.
      if (aNewModel == null || aOutdatedModel == null)
        return true;

      SgSrvApplication.Application.Log.Write(this, "ModelNeedsIndexUpdate:IN", DxLogLevel.eDiagnostic);
      // Both models must be SgModel instances; any other type throws InvalidCastException here.
      SgModel lNewModel = (SgModel)aNewModel;
      SgModel lOutdatedModel = (SgModel)aOutdatedModel;
      SgSrvApplication.Application.Log.Write(this, "ModelNeedsIndexUpdate:OUT", DxLogLevel.eDiagnostic);

      // Only the name and the description decide whether to reindex; other changes, such as dates,
      // do not.
      if (lNewModel.Name != lOutdatedModel.Name ||
          lNewModel.Description != lOutdatedModel.Description)
        return true;

      return false;
    }
    //----------------------------------------------------------------------------------------------
    public virtual void AddModelToIndex(DxModel aModel, IndexWriter aWriter)
    {
      SgSrvApplication.Application.Log.Write(this, "AddModelToIndex:IN", DxLogLevel.eDiagnostic);
      SgModel lSgModel = (SgModel)aModel;
      Document lDoc = null;

      lDoc = new Document();
      // The "id" and "type" fields are the pair that RemoveModelFromIndex searches on, so both
      // must be written the same way here.
      lDoc.Add(new Field("id", aModel.ID.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
      lDoc.Add(new Field("type", SearchItemType.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
      lDoc.Add(new Field("name", aModel.Name, Field.Store.YES, Field.Index.TOKENIZED));
      // The folder comes from GetObjectPath, which gives "__" unless a subclass overrides it.
      lDoc.Add(new Field("folder", GetObjectPath(aModel.ID), Field.Store.YES, Field.Index.TOKENIZED));
      lDoc.Add(new Field("description", aModel.Description, Field.Store.YES, Field.Index.TOKENIZED));
      lDoc.Add(new Field("creationuserid", lSgModel.CreationUserID.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
      // The dates are stored as their default ToString text, not as the integer dates that the SQL
      // search compares against.
      lDoc.Add(new Field("creationdate", lSgModel.CreationDate.ToString(), Field.Store.YES, Field.Index.TOKENIZED));
      lDoc.Add(new Field("modificationdate", lSgModel.LastChangeDate.ToString(), Field.Store.YES, Field.Index.TOKENIZED));

      SgSrvApplication.Application.Log.Write(this, "IndexModelAdding id:" + aModel.ID 
                                                            + " type:" + SearchItemType.ToString(), 
                                                            DxLogLevel.eDiagnostic);
      // The document only becomes visible once the caller's writer commits or closes.
      aWriter.AddDocument(lDoc);
      SgSrvApplication.Application.Log.Write(this, "IndexModelAdded id:" + aModel.ID 
                                                          + " type:" + SearchItemType.ToString(), 
                                                          DxLogLevel.eDiagnostic);
      SgSrvApplication.Application.Log.Write(this, "AddModelToIndex:OUT", DxLogLevel.eDiagnostic);
    }
    //----------------------------------------------------------------------------------------------
    public virtual string GetObjectPath(int aID)
    {
      // Default folder value stored for models whose manager does not supply a real path.
      return "__";
    }
    //----------------------------------------------------------------------------------------------
    public virtual SgSearchItemType SearchItemType 
    {
      get {
        // Written into every index document's "type" field and used again in the removal query, so
        // a subclass must keep this value stable.
        return SgSearchItemType.Workspace;
      }
    }
    //----------------------------------------------------------------------------------------------
    public virtual void RemoveModelFromIndex(int aItemID,
                                            IndexReader aIndexReader,
                                            Analyzer aIndexAnalyzer,
                                            IndexSearcher aIndexSearcher)
    {
      bool lRetry = true;

      SgSrvApplication.Application.Log.Write(this, "RemoveModelFromIndex:IN", DxLogLevel.eDiagnostic);

      SgSrvApplication.Application.Log.Write(this, "RemovingModelFromIndex id:" + aItemID 
                                                                 + " type:" + SearchItemType, 
                                                                 DxLogLevel.eDiagnostic);

      // Both terms are required, so only documents that match this id and this manager's type are
      // deleted, for example "+id:42 +type:Workspace".
      string lQuery = "+id:" + aItemID + " +type:" + SearchItemType.ToString();

      Lucene.Net.QueryParsers.QueryParser lQueryParser = null;
      Lucene.Net.Search.Query lSearchQuery = null;
      Lucene.Net.Search.Hits lSearchHits = null;
      int retryCount = 0;
      // One counter limits both empty searches and exceptions to three attempts in total. For
      // example, an exception followed by two empty searches counts 1, 2, 3 and then stops.
      while (lRetry) 
      {
        try 
        {
          // The parser is built with the same analyzer as the index, so the id and type terms are
          // tokenized the way they were when indexed.
          lQueryParser = new Lucene.Net.QueryParsers.QueryParser("id", aIndexAnalyzer);
          lSearchQuery = lQueryParser.Parse(lQuery);

          SgSrvApplication.Application.Log.Write(this, lSearchQuery.ToString(), 
                                                        DxLogLevel.eDiagnostic);

          lSearchHits = aIndexSearcher.Search(lSearchQuery);

          SgSrvApplication.Application.Log.Write(this, "Hits: " + lSearchHits.Length(),
                                                        DxLogLevel.eDiagnostic);
          for (int i = 0; i < lSearchHits.Length(); i++)
          {
            SgSrvApplication.Application.Log.Write(this, "Removing: " + i, DxLogLevel.eDiagnostic);
            // Hits.Id gives the internal document number that IndexReader.DeleteDocument expects.
            aIndexReader.DeleteDocument(lSearchHits.Id(i));
            SgSrvApplication.Application.Log.Write(this, "Removed: " + i, DxLogLevel.eDiagnostic);
          }
          // Any hit ends the loop after all hits are deleted; an empty search retries at once,
          // with no pause.
          if (lSearchHits.Length() != 0) {
            lRetry = false;
          } else {
            SgSrvApplication.Application.Log.Write(this, "Couldn't find any documents to delete", DxLogLevel.eDiagnostic);
            SgSrvApplication.Application.Log.Write(this, "Retry: " + (retryCount + 1) + " of 3", DxLogLevel.eDiagnostic);
            retryCount += 1;
            if (retryCount == 3) lRetry = false;
          }
        } 
        catch(System.Exception lException) 
        {
          SgSrvApplication.Application.Log.Write(this, "Error deleting \n" + lException, DxLogLevel.eError);
          SgSrvApplication.Application.Log.Write(this, "Closing indexsearcher and indexreader", DxLogLevel.eError);
          // After an error, the searcher and reader are closed and reopened from the index
          // directory, and the new ones are stored on the index builder. The parameters are passed
          // by value, so the caller's own variables still hold the closed instances.
          aIndexSearcher.Close();
          aIndexReader.Close();
          SgSrvApplication.Application.Log.Write(this, "Opening indexsearcher and indexreader", DxLogLevel.eError);
          SgSrvApplication.Application.ModelsIndexBuilder.mIndexSearcher = new IndexSearcher(SgSrvApplication.Application.ModelsIndexBuilder.ModelsIndexDirPath);
          SgSrvApplication.Application.ModelsIndexBuilder.mIndexReader = IndexReader.Open(SgSrvApplication.Application.ModelsIndexBuilder.ModelsIndexDirPath);
          aIndexSearcher = SgSrvApplication.Application.ModelsIndexBuilder.mIndexSearcher;
          aIndexReader = SgSrvApplication.Application.ModelsIndexBuilder.mIndexReader;
          SgSrvApplication.Application.Log.Write(this, "Opened indexsearcher and indexreader", DxLogLevel.eError);
          retryCount += 1;
          if (retryCount >= 3) lRetry = false;
          // The ten-second pause also runs after the last failed attempt, before the loop exits.
          System.Threading.Thread.Sleep(10000);
        }
      }
      SgSrvApplication.Application.Log.Write(this, "RemoveModelFromIndex:OUT", DxLogLevel.eDiagnostic);
    }
    #endregion

    //----------------------------------------------------------------------------------------------
    public virtual bool Initialized 
    {
      get {
        // Always true here, so managers that do not override it count as ready as soon as they are
        // constructed.
        return true;
      }
    }

	}
}
