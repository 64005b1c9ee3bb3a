#region

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.Portal
{
  /// <summary>
  /// Panel with a title strip on top and a content area below it. Items in the content area are
  /// kept in mItems under an integer ID.
  /// </summary>
  public class SgClPortalPanel : DxPanel
  {
    #region Attributes

    protected DxPanel mTitlePanel;
    protected DxLabel mTitleLabel;
    protected DxPanel mContentPanel;
    protected Hashtable mItems;
    protected string mTitle;

    #endregion

    #region Builders

    public SgClPortalPanel( DxForm aContainerForm, string aTitle )
      : base( aContainerForm )
    {
      mTitle = aTitle;
      mItems = new Hashtable();
      Initialize();
    }

    #endregion

    protected void Initialize( )
    {
      DockPadding.All = 10;

      mTitlePanel = new DxPanel( mContainerForm );
      mTitlePanel.Dock = DockStyle.Top;
      mTitlePanel.BackColor = Color.WhiteSmoke;
      mTitlePanel.Height = 15;
      mTitlePanel.BorderStyle = BorderStyle.FixedSingle;
      mTitlePanel.Dock = DockStyle.Top;
      Controls.Add( mTitlePanel );

      mTitleLabel = new DxLabel( mContainerForm );
      mTitleLabel.ForeColor = Color.Black;
      mTitleLabel.Text = mTitle;
      mTitleLabel.AutoSize = true;
      mTitlePanel.Controls.Add( mTitleLabel );

      mContentPanel = new DxPanel( mContainerForm );
      mContentPanel.Dock = DockStyle.Fill;
      mContentPanel.DockPadding.Top = 5;
      // WinForms docks controls in reverse z-order, so the Fill panel is brought to the front. It
      // is then docked last and takes only the space the Top title panel leaves.
      Controls.Add( mContentPanel );
      mContentPanel.BringToFront();

    }

    public string Title
    {
      get
      {
        return mTitle;
      }
    }

    public Hashtable Items
    {
      get
      {
        return mItems;
      }
    }

    public void AddItem( int aID, DxLinkLabel aLinkLabel, string aText )
    {

      DxPanel itemPanel = new DxPanel( mContainerForm );
      DxLabel aTextLabel = new DxLabel( mContainerForm );

      itemPanel.DockPadding.Left = 10;
      itemPanel.DockPadding.Right = 10;

      // Each new Top-docked item is added last to the collection, so it is docked first and
      // appears above the items added before it.
      itemPanel.Dock = DockStyle.Top;
      itemPanel.BackColor = Color.White;
      itemPanel.Height = 20;

      aLinkLabel.Dock = DockStyle.Fill;

      aTextLabel.Text = aText;
      aTextLabel.Dock = DockStyle.Right;
      aTextLabel.AutoSize = true;

      // Se se cambia  el autoscroll del panel que contiene al link
      // y al label, al cambiar el texto (actualizar el label) de un item,
      // dependiendo de la longitud del texto se añaden las barras de
      // scroll que cortan el contenido del item, pero creando el label,
      // se puede al hacer un resize, mostrar el contenido faltante
      itemPanel.AutoScroll = true;

      // Cada que el texto y por lo tanto el label cambia, se saca como parámetro
      // las dimensiones obtenidas por el AutoSize, pero si ya se ha abierto una ventana,
      // anteriormente se saca de dimensiones del parent y no aparece todo el contenido
      // Por lo que se debe actualizar cada que el Texto del label cambia y se mandan las
      // dimensiones otra vez.
      aTextLabel.AutoSizeChanged += new EventHandler( titleLabel_AutoSizeChanged );

      // The link (Fill) is added before the right-docked label, so the label is docked first and
      // the link fills whatever width remains.
      itemPanel.Controls.Add( aLinkLabel );
      itemPanel.Controls.Add( aTextLabel );

      AddPanel( aID, itemPanel );

    }

    public void AddItem( int aID, DxLinkLabel aLinkLabel, string aText1, string aText2 )
    {

      DxPanel itemPanel = new DxPanel( mContainerForm );
      DxLabel aTextLabel1 = new DxLabel( mContainerForm );
      DxLabel aTextLabel2 = new DxLabel( mContainerForm );

      itemPanel.DockPadding.Left = 10;
      itemPanel.DockPadding.Right = 10;

      itemPanel.Dock = DockStyle.Top;
      itemPanel.BackColor = Color.White;
      itemPanel.Height = 20;

      aLinkLabel.Dock = DockStyle.Left;
      aLinkLabel.AutoSize = true;

      aTextLabel1.Text = aText1;
      aTextLabel1.Dock = DockStyle.Right;
      aTextLabel1.AutoSize = true;

      aTextLabel2.Text = aText2;
      aTextLabel2.Dock = DockStyle.Right;
      aTextLabel2.AutoSize = true;

      itemPanel.Controls.Add( aLinkLabel );
      // Both labels dock Right in reverse order of adding, so aTextLabel2 ends at the far right
      // with aTextLabel1 just to its left.
      itemPanel.Controls.Add( aTextLabel1 );
      itemPanel.Controls.Add( aTextLabel2 );

      AddPanel( aID, itemPanel );

    }

    /// <summary>
    /// Only padding and docking are set here; the caller's panel keeps its own height and colours.
    /// </summary>
    public void AddItem( int aID, DxPanel aPanel )
    {

      aPanel.DockPadding.Left = 10;
      aPanel.DockPadding.Right = 10;

      aPanel.Dock = DockStyle.Top;

      AddPanel( aID, aPanel );

    }

    /// <summary>
    /// An unknown ID is ignored.
    /// </summary>
    public void RemoveItem( int aID )
    {

      if( mItems.ContainsKey( aID ) )
      {
        mContentPanel.Controls.Remove( ( DxPanel ) mItems[aID] );
        mItems.Remove( aID );
      }

    }

    private delegate void AddPanelInvoker( int aID, DxPanel aPanel );

    /// <summary>
    /// Marshals the add onto the UI thread. Invoke blocks until ProcessAddPanel finishes.
    /// Exceptions on that path, such as a duplicate ID, are logged and not rethrown; on the UI
    /// thread they propagate.
    /// </summary>
    protected void AddPanel( int aID, DxPanel aPanel )
    {

      if( InvokeRequired )
      {

        try
        {
          AddPanelInvoker mi = new AddPanelInvoker( ProcessAddPanel );
          object[] myParams = new object[] { aID, aPanel };
          base.Invoke( mi, myParams );
        }
        catch( Exception e )
        {
          DxApplication.Application.Log.Write( this, "Error when trying ti add a panel\nException: " + e, DxLogLevel.Error );
        }
      }
      else
      {
        ProcessAddPanel( aID, aPanel );
      }
    }

    protected void ProcessAddPanel( int aID, DxPanel aPanel )
    {

      // Hashtable.Add throws on a duplicate ID before the panel is shown, so mItems and the
      // visible items stay in step.
      mItems.Add( aID, aPanel );
      mContentPanel.Controls.Add( aPanel );

    }



    private void titleLabel_AutoSizeChanged( object sender, EventArgs e )
    {

      DxPanel aLabelParent = ( DxPanel ) sender;
      aLabelParent.Height += aLabelParent.Height;

    }

  }
}
