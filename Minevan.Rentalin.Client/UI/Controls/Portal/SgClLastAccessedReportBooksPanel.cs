/*
 * Lists the current user's recently opened report books as links, each with its access time, and
 * rebuilds the list whenever that user's access history changes. The constructor fills the list
 * once and then subscribes to the user configuration manager's history-modified event. The handler
 * filters by session user and calls RefreshReportBooks, which clears the content panel and the
 * Items table before populating again.
 */
#region

using System;
using System.Collections;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.Managers;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;
using System.Windows.Forms;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Portal
{
  public class SgClLastAccessedReportBooksPanel : SgClPortalPanel
  {
    #region Builders

    public SgClLastAccessedReportBooksPanel( DxForm aContainerForm )
      : base( aContainerForm, "Últimos reportes accedidos" )
    {

      PopulateReportBooks();
      SgClApplication.Application.UserConfigurationManager.ReportBookAccessHistoryModified += new SgClReportBookAccessHistoryModifiedEventHandler( ProcessReportBookHistoryModified );

    }

    #endregion

    protected void PopulateReportBooks( )
    {

      SgClReportBookModelManager aReportBookModelManager = ( SgClReportBookModelManager ) SgMainModel.MainModel.ReportBookModelManager;
      // The history is a SortedList keyed by access DateTime with report book IDs as values, so
      // rows are added in ascending key order.
      SortedList aSortedReportBooks = SgClApplication.Application.UserConfigurationManager.GetReportBookAccessHistorySortedByDateForCurrentUser();
      int aReportBookID;
      SgReportBookModel aReportBookModel;
      DxLinkLabel aReportBookLinkLabel;
      DateTime aDateTime;
      for( int i = 0; i < aSortedReportBooks.Count; i++ )
      {
        aDateTime = ( DateTime ) aSortedReportBooks.GetKey( i );
        aReportBookID = ( int ) aSortedReportBooks.GetByIndex( i );
        // History entries whose report book no longer exists in the model manager are not shown;
        // they are dropped from the stored history instead.
        if( aReportBookModelManager.GetModelByID( aReportBookID ) != null )
        {
          aReportBookModel = ( SgReportBookModel ) aReportBookModelManager.GetModelByID( aReportBookID );
          aReportBookLinkLabel = new DxLinkLabel( mContainerForm );
          aReportBookLinkLabel.Tag = aReportBookModel;

          aReportBookLinkLabel.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ViewPublishedReommendedReportBook );

          // Names over 30 characters are cut: a 42-character name shows its first 30 characters
          // plus "...", 33 in all, while a 30-character name is shown whole.
          aReportBookLinkLabel.Text = aReportBookModel.Name.Length > 30 ? aReportBookModel.Name.Substring( 0, 30 ) + "..." : aReportBookModel.Name;
          aReportBookLinkLabel.ToolTipText = aReportBookModel.Description;
          AddItem( aReportBookModel.ID, aReportBookLinkLabel, aDateTime.ToString() );
        }
        else
        {
          SgClApplication.Application.UserConfigurationManager.RemoveReportBookFromReportBookAccessHistoryForCurrentUser( aReportBookID );
        }
      }
    }

    public void RefreshReportBooks()
    {
      // Items must be emptied along with the controls, because AddPanel adds to that Hashtable by
      // ID and a repeated key would throw.
      mContentPanel.Controls.Clear();
      Items.Clear();
      PopulateReportBooks();
    }

    private void ProcessReportBookHistoryModified( object aSource, SgClReportBookAccessHistoryModifiedEventArgs aEvent )
    {
      // Only changes to the logged-in user's history trigger a rebuild.
      if( aEvent.UserID == SgClApplication.Application.SessionModel.UserID )
      {
        RefreshReportBooks();
      }
    }


  }
}
