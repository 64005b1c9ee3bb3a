/*
 * Handles repository actions on the server: new, delete and properties each rebuild an
 * SgRepositoryModel from the XmlDocument in aData, change RepositoryModelManager in the
 * SgSrvApplication.Application singleton, and queue a notice through UpdateManager. New assigns a
 * fresh ID from the repository table; delete and properties return null without changes when the
 * ID is unknown. Changing properties also resubmits each ETL task that reads from this repository
 * through the UpdateETLTaskItem action.
 */
using System;
using System.Xml;
using System.Collections;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;

namespace Minevan.Rentalin.Server.Actions
{
	/// <summary>
	/// Sailfish server implementation of repository action.
	/// </summary>
    public class SgSrvRepositoryAction: SgRepositoryAction
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aActionName">Name of action.</param>
        public SgSrvRepositoryAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

        /// <summary>
        /// Implementation of new action.
        /// </summary>
        /// <param name="aSource">Source of action.</param>
        /// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteNew(object aSource, object aData)
        {
            // Any ID in the payload is overwritten by a new one from the repository table before
            // AddModel.
            XmlDocument tRepositoryModelDoc = (XmlDocument)(aData);
            SgRepositoryModel tRepositoryModel = new SgRepositoryModel(tRepositoryModelDoc.DocumentElement, null);
            int tID = SgSrvApplication.Application.DatabaseManager.GetNewIDFromTable("repository");
            tRepositoryModel.ID = tID;
            SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.AddModel(tRepositoryModel);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.NewRepositoryItem, (SgModel)tRepositoryModel);
            return tRepositoryModel;
        }

		/// <summary>
		/// Implementation of delete action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
        protected override object ExecuteDelete(object aSource, object aData)
        {
            XmlDocument tRepositoryModelDoc = (XmlDocument)(aData);
            SgRepositoryModel tRepositoryModel = new SgRepositoryModel(tRepositoryModelDoc.DocumentElement, null);
            // Unknown ID: nothing is removed, no notice is queued and null is returned.
            if (SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.GetModelByID(tRepositoryModel.ID) == null)
            {
                return null;
            }
            SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.RemoveModel(tRepositoryModel.ID);
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.DeleteRepositoryItem, (SgModel)tRepositoryModel);
            return tRepositoryModel;
        }

		/// <summary>
		/// Implementation of properties action.
		/// </summary>
		/// <param name="aSource">Source of action.</param>
		/// <param name="aData">Data of action.</param>
		/// <returns>Result of action.</returns>
		protected override object ExecuteProperties(object aSource, object aData)
        {
            XmlDocument tRepositoryModelDoc = (XmlDocument)(aData);
            SgRepositoryModel tRepositoryModel = new SgRepositoryModel(tRepositoryModelDoc.DocumentElement, null);
            if (SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.GetModelByID(tRepositoryModel.ID) == null)
            {
                return null;
            }
            // The repository is stored before the dependent ETL tasks are resubmitted below.
            SgSrvApplication.Application.SrvMainModel.RepositoryModelManager.UpdateModel(tRepositoryModel);
            // Update the ETL task models that use this repository.
            IList tTaskModelList = SgSrvApplication.Application.SrvMainModel.TaskModelManager.GetModels();
            if (tTaskModelList.Count > 0)
            {
                for (int i = 0; i < tTaskModelList.Count; i++)
                {
                    SgTaskModel tTaskModel = (SgTaskModel)tTaskModelList[i];
                    // Only tasks whose Type is ETL are cast to SgETLTaskModel; the cast relies on
                    // that type value matching the object's class.
                    if (tTaskModel.Type == SgTaskType.ETL)
                    {
                        SgETLTaskModel tETLTaskModel = (SgETLTaskModel)tTaskModelList[i];
                        if (tETLTaskModel.SourceRepositoryID == tRepositoryModel.ID)
                        {
							// For each ETL task bound to this repository, SourceXML is emptied and
							// a null FilterXML becomes an empty string; the task then goes through
							// the UpdateETLTaskItem action with its XML.
							tETLTaskModel.SourceXML = "";
							tETLTaskModel.TransformationXML = tETLTaskModel.TransformationXML;
							tETLTaskModel.FilterXML = tETLTaskModel.FilterXML == null ? "" : tETLTaskModel.FilterXML;
							SgSrvApplication.Application.ActionController.ExecuteAction(aSource, SgActionName.UpdateETLTaskItem, tETLTaskModel.Serialize().OuterXml);
						}
                    }
                }
            }
            // The repository notice is queued only after all dependent tasks have been sent.
            SgSrvApplication.Application.UpdateManager.Add(SgActionName.UpdateRepositoryPropertiesItem, (SgModel)tRepositoryModel);
            return tRepositoryModel;
        }
	}
}
