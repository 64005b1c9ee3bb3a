/*
 * Mirrors data-source changes on the client: each action casts aData to DxModel, then adds it to,
 * removes it from, or updates it in the main model's data-source manager, and returns aData.
 */
using System.Windows.Forms;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Managers;
using Minevan.Core.Data;

namespace Minevan.Rentalin.Client.UpdateActions
{
	public class SgClUpdateDataSourceAction : SgDataSourceAction
	{
        public SgClUpdateDataSourceAction(SgActionName aActionName): base(aActionName) {}		

		protected override object ExecuteNew(object aSource,object aData)
		{
			// The cast throws if the main model's manager is not a SgClDataSourceModelManager.
			SgClDataSourceModelManager lManager = (SgClDataSourceModelManager)SgMainModel.MainModel.DataSourceModelManager;
			lManager.AddModel((DxModel)aData);

			return aData;
		}

		protected override object ExecuteDelete(object aSource,object aData)
		{
			SgClDataSourceModelManager lManager = (SgClDataSourceModelManager)SgMainModel.MainModel.DataSourceModelManager;
			// Removal is by ID only, so the received object need not be the same instance the
			// manager holds.
			lManager.RemoveModel(((DxModel)aData).ID);

			return aData;
		}

		protected override object ExecuteProperties(object aSource,object aData)
		{
			SgClDataSourceModelManager lManager = (SgClDataSourceModelManager)SgMainModel.MainModel.DataSourceModelManager;
			lManager.UpdateModel((DxModel)aData);

			return aData;
		} 
	}
}
