/*
 * Serves the datamart table. It supplies the table name, XML names and SgDataMartModel factories
 * to the SgSrvModelManager base, lists data marts by folder, and reports its search item type as
 * DataMart. GetObjectPath walks from a data mart up through the folder manager held by
 * SgSrvMainModel.MainModel to build a folder path string.
 */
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
  public class SgSrvDataMartModelManager : SgSrvModelManager, ISgDataMartModelManager
  {
    #region Constructors

    public SgSrvDataMartModelManager():base()
    {
    }
    #endregion

    #region properties

    public override string ModelManagerSerializableName
    {
      get {return "DataMarts";}
    }

    public override string ModelSerializableName
    {
      get {return "DataMart";}
    }

    public override string DbTableName
    {
      get {return "datamart";}
    }
    #endregion

    #region Methods

    public override DxModel GetModelFromDataRow(DataRow aRow)
    {
      return new SgDataMartModel(aRow);
    }

    public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement)
    {
      return new SgDataMartModel(aElement, null);
    }	

    /// <summary>
    /// Returns the data marts whose folderid equals aID, or an empty list if none match. The table
    /// name is written out literally instead of through DbTableName, so the two must stay equal.
    /// </summary>
    public virtual IList GetModelsByFolderID(int aID)
    {
      ArrayList lModels = new ArrayList();

      DataSet lSet;
      string lSQL = "SELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + "datamart" + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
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
        lModels.Add(GetModelFromDataRow(lRow));
      }
      return lModels;
    }

    public override SgSearchItemType SearchItemType
    {
      get { return SgSearchItemType.DataMart; }
    }

    /// <summary>
    /// Builds the path by prepending each folder name plus a backslash while following
    /// ParentFolderID up to 0. Example: a data mart in folder 7 named Sales, whose parent 3 named
    /// Reports has parent 0, gives Sales\ and then Reports\Sales\, with a trailing backslash. A
    /// missing data mart gives an empty string; a missing folder logs a warning and keeps the part
    /// built so far.
    /// </summary>
    public override string GetObjectPath(int aID)
    {
      string lpath = "";
      SgDataMartModel lDataMartModel = (SgDataMartModel)GetModelByID(aID);
      if(lDataMartModel==null)
      {
        SgSrvApplication.Application.Log.Write(this, "Null datamart model founded with ID:" + aID, DxLogLevel.WARNING );
        return lpath;
      }
      // A FolderID of 0 skips the loop, so a data mart whose FolderID is 0 gets an empty path.
      int lThisFolderID = lDataMartModel.FolderID;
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
