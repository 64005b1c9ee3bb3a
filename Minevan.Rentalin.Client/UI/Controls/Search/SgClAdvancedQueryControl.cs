/*
 * Advanced-search form of the query control. It reports SearchType Advanced, docks the inherited
 * tab control to fill the panel, and adds it to the panel's controls. It raises
 * AdvancedOptionsShow when the selected tab is the advanced-options page and
 * AdvancedOptionsNotShow otherwise. The same check runs after every add or remove of a search item
 * type, so listeners hear of it even without a tab change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Crownwood.Magic.Common;
using Crownwood.Magic.Controls;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
	/// <summary>
	/// Descripción breve de SgClAdvancedQueryControl.
	/// </summary>
	public class SgClAdvancedQueryControl : SgClQueryControl
	{
		# region Sección de los mannejadores de eventos

		public event ControlEventHandler AdvancedOptionsShow;
		public event ControlEventHandler AdvancedOptionsNotShow;

		protected virtual void OnAdvancedOptionsShow( ControlEventArgs e )
		{
			if ( this.AdvancedOptionsShow != null )
			{
				this.AdvancedOptionsShow( this, e );
			}
		}
		
		protected virtual void OnAdvancedOptionsNotShow( ControlEventArgs e )
		{
			if ( this.AdvancedOptionsNotShow != null )
			{
				this.AdvancedOptionsNotShow( this, e );
			}
		}

		# endregion

		#region Sección de propiedades y atributos

		public override SgSearchType SearchType
		{
			get
			{
				return SgSearchType.Advanced;
			}
		}

		public DxIDETabControl IDETabControl
		{
			get
			{
				return this.mIDETabControl;
			}
		}

		#endregion

		public SgClAdvancedQueryControl( DxForm aContainerForm ) : base( aContainerForm )
		{
			// The base constructor creates the tab control and its two pages but does not add it
			// to Controls, so this constructor places it.
			this.mIDETabControl.Dock = DockStyle.Fill;
			this.mIDETabControl.Style = VisualStyle.IDE;
			this.mIDETabControl.Appearance = Crownwood.Magic.Controls.TabControl.VisualAppearance.MultiForm;
			this.mIDETabControl.PositionTop = true;
			this.mIDETabControl.ShowClose = false;
			this.mIDETabControl.ShowArrows = false;
			this.mIDETabControl.BackColor = SystemColors.ControlLight;
			this.Controls.Add( this.mIDETabControl );
			this.mIDETabControl.SelectionChanged += new EventHandler(mIDETabControl_SelectionChanged);
		}

		protected override void AddItemTypeToSearch( SgSearchItemType aSearchType )
		{
			base.AddItemTypeToSearch( aSearchType );
			// Runs the selection check with null arguments; the handler does not read e, so this
			// is safe to call directly.
			this.mIDETabControl_SelectionChanged( this, null );
		}


		protected override void RemoveItemTypeOfSearch( SgSearchItemType aSearchType )
		{
			base.RemoveItemTypeOfSearch( aSearchType );
			this.mIDETabControl_SelectionChanged( this, null );
		}
		
		#region Sección de manejadores de eventos propios de la clase
		
		private void mIDETabControl_SelectionChanged(object sender, EventArgs e)
		{
			if ( this.IDETabControl.SelectedTab is SgClSearchAdvancedOptionsTabPage )
			{
				// The event carries the selected tab page itself, cast to Control.
				ControlEventArgs cea = new ControlEventArgs( ( Control )this.IDETabControl.SelectedTab );
				this.OnAdvancedOptionsShow( cea );
			}
			else
			{
				// Here the event carries the query control rather than a tab page.
				ControlEventArgs cea = new ControlEventArgs( this );
				this.OnAdvancedOptionsNotShow( cea );
			}
		}
		
		#endregion
	}
}
