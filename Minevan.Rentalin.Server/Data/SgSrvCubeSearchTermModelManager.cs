/*
 * Serves the cubesearchterm table to the server. It gives the SgSrvModelManager base the table
 * name and XML names, turns a DataRow or XmlElement into an SgCubeSearchTermModel, and adds
 * queries keyed on cube id, dimension, level and search term id. Each query builds its SQL text by
 * concatenation: identifiers are wrapped in the connector's ParameterEnclosingChar, and string
 * values go through Normalize and are wrapped in StringEnclosingChar. The query runs through the
 * application's DatabaseManager.ExecuteQuery, and one table of the resulting DataSet is read.
 * Empty results give an empty list, false, zero or null, depending on the return type.
 */
using System;
using System.Collections;
using System.Data;

using Minevan.Core.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Core.App;

namespace Minevan.Rentalin.Server.Data
{
  /// <summary>
  /// Overrides the table name, serializable names and model factories of SgSrvModelManager, and
  /// implements the cube-specific lookups of ISgCubeSearchTermModelManager on top of them.
  /// </summary>
  public class SgSrvCubeSearchTermModelManager : SgSrvModelManager, ISgCubeSearchTermModelManager
  {
    #region Constructors

    public SgSrvCubeSearchTermModelManager():base()
    {
    }

    #endregion

    #region properties

    /// <summary>
    /// Name returned for the manager as a whole; it is paired with the per-model name
    /// ModelSerializableName just below.
    /// </summary>
    public override string ModelManagerSerializableName
    {
      get {return "CubeSearchTerms";}
    }

    public override string ModelSerializableName
    {
      get {return "CubeSearchTerm";}
    }

    /// <summary>
    /// Table that every query in this class reads; each method wraps it in ParameterEnclosingChar
    /// before putting it into the FROM clause.
    /// </summary>
    public override string DbTableName
    {
      get {return "cubesearchterm";}
    }
    #endregion

    #region Methods

    /// <summary>
    /// Factory used by every row-to-model step below. It always returns an SgCubeSearchTermModel,
    /// which the cast in GetModelByDimensionLevelSearchTermID relies on.
    /// </summary>
    public override DxModel GetModelFromDataRow(DataRow aRow)
    {
      return new SgCubeSearchTermModel(aRow);
    }

    /// <summary>
    /// Builds the model from an XML element; the second constructor argument is passed as null.
    /// </summary>
    public override SgModel GetModelFromXmlElement(System.Xml.XmlElement aElement)
    {
      return new SgCubeSearchTermModel(aElement, null);
    }

    /// <summary>
    /// Returns every row whose cubeid equals aID as a model, in the order the result table holds
    /// them. An id with no rows gives an empty list, never null.
    /// </summary>
    public IList GetModelsByCubeID(int aID)
    {
      ArrayList lModels = new ArrayList();

      DataSet lSet;
      string lSQL = "\tSELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      // aID is an int, so it is appended as a bare number; for aID = 5 the clause reads WHERE
      // cubeid = 5.
      lSQL += " WHERE cubeid = " + aID;
      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      // A result with no table at all has no rows, so the empty list is returned at once.
      if (lSet.Tables.Count == 0) return lModels;
      int i=0;
      // With a single table, i stays 0. With two or more, i becomes 1 and the second table is
      // read, so a three-table result still reads Tables[1].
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

    /// <summary>
    /// Lists, as strings, the distinct values of the dimension column for one cube, one entry per
    /// value; it returns column data, not models.
    /// </summary>
    public IList GetDimensionsForCubeID(int aID)
    {
      ArrayList lModels = new ArrayList();

      DataSet lSet;
      string lSQL = "SELECT distinct "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"dimension"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +" FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE cubeid = " + aID;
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
        // Column 0 is the only selected column. DBNull.ToString gives an empty string, so a null
        // dimension appears in the list as an empty entry.
        lModels.Add(lRow[0].ToString());
      }
      return lModels;
    }

    /// <summary>
    /// Narrows the dimension query to a single dimension and returns the distinct level values
    /// found under it for that cube, again as strings.
    /// </summary>
    public IList GetLevelsForCubeDimension(int aID, string aDimension)
    {
      ArrayList lModels = new ArrayList();

      DataSet lSet;
      string lSQL = "SELECT distinct "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"level"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar +" FROM " + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      // The dimension text goes through the connector's Normalize before it is enclosed in
      // StringEnclosingChar, so the SQL compares against the normalized text rather than
      // aDimension as passed.
      lSQL += " WHERE cubeid = " + aID+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"dimension"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aDimension)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar;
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
        lModels.Add(lRow[0].ToString());
      }
      return lModels;
    }

    /// <summary>
    /// Returns the models that match cube, dimension and level together. The three conditions are
    /// joined with AND, so a row matching only some of them is left out.
    /// </summary>
    public IList GetModelsByCubeIDDimensionLevel(int aID, string aDimension, string aLevel)
    {
      ArrayList lModels = new ArrayList();

      DataSet lSet;
      string lSQL = "SELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE cubeid = " + aID+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"dimension"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aDimension)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"level"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aLevel)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar;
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

    /// <summary>
    /// Counts the rows for the cube and reports whether that count is above zero; no table or no
    /// row also gives false.
    /// </summary>
    public bool ExistDataForCubeID(int aID)
    {
      DataSet lSet;
      string lSQL = "SELECT count(*) FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE cubeid = " + aID;
      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      if (lSet.Tables.Count == 0) return false;
      int i=0;
      if (lSet.Tables.Count >1) i++;
      int lCount = lSet.Tables[i].Rows.Count;
      if (lCount == 0) return false;
      DataRow lRow;
      // The loop body returns on its first pass, so only the first row, which holds the count, is
      // read; a count of 0 gives false.
      for(int l = 0;l<lCount;l++)
      {
        lRow = lSet.Tables[i].Rows[l];
        // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*), such as
        // a long or a decimal.
        int lResult = Convert.ToInt32(lRow[0]);
        return lResult>0;
      }
      return false;
    }

    /// <summary>
    /// Returns how many rows reference the given search term id across all cubes; no cube condition
    /// is applied here.
    /// </summary>
    public int CountByTermID(int aID)
    {
      DataSet lSet;
      string lSQL = "SELECT count(*) FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE searchtermid = " + aID;
      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      if (lSet.Tables.Count == 0) return 0;
      int i=0;
      if (lSet.Tables.Count >1) i++;
      int lCount = lSet.Tables[i].Rows.Count;
      if (lCount == 0) return 0;
      DataRow lRow;
      for(int l = 0;l<lCount;l++)
      {
        lRow = lSet.Tables[i].Rows[l];
        // Returns the count from the first row. A result with tables but no rows has already
        // returned 0 above.
        return Convert.ToInt32(lRow[0]);
      }
      return 0;
    }

    /// <summary>
    /// Checks whether a row exists with this exact search term, cube, dimension and level. Full
    /// rows are selected, and true comes back as soon as the result table holds at least one row,
    /// whatever the rows contain.
    /// </summary>
    public bool ExistsCubeSearchTermModelFromTerm(int aCubeID, string aDimension, string aLevel, int aSearchTermID)
    {
      DataSet lSet;
      string lSQL = "SELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE searchtermid = " + aSearchTermID+" AND cubeid = " + aCubeID+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"dimension"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aDimension)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"level"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aLevel)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar;
      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      if (lSet.Tables.Count == 0) return false;
      int i=0;
      if (lSet.Tables.Count >1) i++;
      int lCount = lSet.Tables[i].Rows.Count;
      if (lCount == 0) return false;
      for(int l = 0;l<lCount;l++)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Looks up by search term, dimension and level with no cube condition. If several cubes carry
    /// the same combination, only the first row in result order becomes the model; no match gives
    /// null.
    /// </summary>
    public SgCubeSearchTermModel GetModelByDimensionLevelSearchTermID(string aDimension, string aLevel, int aSearchTermID)
    {
      SgCubeSearchTermModel lResult = null;

      DataSet lSet;
      string lSQL = "SELECT * FROM ";
      lSQL += SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar + DbTableName + SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar;
      lSQL += " WHERE searchtermid = " + aSearchTermID+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"dimension"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aDimension)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+" AND "+SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+"level"+ SgSrvApplication.Application.DatabaseManager.Connector.ParameterEnclosingChar+" = "+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar+SgSrvApplication.Application.DatabaseManager.Connector.Normalize(aLevel)+SgSrvApplication.Application.DatabaseManager.Connector.StringEnclosingChar;
      lSet = SgSrvApplication.Application.DatabaseManager.ExecuteQuery(lSQL);
      if (lSet.Tables.Count == 0) return null;
      int i=0;
      if (lSet.Tables.Count >1) i++;
      int lCount = lSet.Tables[i].Rows.Count;
      if (lCount == 0) return null;
      DataRow lRow;
      for(int l = 0;l<lCount;l++)
      {
        lRow = lSet.Tables[i].Rows[l];
        // The cast depends on GetModelFromDataRow above building an SgCubeSearchTermModel; break
        // stops after this first row.
        lResult = (SgCubeSearchTermModel)GetModelFromDataRow(lRow);
        break;
      }
      return lResult;
    }


    #endregion

  }
}
