/*
 * Serves the datamartparameter table. The SgSrvModelManager overrides give its table and XML names
 * and build SgDataMartParameterModel objects from rows or XML. GetDataMartParameters gathers the
 * parameters of one data mart into a Hashtable keyed by parameter name, so a caller can fetch a
 * parameter directly by its name.
 */
using System.Collections;
using System.Xml;
using System.Data;

using Minevan.Core.Db;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Common.Tools;

namespace Minevan.Rentalin.Server.Data
{
  public class SgSrvDataMartParameterModelManager : SgSrvModelManager, ISgDataMartParameterModelManager
  {
    #region Constructors

    public SgSrvDataMartParameterModelManager():base()
    {
    }
    #endregion

    #region properties

    public override string ModelManagerSerializableName
    {
      get {return "DataMartParameters";}
    }

    public override string ModelSerializableName
    {
      get {return "DataMartParameter";}
    }

    public override string DbTableName
    {
      get {return "datamartparameter";}
    }
    #endregion

    #region Methods

    public override DxModel GetModelFromDataRow(DataRow aRow)
    {
      return new SgDataMartParameterModel(aRow);
    }

    /// <summary>
    /// Returns null rather than an empty table when the query yields no table or no rows, so
    /// callers must check for null before using the result. The table name is written out
    /// literally, as in DbTableName.
    /// </summary>
    public virtual Hashtable GetDataMartParameters(int aID)
    {
      DataSet lSet;
      string lSQL = "SELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + "datamartparameter" + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE datamartid = " + aID;

      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      if (lSet.Tables.Count == 0) return null;
      int i=0;
      if (lSet.Tables.Count >1) i++;
      int lCount = lSet.Tables[i].Rows.Count;
      if (lCount == 0) return null;
      Hashtable lModels = new Hashtable();
      DataRow lRow;
      for(int l = 0;l<lCount;l++)
      {
        lRow = lSet.Tables[i].Rows[l];
        SgDataMartParameterModel lParameter = (SgDataMartParameterModel)GetModelFromDataRow(lRow);
        // Hashtable.Add throws ArgumentException on a duplicate key, so two parameters with the
        // same Name for one data mart make the whole call fail.
        lModels.Add(lParameter.Name, lParameter);
      }
      return lModels;
    }

    public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement)
    {
      return new SgDataMartParameterModel(aElement, null);
    }	
    #endregion

  }
}
