/*
 * Serves the datasource table. It supplies the table name, XML names and SgDataSourceModel
 * factories to SgSrvModelManager, and lists data sources by folder. It also supplies search SQL
 * through the GetSQLSearchQueryForSearchParameters override and resolves a data source's folder
 * path. The search excludes rows with folder id 0, and the path walk stops when it reaches parent
 * folder id 0. Folder names come from the folder manager on SgSrvMainModel.MainModel.
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;

using Minevan.Core.App;
using Minevan.Core.Db;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Server.Data
{
  public class SgSrvDataSourceModelManager : SgSrvModelManager, ISgDataSourceModelManager
  {
    #region Constructors

    public SgSrvDataSourceModelManager():base()
    {
    }
    #endregion

    #region properties

    public override string ModelManagerSerializableName
    {
      get {return "DataSources";}
    }

    public override string ModelSerializableName
    {
      get {return "DataSource";}
    }

    public override string DbTableName
    {
      get {return "datasource";}
    }
    #endregion

    #region Methods

    public override DxModel GetModelFromDataRow(DataRow aRow)
    {
      return new SgDataSourceModel(aRow);
    }

    public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement)
    {
      return new SgDataSourceModel(aElement, null);
    }	

    /// <summary>
    /// Returns the data sources whose folderid equals aID. A row for which the factory returns null
    /// is logged as a warning together with the row and skipped, so the list can be shorter than
    /// the result table.
    /// </summary>
    public virtual IList GetModelsByFolderID(int aID)
    {
      ArrayList lModels = new ArrayList();

      DataSet lSet;
      string lSQL = "SELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + "datasource" + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE folderid = " + aID;

      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      if (lSet.Tables.Count == 0) return lModels;
      int i=0;
      if (lSet.Tables.Count >1) i++;
      int lCount = lSet.Tables[i].Rows.Count;
      if (lCount == 0) return lModels;
      DataRow lRow;
      for(int l = 0;l<lCount;l++)
      {
        lRow = lSet.Tables[i].Rows[l];
        DxModel lModel = GetModelFromDataRow(lRow);
        if(lModel==null)
        {
          DxApplication.Application.Log.Write(this, String.Format("Row with data can't get model\n{0}",lRow), DxLogLevel.WARNING);
          continue;
        }
        lModels.Add(GetModelFromDataRow(lRow));
      }
      return lModels;
    }

    /// <summary>
    /// Produces a SELECT of ids. Each search attribute whose type is not bool adds one
    /// case-insensitive clause, UpperWord(attr) LIKE UpperWord(quoted wildcard + words + wildcard),
    /// using the connector's own keyword and characters; bool attributes are skipped. For
    /// attributes name and description and the words abc, this gives roughly WHERE ( UPPER(name)
    /// LIKE UPPER('%abc%') OR UPPER(description) LIKE UPPER('%abc%') ).
    /// </summary>
    protected override string GetSQLSearchQueryForSearchParameters(SgSearchParameters aSearchParameters)
    {
      string lTermsStatement = "SELECT id FROM "+DbConnector.ParameterEnclosingChar+DbTableName+DbConnector.ParameterEnclosingChar+" WHERE ( ";

      Hashtable lAttributeListToSearch = aSearchParameters.GetSearchAttributes();

      ICollection lKeys = lAttributeListToSearch.Keys;
      int lCount=0;
      foreach (string lAttribute in lKeys)
      {
        Type lType = (Type)lAttributeListToSearch[lAttribute];
        if(!lType.Equals(typeof(bool)))
        {
          // lCount counts the clauses already written, so OR goes only between clauses and never
          // before the first one.
          if(lCount>0)
            lTermsStatement +=" OR ";
          lTermsStatement += DbConnector.UpperWord+"("+lAttribute+") LIKE "+DbConnector.UpperWord+"("+DbConnector.StringEnclosingChar+DbConnector.WildcardChar+DbConnector.Normalize(aSearchParameters.SearchWords)+DbConnector.WildcardChar+DbConnector.StringEnclosingChar+")";
          lCount++;
        }
      }
      // Rows whose folderid is 0 never match a search, whatever the words are.
      lTermsStatement += " ) AND folderid <> 0 ";
      //if the user id exist restrict the selection to that one
      if(aSearchParameters.UserId>0)
      {
        lTermsStatement +=" AND creationuserid = " + aSearchParameters.UserId;
      }
      DxApplication.Application.Log.Write(this, "Update type:{0}", DxLogLevel.DEBUG , aSearchParameters.UpdateType);
      // NEW_ITEMS filters on creationdate and MODIFIED_ITEMS on lastchangedate. Both compare
      // against the minimum modification date as converted by SgDateTimeTools.ToIntDate; any other
      // update type adds no date condition.
      switch(aSearchParameters.UpdateType)
      {
        case DxSearchParameters.DxSearchItemUpdateType.NEW_ITEMS:
          lTermsStatement +=" AND creationdate >= " + SgDateTimeTools.ToIntDate(aSearchParameters.GetModificationMinDate());
          break;
        case DxSearchParameters.DxSearchItemUpdateType.MODIFIED_ITEMS:
          lTermsStatement +=" AND lastchangedate >= " + SgDateTimeTools.ToIntDate(aSearchParameters.GetModificationMinDate());
          break;
      }
      return lTermsStatement;
    }

    public override SgSearchItemType SearchItemType
    {
      get { return SgSearchItemType.DataSource; }
    }

    /// <summary>
    /// Same folder walk as for data marts: names are prepended with a backslash until a folder with
    /// ParentFolderID 0 is reached. A missing data source gives an empty string, and a missing
    /// folder logs a warning and ends the walk with the partial path.
    /// </summary>
    public override string GetObjectPath(int aID)
    {
      string lpath = "";
      SgDataSourceModel lDataSourceModel = (SgDataSourceModel)GetModelByID(aID);
      if(lDataSourceModel==null)
      {
        SgSrvApplication.Application.Log.Write(this, "Null datasource model founded with ID:" + aID, DxLogLevel.WARNING );
        return lpath;
      }
      int lThisFolderID = lDataSourceModel.FolderID;
      while(lThisFolderID!=0)
      {
        SgFolderModel lFolderModel = (SgFolderModel)SgSrvMainModel.MainModel.FolderModelManager.GetModelByID(lThisFolderID);
        if(lFolderModel==null)
        {
          SgSrvApplication.Application.Log.Write(this, "Null folder model founded with ID:" + lThisFolderID, DxLogLevel.WARNING );
          break;
        }
        lpath = lFolderModel.Name+"\\"+lpath;
        if(lFolderModel.ParentFolderID==0)
          break;
        lThisFolderID = lFolderModel.ParentFolderID;
      }
      return lpath;
    }
    #endregion
  }
}
