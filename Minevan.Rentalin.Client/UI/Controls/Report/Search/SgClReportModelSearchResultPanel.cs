/*
 * Shows report model search results in a grid that fills the panel. PopulateSearchResults stores
 * the total count for ResultsDescritpion. For each model type key in the results, it loads that
 * key's IDs through the report model manager and passes the models to the grid.
 */
#region

using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Common.Data;
using Minevan.Core.App;
using Minevan.Core.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Report.Search
{
  public class SgClReportModelSearchResultPanel : SgClSearchResultControl
  {

    protected SgClReportModelDataGrid mGrid;
    protected int mResultsCount;
    

    public SgClReportModelSearchResultPanel( DxForm aContainerForm )
      : base( aContainerForm )
    {

      Initialize();

    }

    protected virtual void Initialize()
    {

      this.Dock = DockStyle.Fill;

      mGrid = new SgClReportModelDataGrid( base.ContainerForm );
      mGrid.Size = new System.Drawing.Size( 300, 200 );
      mGrid.Dock = DockStyle.Fill;
      Controls.Add( mGrid );
      mGrid.BringToFront();

    }


    public override void PopulateSearchResults( SgSearchResults aSearchResults )
    {
      // The description reports this total from the results object, not the number of rows loaded.
      mResultsCount = aSearchResults.TotalResultsCount;

      IList models;
      foreach( string aModelKey in aSearchResults.GetModelTypeKeys() )
      {
        models = ( ( SgClMainModel ) SgClApplication.Application.MainModel ).ReportModelManager.GetModels( aSearchResults.GetModelIdsByModelKey( aModelKey ) );
        // Called once for each model type key, with that key's models.
        mGrid.Populate( models );
      }

    }

    public override string ResultsDescritpion
    {
      get
      {
        // For example, 12 results give "12 items encontrados".
        return string.Format( "{0} items encontrados", mResultsCount );
      }
    }

  }

}
