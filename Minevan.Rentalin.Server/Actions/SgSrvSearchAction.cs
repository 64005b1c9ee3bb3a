/*
 * Answers search actions on the server by reading the item type from the XmlDocument in aData and
 * handing the whole document to the model manager that holds that type. Each manager is reached
 * through the main model of the SgSrvApplication.Application singleton and cast to
 * SgSrvModelManager for SearchModels.
 */
using System.Xml;

using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Server.App;
using Minevan.Rentalin.Server.Data;

namespace Minevan.Rentalin.Server.Actions
{
    /// <summary>
    /// Server implementation of search action
    /// </summary>
    public class SgSrvSearchAction: SgSearchAction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aActionName">Name of action.</param>
        public SgSrvSearchAction(SgActionName aActionName)
            : base(aActionName)
        {
        }

		/// <summary>
		/// New search.
		/// </summary>
		/// <param name="aSource">Action source.</param>
		/// <param name="aData">Action data.</param>
		/// <returns>Always null.</returns>
		protected override object ExecuteNewSearch(object aSource, object aData)
        {
            // A new search needs no server work; aData is ignored.
            return null;
        }

        /// <summary>
        /// Application.
        /// </summary>
        protected SgSrvApplication Application
        {
            get { return SgSrvApplication.Application; }
        }

        /// <summary>
        /// Main model.
        /// </summary>
        protected SgSrvMainModel MainModel
        {
            get { return SgSrvApplication.Application.SrvMainModel; }
        }

		/// <summary>
		/// Execute search.
		/// </summary>
		/// <param name="aSource">Action source.</param>
		/// <param name="aData">Action data.</param>
		/// <returns>Search result.</returns>
		protected override object ExecuteSearch(object aSource, object aData)
        {
            // aData must be an XmlDocument; only SearchItemType is read here, and the full
            // document, not the parsed parameters, goes to SearchModels.
            XmlDocument tDocument = (XmlDocument)(aData);
            SgSearchParameters tSearchParameters = new SgSearchParameters(tDocument.DocumentElement);
            switch (tSearchParameters.SearchItemType)
            {
				case SgSearchItemType.REPORTBOOK:
					// Each manager is cast to SgSrvModelManager; a manager of another type would
					// make the cast throw InvalidCastException.
					return ((SgSrvModelManager)this.MainModel.ReportBookModelManager).SearchModels(tDocument);
				case SgSearchItemType.REPORT:
					return ((SgSrvModelManager)this.MainModel.ReportModelManager).SearchModels(tDocument);
				case SgSearchItemType.CUBE:
					return ((SgSrvModelManager)this.MainModel.CubeModelManager).SearchModels(tDocument);
                case SgSearchItemType.DATAMART:
					return ((SgSrvModelManager)this.MainModel.DataMartModelManager).SearchModels(tDocument);
				case SgSearchItemType.DATASOURCE:
					return ((SgSrvModelManager)this.MainModel.DataSourceModelManager).SearchModels(tDocument);
                case SgSearchItemType.JOB:
					return ((SgSrvModelManager)this.MainModel.JobModelManager).SearchModels(tDocument);
                case SgSearchItemType.REPOSITORY:
					return ((SgSrvModelManager)this.MainModel.RepositoryModelManager).SearchModels(tDocument);
                case SgSearchItemType.TASK:
					return ((SgSrvModelManager)this.MainModel.TaskModelManager).SearchModels(tDocument);
				case SgSearchItemType.TOOL:
					return ((SgSrvModelManager)this.MainModel.ToolModelManager).SearchModels(tDocument);
				case SgSearchItemType.TOOLFILE:
					return ((SgSrvModelManager)this.MainModel.ToolFileModelManager).SearchModels(tDocument);
				case SgSearchItemType.USER:
					return ((SgSrvModelManager)this.MainModel.UserModelManager).SearchModels(tDocument);
                case SgSearchItemType.USERROLE:
					return ((SgSrvModelManager)this.MainModel.UserRoleModelManager).SearchModels(tDocument);
                // An item type with no case here gives null instead of a search result.
                default:
                    return null;
            }
        }
    }
}
