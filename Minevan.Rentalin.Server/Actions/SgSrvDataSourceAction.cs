/*
 * Handles server-side data source actions. Each method rebuilds a data source model from the
 * request XmlDocument, changes the data source manager and queues a matching notification in the
 * UpdateManager. Deleting a data source also deals with its dependents: reports on it are deleted
 * through the ActionController, and tools lose its ID from their lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Minevan.Core.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Server.App;
using System.Collections;


namespace Minevan.Rentalin.Server.Actions
{
  public class SgSrvDataSourceAction : SgDataSourceAction
  {
    public SgSrvDataSourceAction(SgActionName aActionName)
      : base(aActionName)
    {
    }

    /// <summary>
    /// The incoming ID is replaced by a new one from the "datasource" table before the model is
    /// registered.
    /// </summary>
    protected override object ExecuteNew(object aSource, object aData)
    {
      XmlDocument xmlDocument = (XmlDocument)aData;
      SgDataSourceModel dataSourceModel = new SgDataSourceModel(xmlDocument.DocumentElement, null);

      int newID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("datasource");
      dataSourceModel.ID = newID;
      SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.AddModel(dataSourceModel);

      SgSrvApplication.Application.UpdateManager.Add(SgActionName.DataSourceNew, dataSourceModel);
      return dataSourceModel;
    }

    protected override object ExecuteDelete(object aSource, object aData)
    {
      XmlDocument xmlDocument = (XmlDocument)aData;
      SgDataSourceModel dataSourceModel = new SgDataSourceModel(xmlDocument.DocumentElement, null);

      // Returns null and changes nothing when no data source has the parsed ID.
      if (SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.GetModelByID(dataSourceModel.ID) == null)
      {
        return null;
      }

      IList reports = SgSrvApplication.Application.SrvMainModel.ReportModelManager.GetModels();

      // Every report is checked. Each match goes through the ReportDelete action as serialized
      // XML, so that action's own cleanup and notifications run.
      foreach (SgReportModel aReportModel in reports)
      {
        if (aReportModel.DataSourceID == dataSourceModel.ID)
        {
          SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.ReportDelete, aReportModel.Serialize().OuterXml);
        }
      }

      IList lTools = SgSrvApplication.Application.SrvMainModel.ToolModelManager.GetModels();
      if (lTools.Count > 0)
      {
        foreach (SgToolModel lToolModel in lTools)
        {
          // Tools are kept but updated: the ID is removed from DatasourceIDs, the tool is saved,
          // and a ToolProperties notification is queued for each changed tool.
          if (lToolModel.DatasourceIDs.Count > 0 && lToolModel.DatasourceIDs.Contains(dataSourceModel.ID))
          {
            lToolModel.DatasourceIDs.Remove(dataSourceModel.ID); 
            SgSrvApplication.Application.SrvMainModel.ToolModelManager.UpdateModel(lToolModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.ToolProperties, lToolModel);
          }
        }
      }

      SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.RemoveModel(dataSourceModel.ID);
      SgSrvApplication.Application.UpdateManager.Add(SgActionName.DataSourceDelete, dataSourceModel);
      return dataSourceModel;
    }

    protected override object ExecuteProperties(object aSource, object aData)
    {
      XmlDocument xmlDocument = (XmlDocument)aData;
      SgDataSourceModel dataSourceModel = new SgDataSourceModel(xmlDocument.DocumentElement, null);

      if (SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.GetModelByID(dataSourceModel.ID) == null)
      {
        return null;
      }
      // The stored model is replaced as a whole; unknown IDs return null above without any change.
      SgSrvApplication.Application.SrvMainModel.DataSourceModelManager.UpdateModel(dataSourceModel);

      SgSrvApplication.Application.UpdateManager.Add(SgActionName.DataSourceProperties, dataSourceModel);
      return dataSourceModel;
    }
  }
}
