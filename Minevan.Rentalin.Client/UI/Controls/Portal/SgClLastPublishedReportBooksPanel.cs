/*
 * Shows the most recently published report books, each as a three-row block: a linked name, the
 * publishing user and the publication date. PopulateReportBooks gets the list from the report book
 * model manager and hands each model to AddReportBookItem. That method builds the block and
 * registers it through the base panel's AddItem under the book's ID. RefreshReportBooks clears the
 * content panel and Items and populates again; nothing in this class calls it on its own.
 */
#region

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Portal
{
  public class SgClLastPublishedReportBooksPanel : SgClPortalPanel
  {

    #region Builders

    public SgClLastPublishedReportBooksPanel( DxForm aContainerForm )
      : base( aContainerForm, "Últimos reportes publicados" )
    {

      PopulateReportBooks();

    }

    #endregion

    #region Methods

    protected void PopulateReportBooks()
    {

      SgClReportBookModelManager aReportBookModelManager = ( SgClReportBookModelManager ) SgMainModel.MainModel.ReportBookModelManager;
      ArrayList aPublishedReportBooks = aReportBookModelManager.GetLastPublishedReportBooks();

      foreach( SgReportBookModel aReportBookModel in aPublishedReportBooks )
      {
        AddReportBookItem( aReportBookModel );
      }
    }

    /// <summary>
    /// The model's CreationUserID must resolve to a user in the user model manager, since that
    /// user's names fill the "Publicado por" row.
    /// </summary>
    public void AddReportBookItem( SgReportBookModel aReportBookModel )
    {

      SgUserModel aUserModel = ( SgUserModel ) SgMainModel.MainModel.UserModelManager.GetModelByID( aReportBookModel.CreationUserID );

      DxPanel reportBookItemHolderPanel = new DxPanel( mContainerForm );
      DxPanel reportBookItemPanel = new DxPanel( mContainerForm );
      DxLinkLabel reportBookNameLabel = new DxLinkLabel( mContainerForm );
      DxLabel publicatinUser, publicationUserTextLabel;
      DxLabel publicationDate, publicationDateTextLabel;
      DxPanel publicationDatePanel, publicationUserPanel;

      // 53 = 18 for the name row + 15 for the user row + 15 for the date row + 5 of bottom
      // padding.
      reportBookItemHolderPanel.Height = 53;
      reportBookItemHolderPanel.DockPadding.Bottom = 5;

      reportBookItemPanel.Dock = DockStyle.Top;
      reportBookItemPanel.BackColor = Color.AliceBlue;
      reportBookItemPanel.Height = 18;

      reportBookNameLabel.Tag = aReportBookModel;
      reportBookNameLabel.AutoSize = true;
      reportBookNameLabel.Action = SgClApplication.Application.ActionController.GetActionByName( SgActionName.ViewPublishedReommendedReportBook );
      reportBookNameLabel.Text = aReportBookModel.Name;
      reportBookNameLabel.Dock = DockStyle.Left;
      reportBookNameLabel.ToolTipText = aReportBookModel.Description;

      reportBookItemPanel.Controls.Add( reportBookNameLabel );

      publicationUserPanel = new DxPanel( mContainerForm );
      publicationUserTextLabel = new DxLabel( mContainerForm );
      publicatinUser = new DxLabel( mContainerForm );

      publicationUserTextLabel.Text = "Publicado por:   ";
      publicationUserTextLabel.Dock = DockStyle.Left;
      // The bold heading font is built from the user panel's font family and size; the date
      // heading below reuses that same source.
      publicationUserTextLabel.Font = new Font( publicationUserPanel.Font.FontFamily, publicationUserPanel.Font.Size, FontStyle.Bold );
      publicationUserTextLabel.AutoSize = true;

      // Shown as last name, then first name.
      publicatinUser.Text = aUserModel.LastName + " " + aUserModel.FirstName;
      publicatinUser.Dock = DockStyle.Left;
      publicatinUser.AutoSize = true;

      publicationUserPanel.Controls.Add( publicatinUser );
      // Both labels dock Left, and WinForms lays out docked controls starting from the last one
      // added, so the heading added second sits leftmost with the name to its right.
      publicationUserPanel.Controls.Add( publicationUserTextLabel );

      publicationDatePanel = new DxPanel( mContainerForm );
      publicationDateTextLabel = new DxLabel( mContainerForm );
      publicationDate = new DxLabel( mContainerForm );

      publicationUserPanel.Dock = DockStyle.Top;
      publicationUserPanel.BackColor = Color.White;
      publicationUserPanel.Height = 15;

      publicationDatePanel.Dock = DockStyle.Top;
      publicationDatePanel.BackColor = Color.White;
      publicationDatePanel.Height = 15;

      publicationDateTextLabel.Text = "Fecha de publicación:   ";
      publicationDateTextLabel.Dock = DockStyle.Left;
      publicationDateTextLabel.Font = new Font( publicationUserPanel.Font.FontFamily, publicationUserPanel.Font.Size, FontStyle.Bold );
      publicationDateTextLabel.AutoSize = true;


      publicationDate.Text = aReportBookModel.PublicationDate.ToString();
      publicationDate.Dock = DockStyle.Left;
      publicationDate.AutoSize = true;

      publicationDatePanel.Controls.Add( publicationDate );
      publicationDatePanel.Controls.Add( publicationDateTextLabel );

      reportBookItemHolderPanel.Controls.Add( publicationDatePanel );
      reportBookItemHolderPanel.Controls.Add( publicationUserPanel );
      // All three rows dock Top and the last one added docks first, so this order puts the name
      // row on top, then the user row, then the date row.
      reportBookItemHolderPanel.Controls.Add( reportBookItemPanel );

      // The book ID becomes the Items key, so the same book appearing twice in the list would make
      // the Hashtable add throw.
      AddItem( aReportBookModel.ID, reportBookItemHolderPanel );

    }

    /// <summary>
    /// Picks up newly published books; Items is cleared with the controls so the same IDs can be
    /// added again.
    /// </summary>
    public void RefreshReportBooks()
    {
      mContentPanel.Controls.Clear();
      Items.Clear();
      PopulateReportBooks();
    }

    #endregion



  }
}
