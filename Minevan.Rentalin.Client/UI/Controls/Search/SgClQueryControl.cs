/*
 * Abstract panel that holds a tab control with a common-options page and an advanced-options page.
 * It keeps two hashtables keyed by search item type: the UI descriptor of each type and the
 * options control that descriptor built. AddSearchTypes reconciles the held types with a requested
 * list by calling the virtual AddItemTypeToSearch and RemoveItemTypeOfSearch. Subclasses override
 * these to react to each change and must add the tab control to the panel themselves.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{
	/// <summary>
	/// Descripción breve de SgClQueryControl.
	/// </summary>
	public abstract class SgClQueryControl : DxPanel
	{
		#region Sección de variables privadas y protegidas

		protected DxIDETabControl mIDETabControl;
		protected SgClSearchCommonOptionsTabPage mCommonOptionsTabPage;
		protected SgClSearchAdvancedOptionsTabPage mAdvancedOptionsTabPage;
		/// <summary>
		/// Both tables are always written and removed together under the same key, so their key
		/// sets stay equal.
		/// </summary>
		protected Hashtable mUIDescriptors;
		protected Hashtable mOptionsGroupBoxes;
		protected int mPrivateHeight;
		protected bool mSimpleUI;

		#endregion

		#region Sección de propiedades y atributos

		public abstract SgSearchType SearchType { get; }

		#endregion

		public SgClQueryControl( DxForm aContainerForm ) : base( aContainerForm )
		{
			mIDETabControl = new DxIDETabControl( mContainerForm );
			mCommonOptionsTabPage = new SgClSearchCommonOptionsTabPage( "Opciones", mIDETabControl );
			mAdvancedOptionsTabPage = new SgClSearchAdvancedOptionsTabPage( "Opciones avanzadas", mIDETabControl );
			mUIDescriptors = new Hashtable();
			mOptionsGroupBoxes = new Hashtable();
			mIDETabControl.TabPages.Add( mCommonOptionsTabPage );
			mIDETabControl.TabPages.Add( mAdvancedOptionsTabPage );
		}

        public int PrivateHeight
        {
            get
            {
                return mPrivateHeight;
            }
		}

		public Hashtable UIDescriptors
		{
			get
			{
				return mUIDescriptors;
			}
		}

		public ICollection UIDescriptorsKeys
		{
			get
			{
				// Hashtable.Keys is a live view of the table, so later adds and removes show
				// through it.
				return mUIDescriptors.Keys;
			}
		}

		public SgClSearchCommonOptionsTabPage CommonOptionsTabPage
		{
			get
			{
				return mCommonOptionsTabPage;
			}
		}

		public Hashtable UIGroupBoxes
		{
			get
			{
				return mOptionsGroupBoxes;
			}
		}


        public SgClSearchAdvancedOptionsTabPage AdvancedOptionsTabPage
        {
            get
            {
                return mAdvancedOptionsTabPage;
            }
        }

        public void AddSearchTypes( ArrayList aItemTypes )
        {
			if ( aItemTypes == null )
			{
				return;
			}
			// Clearing runs only when the panel already has child controls; it empties both tables
			// directly, without RemoveItemTypeOfSearch, so subclass overrides are not called. The
			// code then falls into the equal-count branch with 0 = 0, which finds nothing to
			// change.
			if ( ( aItemTypes.Count == 0 ) && ( this.Controls.Count > 0 ) )
			{
				mAdvancedOptionsTabPage.ClearControl();
				mUIDescriptors.Clear();
				mOptionsGroupBoxes.Clear();
			}
			else if ( aItemTypes.Count == 0 )
			{
				return;
			}
			// With equal counts the sets may still differ: holding {A,B} and given {B,C} drops A
			// and then adds C. Types are collected first because the hashtable cannot be changed
			// while its keys are being enumerated.
			if ( aItemTypes.Count == mOptionsGroupBoxes.Count )
			{
				// tengo que eliminar los que están de más y agregar los que faltan.
				ArrayList searchItemTypesToDrop = new ArrayList();
				ArrayList searchItemTypesToAdd = new ArrayList();
				// 1ero elimino los que están de más.
				foreach ( SgSearchItemType searchItemType in mOptionsGroupBoxes.Keys )
				{
					if ( aItemTypes.Contains( searchItemType ) == false )
					{
						searchItemTypesToDrop.Add( searchItemType );
					}
				}
				foreach ( SgSearchItemType searchItemType in searchItemTypesToDrop )
				{
					this.RemoveItemTypeOfSearch( searchItemType );
				}
				// 2do agrego los que faltan
				foreach ( SgSearchItemType searchItemType in aItemTypes )
				{
					if ( mOptionsGroupBoxes.ContainsKey( searchItemType ) == false )
					{
						searchItemTypesToAdd.Add( searchItemType );
					}
				}
				foreach ( SgSearchItemType searchItemType in searchItemTypesToAdd )
				{
					this.AddItemTypeToSearch( searchItemType );
				}
			}
			else if ( aItemTypes.Count > mOptionsGroupBoxes.Count )
			{
				// tengo que agregar el que falta.
				bool bfound = false;
				SgSearchItemType ssit = default( SgSearchItemType );
				foreach ( SgSearchItemType searchItemType in aItemTypes )
				{
					if ( mOptionsGroupBoxes.ContainsKey( searchItemType ) == false )
					{
						bfound = true;
						ssit = searchItemType;
						break;
					}
				}
				if ( bfound == true )
				{
					this.AddItemTypeToSearch( ssit );
				}
			}
			else
			{
				// Tengo que eliminar el que sobra
				bool bfound = false;
				SgSearchItemType ssit = default( SgSearchItemType );
				foreach ( SgSearchItemType searchItemType in mOptionsGroupBoxes.Keys )
				{
					if ( aItemTypes.Contains( searchItemType ) == false )
					{
						bfound = true;
						ssit = searchItemType;
						break;
					}
				}
				if ( bfound == true )
				{
					this.RemoveItemTypeOfSearch( ssit );
				}
			}
        }

		protected virtual void AddItemTypeToSearch( SgSearchItemType aSearchType )
		{
			// The descriptor's SearchItemType, not the argument, is the key used in both tables.
			SgModelSearchUIDescriptor uid = SgClModelUITools.ModelUITools.GetSearchUIDescriptorBySearchItemType( aSearchType );
			if ( mOptionsGroupBoxes.ContainsKey( uid.SearchItemType ) == false )
			{
				// The descriptor may return null; the type is still recorded and counted, and only
				// non-null controls go onto the advanced page.
				IDxControl idxcOptionsGroupBox = uid.GetAdvancedSearchOptionsControl( mContainerForm );
				if ( idxcOptionsGroupBox != null )
				{
					this.mAdvancedOptionsTabPage.AddControl( idxcOptionsGroupBox );
				}
				mUIDescriptors[uid.SearchItemType] = uid;
				mOptionsGroupBoxes[uid.SearchItemType] = idxcOptionsGroupBox;
			}
		}

		protected virtual void RemoveItemTypeOfSearch( SgSearchItemType aSearchType )
		{
			SgModelSearchUIDescriptor uid = SgClModelUITools.ModelUITools.GetSearchUIDescriptorBySearchItemType( aSearchType );
			if ( mOptionsGroupBoxes.ContainsKey( uid.SearchItemType ) == true )
			{
				// A stored null is possible (see AddItemTypeToSearch), so the page removal is
				// guarded while both table entries are still removed.
				IDxControl idxcOptionsGroupBox = ( IDxControl )mOptionsGroupBoxes[uid.SearchItemType];
				if ( idxcOptionsGroupBox != null )
				{
					this.mAdvancedOptionsTabPage.RemoveControl( idxcOptionsGroupBox );
				}
				mUIDescriptors.Remove( uid.SearchItemType );
				mOptionsGroupBoxes.Remove( uid.SearchItemType );
			}
		}
	}
}
