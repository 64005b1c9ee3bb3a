/*
 * Builds a search query form in one of two fixed layouts: a simple one with a single text box and
 * a sort combo, or an advanced one with four word boxes, a list of search object types and result
 * options. The panel swaps between a simple and an advanced query control, changing its own height
 * to suit. On the search button or Enter, it builds one SgSearchParameters per checked object type
 * and raises QueryRequested. The settings manager holds the checked object names, the page size
 * and the group box parameters. They are read in Initialize and ReloadOptions, written by the save
 * button, and reloaded when "SearchTimeValue" changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls.Base.Search;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls.Search
{


	/// <summary>
	/// Docks to the top of its container, and its Height switches between SimpleHeight,
	/// AdvancedHeight or a larger value taken from the advanced options tab.
	/// </summary>
	public class SgClSearchQueryPanel: DxPanel
	{

		#region Atributos y constructores

			protected DxLabel mObjectsLabel;
			protected DxMultipleComboBox mObjectsComboBox;
			protected DxRadioButton mSimpleRadioButton;
			protected DxRadioButton mAdvancedRadioButton;
			protected DxLabel mQueryLabel;
			protected DxTextBox mQueryTextBox;
			protected DxLabel mExactPhraseQueryLabel;
			protected DxTextBox mExactPhraseQueryTextBox;
			protected DxLabel mAtLeastOneQueryLabel;
			protected DxTextBox mAtLeastOneQueryTextBox;
			protected DxLabel mWithoutQueryLabel;
			protected DxTextBox mWithoutQueryTextBox;
			protected DxButton mQueryButton;
			protected DxComboBox mSortComboBox;
			protected DxButton mAdvancedButton;

			protected DxLabel mResultsLabel;
			protected DxComboBox mResultsComboBox;
			protected DxButton mSaveOptionsButton;
			protected DxPanel mUpperPanel;
			protected DxPanel mLowerPanel;
			protected DxPanel mAuxPanel;

			/// <summary>
			/// Exactly one of these two query controls is referenced by mSelectedQueryControl, and
			/// only that one sits inside mAuxPanel; ToggleQueryPanel moves between them.
			/// </summary>
			protected SgClSimpleQueryControl mSimpleQuery;
			protected SgClAdvancedQueryControl mAdvancedQuery;
			protected SgClQueryControl mSelectedQueryControl;

			/// <summary>
			/// Fixed at construction: chooses the layout built in Initialize, the panel heights and
			/// how SearchWords composes the query text. It is independent of which query control is
			/// currently selected.
			/// </summary>
			protected bool mSimpleUI;

			protected SgClSearchResultsPanel mResultsPanel;


			// Constructores
			public SgClSearchQueryPanel( DxForm aContainerForm, bool aSimpleUI, SgClSearchResultsPanel aResultsPanel )
				:base( aContainerForm )
			{
				// Receives the chosen page size in QueryProcess before any query event is raised.
				mResultsPanel = aResultsPanel;

				mSimpleUI = aSimpleUI;

				// Control de tipo de objetos de búsqueda
				mObjectsLabel = new DxLabel( mContainerForm );
				mObjectsComboBox = new DxMultipleComboBox( mContainerForm );

				// Control de tipo de UI de búsqueda
				mSimpleRadioButton = new DxRadioButton( mContainerForm );
				mAdvancedRadioButton = new DxRadioButton( mContainerForm );

				// Control de palabras a buscar
				mQueryLabel = new DxLabel( mContainerForm );
				mQueryTextBox = new DxTextBox( mContainerForm );

				mExactPhraseQueryLabel = new DxLabel( mContainerForm );
				mExactPhraseQueryTextBox = new DxTextBox( mContainerForm );

				mAtLeastOneQueryLabel = new DxLabel( mContainerForm );
				mAtLeastOneQueryTextBox = new DxTextBox( mContainerForm );

				mWithoutQueryLabel = new DxLabel( mContainerForm );
				mWithoutQueryTextBox = new DxTextBox( mContainerForm );

				mQueryButton = new DxButton( mContainerForm );
				mAdvancedButton = new DxButton( mContainerForm );
				mSortComboBox = new DxComboBox( mContainerForm );
			
				mUpperPanel = new DxPanel( mContainerForm );
				mLowerPanel = new DxPanel( mContainerForm );
				mAuxPanel = new DxPanel( mContainerForm );

				// Cuadros de diálogo de búsqueda
				mSimpleQuery = new SgClSimpleQueryControl( mContainerForm );
				// Every control is created before Initialize runs, because Initialize sets their
				// properties, nests them in panels and attaches handlers to them.
				mAdvancedQuery = new SgClAdvancedQueryControl( mContainerForm );

				// Control de búsqueda seleccionado actualmente
				mSelectedQueryControl = mSimpleQuery;

				// Control de opciones
				mResultsComboBox = new DxComboBox( mContainerForm );
				mResultsLabel = new DxLabel( mContainerForm );
				mSaveOptionsButton = new DxButton( mContainerForm );
		

				// Inicializar propiedades
				Initialize();

				// ProcessSettingsModified reacts only to the "SearchTimeValue" key, reloading all
				// options from the settings manager.
				SgClApplication.Application.SettingsManager.SettingAddedOrModified += new SettingsHandler( ProcessSettingsModified );
			}

		#endregion 


		#region Inicialización

			// Crear e inicializar controles de la página
			protected void Initialize()
			{

				// PARÁMETROS DE BÚSQUEDA

					// LABEL de palabras a buscar
					if ( mSimpleUI == true )
						mQueryLabel.Text = "Palabra(s) a buscar: ";
					else
						mQueryLabel.Text = "Con todas las palabras: ";
					// Each label takes a fixed 125-pixel strip on the left, and its Top-docked
					// text box fills the rest of its row; mObjectsLabel and the radio button
					// offset use the same width.
					mQueryLabel.Dock = DockStyle.Left;
					mQueryLabel.Width = 125;

					// TEXTBOX de búsqueda básica
					mQueryTextBox.Dock = DockStyle.Top;
					
					
					// LABEL de frase exacta
					mExactPhraseQueryLabel.Text = "Con frase exacta: ";
					mExactPhraseQueryLabel.Dock = DockStyle.Left;
					mExactPhraseQueryLabel.Width = 125;

					// Textbox de frase exacta
					mExactPhraseQueryTextBox.Dock = DockStyle.Top;


					// LABEL de algunas palabras
					mAtLeastOneQueryLabel.Text = "Al menos una palabra: ";
					mAtLeastOneQueryLabel.Dock = DockStyle.Left;
					mAtLeastOneQueryLabel.Width = 125;
					
					// TEXTBOX de algunas palabras
					mAtLeastOneQueryTextBox.Dock = DockStyle.Top;


					// LABEL de sin las palabras
					mWithoutQueryLabel.Text = "Sin las palabras: ";
					mWithoutQueryLabel.Dock = DockStyle.Left;
					mWithoutQueryLabel.Width = 125;

					// TEXTBOX de sin estas palabras
					mWithoutQueryTextBox.Dock = DockStyle.Top;

					// BOTON de búsqueda
					mQueryButton.Text = "Buscar";
					// In the advanced layout this Bottom value is later copied to panelPadding,
					// and the button itself is re-docked to Top inside the options panel.
					if ( mSimpleUI == false )
						mQueryButton.Dock = DockStyle.Bottom;
					else
						mQueryButton.Dock = DockStyle.Left;


					// Item positions matter: QueryProcess maps indices 1 to 4 to sort fields for
					// reports, while index 0 and no selection leave the sort unchanged.
					mSortComboBox.Width -= 60;
					mSortComboBox.Dock = DockStyle.Bottom;
					mSortComboBox.Items.Add( "Relevancia" );
					mSortComboBox.Items.Add( "Datos actuales" );
					mSortComboBox.Items.Add( "Fuente - Ascendente" );
					mSortComboBox.Items.Add( "Fuente - Descendente" );
					mSortComboBox.Items.Add( "Actualización más frecuente" );
					
					// A negative stored value leaves the combo with no selection, so
					// ProcessChangeSortBy stores nothing until the user picks an entry.
					if ( SgClApplication.Application.CubeSearcher.ResultsSortBy >= 0 )
						mSortComboBox.SelectedIndex = SgClApplication.Application.CubeSearcher.ResultsSortBy;

					mSortComboBox.SelectionChangeCommitted += new EventHandler( ProcessChangeSortBy );

					mAdvancedButton.Text = "Opc.Avanzadas";
					mAdvancedButton.Dock = DockStyle.Bottom;
					mAdvancedButton.Width += 20;



				// CONFIGURACIÓN DE RESULTADOS
					
					// LABEL de configuración de resultados
					mResultsLabel.Text = "Nº res:";
					
					// Combo de configuración de resultados
					mResultsComboBox.Items.Add( "10" );
					// These strings are parsed with int.Parse in QueryProcess and saved as text
					// under "SearchResultsNumber", so they must stay plain integers.
					mResultsComboBox.Items.Add( "20" );
					mResultsComboBox.Items.Add( "30" );
					mResultsComboBox.Items.Add( "50" );
					mResultsComboBox.Items.Add( "100" );

					// The stored value was written from SelectedItem.ToString() by
					// ProcessSaveSearchConfiguration, so it matches one of the strings above.
					if ( SgClApplication.Application.SettingsManager.ContainsKey( "SearchResultsNumber" ) == true )
						mResultsComboBox.SelectedItem = SgClApplication.Application.SettingsManager[ "SearchResultsNumber" ];
					else
						mResultsComboBox.SelectedIndex = 0;


					// BOTON de grabar opciones
					mSaveOptionsButton.Text = "Grabar opciones";
					mSaveOptionsButton.Font = new Font( mSaveOptionsButton.Font, FontStyle.Bold );


				// LABEL de tipo de objetos de búsqueda
				mObjectsLabel.Text = "Objetos de búsqueda: ";
				mObjectsLabel.Dock = DockStyle.Left;
				mObjectsLabel.Width = 125;

				// Control de tipo de Objetos de búsqueda
				mObjectsComboBox.Dock = DockStyle.Top;

				// FillSearchObjectsList adds one item per search model, with its SgSearchItemType
				// in Tag; the handler then keeps both query controls informed as items are
				// checked.
				mObjectsComboBox.ItemsListView.ItemCheck += new ItemCheckEventHandler( ProcessItemChangeCheckStatus );
				FillSearchObjectsList();


				// RADIOBUTTONS de tipo de UI de búsqueda

					// RadioButton Simple
					mSimpleRadioButton.Text = "Simple";
					mSimpleRadioButton.Checked = true;
					mSimpleRadioButton.Left = mObjectsLabel.Width;

					// RadioButton Avanzada
					mAdvancedRadioButton.Text = "Avanzada";
					mAdvancedRadioButton.Checked = false;
					// Places the Advanced button 10 pixels to the right of the Simple button, both
					// starting after the 125-pixel label column.
					mAdvancedRadioButton.Left = mSimpleRadioButton.Left + mSimpleRadioButton.Width + 10;

					// Panel contenedor para RadioButtons
					DxPanel auxRadioPanel = new DxPanel( mContainerForm );
					auxRadioPanel.Controls.Add( mSimpleRadioButton );
					auxRadioPanel.Controls.Add( mAdvancedRadioButton );


				// Panel superior
				mUpperPanel.Dock = DockStyle.Top;
				// The upper panel holds the query rows, plus the object list in the advanced
				// layout: 36 pixels for the single simple row, 146 for the advanced rows.
				if ( mSimpleUI == true )
					mUpperPanel.Height = 36;
				else
					mUpperPanel.Height = 146;

				// Panel Inferior
				mLowerPanel.Dock = DockStyle.Fill;
				mAuxPanel.Dock = DockStyle.Fill;
				mAuxPanel.DockPadding.All = 10;

				// Agregar controles de búsqueda
				mSimpleQuery.Dock = DockStyle.Fill;
				mAdvancedQuery.Dock = DockStyle.Fill;

				// Panel de query
				DxPanel queryPanel = new DxPanel( mContainerForm );
				queryPanel.Dock = DockStyle.Top;
				if ( mSimpleUI == true )
					queryPanel.DockPadding.Top = 10;
				else
					queryPanel.DockPadding.Top = 5;
				queryPanel.DockPadding.Left = 5;
				queryPanel.DockPadding.Right = 5;

				// Advanced height 117 is four 28-pixel rows plus the 5-pixel top padding: 28 + 56
				// + 28 + 5.
				if ( mSimpleUI == true )
					queryPanel.Height = 33;
				else
					queryPanel.Height = 117;


				DxPanel panelObjects = new DxPanel( mContainerForm );
				panelObjects.Dock = DockStyle.Fill;
				// In the simple layout this panel is never added to mUpperPanel, so the object
				// list stays hidden; it is still filled and checked, and SearchItemTypes reads
				// from it.
				if ( mSimpleUI == true )
					panelObjects.Height = 0;
				else
					panelObjects.Height = 22;
				panelObjects.DockPadding.Left = 5;
				panelObjects.DockPadding.Top = 5;
				panelObjects.DockPadding.Bottom = 5;
				panelObjects.DockPadding.Right = 5;


				// Las cuatro cajas de texto y sus labels
				if ( mSimpleUI == false )
				{
					DxPanel panel1 = new DxPanel( mContainerForm );
					DxPanel panel2 = new DxPanel( mContainerForm );
					DxPanel panel3 = new DxPanel( mContainerForm );
					DxPanel panel4 = new DxPanel( mContainerForm );
					DxPanel panel5 = new DxPanel( mContainerForm );
					
					// Row order from top to bottom: all words (panel1), exact phrase and at least
					// one (both in panel2), then without (panel3).
					panel1.Dock = DockStyle.Top;
					panel2.Dock = DockStyle.Fill;
					panel3.Dock = DockStyle.Bottom;
					panel4.Dock = DockStyle.Top;
					panel5.Dock = DockStyle.Bottom;

					panel1.Height = 28;
					panel3.Height = 28;
					panel4.Height = 28;
					panel5.Height = 28;

					panel1.Controls.Add( mQueryTextBox );
					panel1.Controls.Add( mQueryLabel );

					panel4.Controls.Add( mExactPhraseQueryTextBox );
					panel4.Controls.Add( mExactPhraseQueryLabel );
					
					panel5.Controls.Add( mAtLeastOneQueryTextBox );
					panel5.Controls.Add( mAtLeastOneQueryLabel );

					panel3.Controls.Add( mWithoutQueryTextBox );
					panel3.Controls.Add( mWithoutQueryLabel );

					panel2.Controls.Add( panel4 );
					panel2.Controls.Add( panel5 );

					panel2.DockPadding.Right = 10;
					panel1.DockPadding.Right = 10;
					panel3.DockPadding.Right = 10;
					// Tab order follows the rows visually: all words, then the middle pair, then
					// the excluded words.
					panel1.TabIndex = 1;
					panel2.TabIndex = 2;
					panel3.TabIndex = 3;


					// panel2 is added first so that WinForms docks it last, letting its Fill take
					// only the space left between the Top panel1 and the Bottom panel3.
					queryPanel.Controls.Add( panel2 );
					queryPanel.Controls.Add( panel1 );
					queryPanel.Controls.Add( panel3 );
				}
				else
				{
					// Si es simple, solo se usa la primera caja de texto
					queryPanel.Controls.Add( mQueryTextBox );
					queryPanel.Controls.Add( mQueryLabel );
				}


				// El boton de búsqueda
				if ( mSimpleUI == false )
				{
					// Inherits the Bottom dock set earlier for the query button and the button's
					// width.
					DxPanel panelPadding = new DxPanel( mContainerForm );
					panelPadding.Dock = mQueryButton.Dock;
					panelPadding.Width = mQueryButton.Width;
					mQueryButton.Dock = DockStyle.Top;
					mQueryButton.Height = 26;

					DxPanel panelOptions = new DxPanel( mContainerForm );
					panelOptions.Dock = DockStyle.Top;
					// The Fill-docked label gets what the 26-pixel button and the 22-pixel combo
					// leave: 67 - 26 - 22 = 19 pixels.
					panelOptions.Height = 67;

					mResultsLabel.Height = 22;
					mResultsLabel.Dock = DockStyle.Fill;
					mResultsLabel.TextAlign = ContentAlignment.MiddleLeft;

					mResultsComboBox.Height = 22;
					mResultsComboBox.Dock = DockStyle.Bottom;


					panelOptions.Controls.Add( mResultsLabel );
					panelOptions.Controls.Add( mQueryButton );					
					panelOptions.Controls.Add( mResultsComboBox );

					mSaveOptionsButton.Dock = DockStyle.Bottom;
					mSaveOptionsButton.Height += 10;

					panelPadding.Controls.Add( panelOptions );
					panelPadding.Controls.Add( mSaveOptionsButton );
				
					queryPanel.Controls.Add( panelPadding );

					// The save button exists only in the advanced layout, so settings are written
					// only from there.
					mSaveOptionsButton.Click += new EventHandler( ProcessSaveSearchConfiguration );
				}
				else
				{
					DxPanel panelOptions = new DxPanel( mContainerForm );
					// In the simple layout the sort combo and the search button share a
					// right-docked strip as wide as both together; the sort combo appears only in
					// this layout.
					panelOptions.Width = mSortComboBox.Width + mQueryButton.Width;
					panelOptions.Height = queryPanel.Height;
					panelOptions.Dock = DockStyle.Right;
				
					panelOptions.Controls.Add( mSortComboBox );
					panelOptions.Controls.Add( mQueryButton );
					
					queryPanel.Controls.Add( panelOptions );
				}

				panelObjects.Controls.Add( mObjectsComboBox );
				panelObjects.Controls.Add( mObjectsLabel );


				// The object type list is shown only in the advanced layout.
				if ( mSimpleUI == false )
					mUpperPanel.Controls.Add( panelObjects );
				mUpperPanel.Controls.Add( queryPanel );

				mAuxPanel.Controls.Add( mSelectedQueryControl );
				mLowerPanel.Controls.Add( mAuxPanel );

				// The lower panel is added first so the Top-docked upper panel is laid out first
				// and the lower panel fills what remains.
				Controls.Add( mLowerPanel );
				Controls.Add( mUpperPanel );

				Dock = DockStyle.Top;
				// Starts at the simple height because mSelectedQueryControl starts as the simple
				// query control.
				Height = this.SimpleHeight;

				

				// Only the Simple button is watched; its CheckedChanged fires on both checking and
				// unchecking, and each firing toggles the query control once.
				mSimpleRadioButton.CheckedChanged += new EventHandler( ProcessQueryTypeChange );
				mQueryButton.Click += new EventHandler( ProcessQueryButtonClick );
				mQueryTextBox.KeyPress += new KeyPressEventHandler( ProcessQueryTextKeyPress );
				mExactPhraseQueryTextBox.KeyPress += new KeyPressEventHandler( ProcessQueryTextKeyPress );
				mAtLeastOneQueryTextBox.KeyPress += new KeyPressEventHandler( ProcessQueryTextKeyPress );
				mWithoutQueryTextBox.KeyPress += new KeyPressEventHandler( ProcessQueryTextKeyPress );
				mObjectsComboBox.ItemsListView.ItemCheck += new ItemCheckEventHandler( ProcessItemChangeCheckStatus );

				mAdvancedQuery.AdvancedOptionsShow += new ControlEventHandler( ProcessShowAdvanced );
				mAdvancedQuery.AdvancedOptionsNotShow += new ControlEventHandler( ProcessNotShowAdvanced );


				// Runs after the CheckedChanged handler is attached, so if checking Advanced
				// unchecks Simple, ToggleQueryPanel switches to the advanced query control.
				if ( mSimpleUI == false )
					mAdvancedRadioButton.Checked = true;


				// When nothing is saved, Initialize checks only "Reportes". ReloadOptions, called
				// at the end, reapplies the saved list, clears unlisted items, and defaults to
				// both "Bases de datos" and "Reportes".
				ArrayList arrayCheck = new ArrayList();
				string[] arrayCheckString;

				if ( SgClApplication.Application.SettingsManager.ContainsKey( "SearchObjects" ) == true )
				{
					string aux = SgClApplication.Application.SettingsManager[ "SearchObjects" ];
					arrayCheckString = aux.Split( new Char[] { ',' } );
				}
					
				else
				{
					arrayCheckString = new string[] { "Reportes" };
				}
					

				foreach ( string search in arrayCheckString )
					arrayCheck.Add( search );

				// Hides and shows the list in an order that leaves its Visible state as it was
				// before.
				if ( mObjectsComboBox.Visible == true )
				{
					mObjectsComboBox.Hide();
					mObjectsComboBox.Show();
				}
				else
				{
					mObjectsComboBox.Show();
					mObjectsComboBox.Hide();

				}

				// Matching is an exact comparison of item text with the saved comma-separated
				// names. Checking an item raises ItemCheck, which updates both query controls.
				foreach ( ListViewItem item in mObjectsComboBox.ItemsListView.Items )
				{
					if ( arrayCheck.Contains( item.Text ) == true )
						item.Checked = true;
				}

				ReloadOptions();
			}

			/// <summary>
			/// Each search model becomes one list item, tagged with the SgSearchItemType from its
			/// search descriptor. Its small image comes from the main form's resources, added to an
			/// image list in the same order as the items.
			/// </summary>
			protected void FillSearchObjectsList()
			{
				ArrayList searchItems = SgClModelUITools.ModelUITools.GetSearchModelNames();

				ColumnHeader colHeader = new ColumnHeader();
				ImageList imageList = new ImageList();

				// A single column with an empty header, 20 pixels wider than the list view itself.
				this.mObjectsComboBox.ItemsListView.Columns.Add( "", this.mObjectsComboBox.ItemsListView.Width + 20, HorizontalAlignment.Left );

				DxResourceManager resourceManager = new DxResourceManager( typeof( Minevan.Rentalin.Client.UI.Forms.SgClMainForm ) );
				string resourceName = "";
				Image image = null;
				ListViewItem item;

				foreach ( string modelName in searchItems )
				{
					item = new ListViewItem( modelName );
					item.Tag = SgClModelUITools.ModelUITools.GetSearchUIDescriptorByModelName( modelName ).SearchItemType;

					resourceName = SgClModelUITools.ModelUITools.GetModelUIInfo( (SgSearchItemType) item.Tag ).SmallImageResourceName;
					image = resourceManager.GetImage( resourceName );
					imageList.Images.Add( image );

					this.mObjectsComboBox.ItemsListView.Items.Add( item );
				}

				this.mObjectsComboBox.ItemsListView.SmallImageList = imageList;
				this.mObjectsComboBox.ShowIcons = true;
			}
		#endregion


		#region Eventos públicos
			public event QueryRequestedEventHandler QueryRequested;
			/// <summary>
			/// Raises the event only when a handler is attached; QueryProcess is its only caller
			/// here.
			/// </summary>
			protected virtual void OnQueryRequested( SgClQueryEventArgs e ) { if( QueryRequested != null ) QueryRequested( this, e ); }
		#endregion


		#region		Variables y Propiedades Públicas
			// Devuelve la altura de la pagina de búsqueda básica
			public int SimpleHeight
			{
				// The advanced layout is 22 pixels taller in both states: 70 against 48 here, 288
				// against 266 for AdvancedHeight.
				get
				{ 
					if ( mSimpleUI == true )
						return 48;
				
					return 70;
				}
			}

			// Devuelve la altura de la pagina de búsqueda avanzada
			public int AdvancedHeight
			{
				get
				{ 
					if ( mSimpleUI == true )
						return 266;
					return 288;
				}
			}

			public SgSimpleAdvancedSearchType SearchType
			{
				// Returns Simple whatever layout or query control is active.
				get{ return  SgSimpleAdvancedSearchType.Simple; }
			}


			/// <summary>
			/// ItemCheck fires before the check state changes, so the item at the given index is
			/// counted with its check inverted. Example: A is checked and the user checks the
			/// unchecked B at index 1, giving [A, B]; unchecking A instead gives an empty list. A
			/// negative index returns an empty list. Only items whose Tag is an SgSearchItemType
			/// are included.
			/// </summary>
			private ArrayList GetSearchItemTypes( int aCheckItemAtIndex )
			{
				ArrayList arrayList = new ArrayList();

				if ( aCheckItemAtIndex >= 0 )
				{
					ArrayList arrayListItemsAux = new ArrayList();
				
					for ( int i = 0; i < this.mObjectsComboBox.ItemsListView.Items.Count; i++ )
					{
						ListViewItem item = this.mObjectsComboBox.ItemsListView.Items[i];
						if ( item.Tag is SgSearchItemType )
						{
							if ( i == aCheckItemAtIndex )
							{
								if ( item.Checked == false )
									arrayList.Add( item.Tag );
							}
							else
							{
								if ( item.Checked == true )
									arrayList.Add( item.Tag );
							}
						}

					}
				}

				return arrayList;

			}

			/// <summary>
			/// Rebuilt on every access from the currently checked items, in list order; it returns
			/// an empty list when nothing is checked and does not filter Tag types.
			/// </summary>
			public ArrayList SearchItemTypes
			{
				get
				{
					ArrayList searchItemTypes = new ArrayList();

					if ( mObjectsComboBox.ItemsListView.CheckedItems.Count > 0 )
					{
						foreach ( ListViewItem item in mObjectsComboBox.ItemsListView.CheckedItems )
							searchItemTypes.Add( item.Tag );
					}

					return searchItemTypes;
				}
			}
		#endregion


		#region		Procesadores de Eventos

			/// <summary>
			/// Opens a search form at 75% of the main form's size, centred over it. Example: a
			/// 1200x800 main form at (100, 50) gives a 900x600 form at left 100 + 300/2 = 250 and
			/// top 50 + 200/2 = 150.
			/// </summary>
			private void ProcessShowAdvancedSearch( object sender, EventArgs e )
			{
				SgClSearchForm sgClSearchForm = new SgClSearchForm();

				sgClSearchForm.Width = (int) ( SgClApplication.Application.MainForm.Width * 0.75 );
				sgClSearchForm.Height = (int) ( SgClApplication.Application.MainForm.Height * 0.75 );

				sgClSearchForm.Left = SgClApplication.Application.MainForm.Left + ( SgClApplication.Application.MainForm.Width - sgClSearchForm.Width ) / 2;
				sgClSearchForm.Top = SgClApplication.Application.MainForm.Top + ( SgClApplication.Application.MainForm.Height - sgClSearchForm.Height ) / 2;

				sgClSearchForm.StartPosition = FormStartPosition.Manual;

				sgClSearchForm.Show();
			}

			private void ProcessNotShowAdvanced( object sender, ControlEventArgs e )
			{
				// Only the advanced query control drives height changes; while the simple one is
				// shown, these events are ignored.
				if ( mSelectedQueryControl is SgClAdvancedQueryControl )
				{
					Height = AdvancedHeight;
				}
			}

			private void ProcessShowAdvanced( object sender, ControlEventArgs e )
			{
				if ( mSelectedQueryControl is SgClAdvancedQueryControl )
				{
					SgClSearchAdvancedOptionsTabPage auxTab = (SgClSearchAdvancedOptionsTabPage) e.Control;
					int auxHeight = auxTab.ControlsHeight;

					// Allows 190 pixels around the tab's controls. With AdvancedHeight 288,
					// ControlsHeight 150 gives 340, while 80 gives 270 and falls back to 288.
					if ( ( auxHeight + 190 ) > AdvancedHeight )
					{
						Height = auxHeight + 190;
					}
					else
						Height = AdvancedHeight;
				}
			}


			
			private void ProcessQueryTypeChange( object sender, EventArgs e )
			{
				this.ToggleQueryPanel();
			}

			private void ProcessItemChangeCheckStatus( object sender, ItemCheckEventArgs e )
			{
				// Sends both query controls the set of types as it will be once this pending check
				// change is applied, so their type-dependent contents stay in line with the list.
				ArrayList searchItemTypesAux = GetSearchItemTypes( e.Index );

				mSimpleQuery.AddSearchTypes( searchItemTypesAux );
				mAdvancedQuery.AddSearchTypes( searchItemTypesAux );
			}

			private void ProcessSearchObjectsChanged( object sender, EventArgs e )
			{
				// Agregar los nuevos tipos de objetos de búsqueda a los controles para actualizar sus combos
				mSimpleQuery.AddSearchTypes( this.SearchItemTypes );
				mAdvancedQuery.AddSearchTypes( this.SearchItemTypes );
			}

			private void ProcessQueryButtonClick( object sender, EventArgs e )
			{
				QueryProcess();
			}

			private void ProcessQueryTextKeyPress( object sender, KeyPressEventArgs e )
			{
				char aux = e.KeyChar;

				// Character 13 is Enter, so pressing Enter in any of the four word boxes runs the
				// search, like the button does.
				if ( aux == (char) 13 )
				{
					QueryProcess();
				}
				
			}
		#endregion


		#region Otras funciones públicas

			// Método que cambia el Panel de meötodos de búsqueda
			public void ToggleQueryPanel()
			{
				// Removes the current control from mAuxPanel before switching the reference, then
				// adds the new one, so the panel never holds both.
				mAuxPanel.Controls.Remove( mSelectedQueryControl );

				if ( mSelectedQueryControl is SgClSimpleQueryControl )
				{
					// Cambiar a avanzado
					mSelectedQueryControl = mAdvancedQuery;

					if ( mAdvancedQuery.IDETabControl.SelectedTab is SgClSearchAdvancedOptionsTabPage )
					{
						SgClSearchAdvancedOptionsTabPage auxTab = (SgClSearchAdvancedOptionsTabPage) mAdvancedQuery.IDETabControl.SelectedTab;
						int auxHeight = auxTab.ControlsHeight;

						// Toggling allows 135 pixels around the options tab's controls, against
						// 190 in ProcessShowAdvanced. With AdvancedHeight 266, ControlsHeight 100
						// gives 266 and 200 gives 335.
						if ( ( auxHeight + 135 ) > AdvancedHeight )
						{
							Height = auxHeight + 135;
						}
						else
							Height = AdvancedHeight;
					}
					else
					{
						// On any other tab the height only grows to AdvancedHeight; a taller
						// height is left unchanged.
						if ( Height < AdvancedHeight )
						{
							Height = AdvancedHeight;
						}
					}
				}	
				else
				{
					// Cambiar a simple
					mSelectedQueryControl = mSimpleQuery;
					Height = SimpleHeight;
				}

				mAuxPanel.Controls.Add( mSelectedQueryControl );
			}

			public void ChangeQueryPanel( SgSearchType aSearchType )
			{
				// Since there are only two controls, a single toggle moves to the other one, so
				// the request is met only when the other control has the requested type.
				if ( mSelectedQueryControl.SearchType != aSearchType )
					ToggleQueryPanel();
			}
		#endregion


		#region Otras funciones privadas

			private void QueryProcess()
			{
				// The page size is set before the doSearch check, so it is updated even when no
				// query is raised; a missing selection makes this line throw.
				mResultsPanel.PageResults = int.Parse( mResultsComboBox.SelectedItem.ToString() );

				bool doSearch = false;
				
				// A search needs at least one checked object type and, after trimming, a non-blank
				// main box in the simple layout, or any non-blank box among the four in the
				// advanced one.
				if ( mSimpleUI == true )
					doSearch = ( mQueryTextBox.Text.Trim() != "" && SearchItemTypes.Count > 0 );
				else
					doSearch = ( ( mQueryTextBox.Text.Trim() != "" ||  mExactPhraseQueryTextBox.Text.Trim() != "" || mAtLeastOneQueryTextBox.Text.Trim() != "" || mWithoutQueryTextBox.Text.Trim() != "" ) && SearchItemTypes.Count > 0 );
				
				if ( doSearch )
				{
					ArrayList searchParameters = new ArrayList();

					ArrayList searchItemTypes = SgClModelUITools.ModelUITools.GetSearchModelNames();
				
					// One parameter set per non-null checked type, in list order. Each set gets
					// the user ID, the common tab's options and the same SearchWords string;
					// SearchItemTypes is rebuilt on each access.
					for ( int i = 0; i < SearchItemTypes.Count; i ++ )
					{
						if ( SearchItemTypes[i] != null)
						{
							SgSearchItemType searchType = (SgSearchItemType) SearchItemTypes[i];
					
							SgSearchParameters parameters;
							parameters = new SgSearchParameters( SgClApplication.Application.SessionModel.UserID );			
							parameters.SearchItemType = searchType;

							mSelectedQueryControl.CommonOptionsTabPage.AddParameters( parameters );

							parameters.SearchWords = SearchWords;
							searchParameters.Add( parameters );
						}
					}

					// Aqui se seleccionan los resultados de la pagina avanzada que realmente interesan,
					// de los resultados de todos los tipos de busqueda

					foreach( SgSearchItemType key in mSelectedQueryControl.UIGroupBoxes.Keys )
					{
						// Each group box adds its options only to the first parameter set of its
						// own type, so group boxes for unchecked types contribute nothing.
						SgModelSearchUIDescriptor descriptor = (SgModelSearchUIDescriptor) mSelectedQueryControl.UIDescriptors[ key ];
						DxAbstractModelSearchGroupBox aux = (DxAbstractModelSearchGroupBox) mSelectedQueryControl.UIGroupBoxes[ key ];

						if ( aux != null )
						{
							foreach( SgSearchParameters parameters in searchParameters )
							{
								if ( descriptor.SearchItemType == parameters.SearchItemType )
								{
									aux.AddParameters( parameters );
									break;
								}
							}
						}
						
					}

					// The sort override applies only to report queries. Index 0 (relevance) and -1
					// (no selection) leave the sort fields as the earlier steps set them.
					foreach( SgSearchParameters parameters in searchParameters.ToArray() )
					{
						// Virtual orden cambio forzado
						if ( parameters.SearchItemType == SgSearchItemType.Report )
						{
							switch ( mSortComboBox.SelectedIndex )
							{
								case 1:
									parameters.SortField = "fechafinal";
									parameters.SortDesc = true;
									break;
								case 2:
									parameters.SortField = "sigla";
									parameters.SortDesc = false;
									break;
								case 3:
									parameters.SortField = "sigla";
									parameters.SortDesc = true;
									break;
								case 4:
									parameters.SortField = "frecuenciaactualizacionorden";
									parameters.SortDesc = false;
									break;
							}
						}
					}

					SgClQueryEventArgs queryEventArgs = new SgClQueryEventArgs( );
					queryEventArgs.QueriesParameters = searchParameters;

					// QueriesParameters carries the whole list, one entry per checked type, to
					// every QueryRequested subscriber.
					OnQueryRequested( queryEventArgs );
				}
			}

			private string SearchWords
			{
				get
				{
					// The simple layout passes the trimmed text through without adding any
					// operators.
					if ( mSimpleUI == true )
						return mQueryTextBox.Text.Trim();

					// Example: "casa verde", "tasa anual", "a b" and "x" in the four boxes give
					// +casa +verde +"tasa anual" +( a OR b) -x; boxes left blank add nothing.
					string SearchWords = "";

					if ( mQueryTextBox.Text.Trim() != "" )
					{
						string aux = mQueryTextBox.Text;
						SearchWords += ModifyQueryWords( aux, "+" ).Trim();
					}

					if ( mExactPhraseQueryTextBox.Text.Trim() != "" )
					{
						// Double quotes typed inside the exact phrase are escaped with a backslash
						// before the phrase is wrapped in quotes, so they cannot close it early.
						SearchWords += " +\"" + mExactPhraseQueryTextBox.Text.Replace("\"", "\\\"").Trim() + "\"";
					}

					if ( mAtLeastOneQueryTextBox.Text.Trim() != "" )
					{
						string aux = ModifyQueryWords( mAtLeastOneQueryTextBox.Text, "OR " );
						
						// ModifyQueryWords returns " OR a OR b" for "a b", and removing the first
						// three characters leaves " a OR b" inside the parentheses.
						if ( aux.StartsWith( " OR" ) == true )
							aux = aux.Remove( 0, 3 );

						SearchWords += " +(" + aux + ")";
					}

					if ( mWithoutQueryTextBox.Text.Trim() != "" )
					{
						SearchWords += ModifyQueryWords( mWithoutQueryTextBox.Text, "-" );
					}

					return SearchWords;
				}
			}

			/// <summary>
			/// Prefixes each plain word with aAddedString and returns the result with a leading
			/// space; words starting with + or - are kept unchanged. OR and AND in any case are
			/// kept, and the word after them gets no prefix. Quoted phrases and parenthesised
			/// groups are gathered whole, with the prefix only on their first word. Blank input
			/// returns "".
			/// </summary>
			private string ModifyQueryWords( string aQuery, string aAddedString )
			{
				if( aQuery.Trim().Length == 0 )				return "";

				#region Eliminar espacios repetidos
					
					char endChar = ' ';
					char currChar = 'a';

					// The bound is re-read each pass as the string shrinks, and the index steps
					// back after a removal, so any run of spaces collapses to one: "a   b" becomes
					// "a b".
					for ( int i = 0; i < ( aQuery.Length - 1 ); i++ )
					{
						endChar = aQuery[i];
						currChar = aQuery[i+1];
					
						if ( ( endChar == ' ' ) && ( currChar == ' ' ) )
						{
							aQuery = aQuery.Remove( i+1, 1 );
							i -= 1;
						}

					}
				#endregion

				#region Modificar query
				
					string queryAux = aQuery;

					string[] separatedQuery = queryAux.Split( new Char[] { ' ' } );

					string word = "";

					bool readingPhrase = false;
					bool readingParenthesis = false;
					bool reserverWordDetected = false;

					string modifiedQuery = "";
					string auxString = "";				

					// Procesar por palabras
					for ( int i = 0; i < separatedQuery.Length; i++ )
					{
						word = separatedQuery[i];

						if ( ( readingPhrase == false ) && ( readingParenthesis == false ) )
						{
							// Lectura de una palabra / frase común
							if ( ( word.ToLower() != "or" ) && ( word.ToLower() != "and" ) )
							{
								if
									(
									( word.StartsWith( "+" ) == false )
									&&
									( word.StartsWith( "-" ) == false )
									&&
									( word.StartsWith( "\"" ) == false )
									&&
									( word.StartsWith( "(" ) == false )

									)
									// Agregar el símbolo de la palabra
								{
									if ( reserverWordDetected == true )
									{
										modifiedQuery += " " + word;
										reserverWordDetected = false;
									}
									else
									{
										modifiedQuery += " " + aAddedString + word;
									}
								}
								else
								{
									// Words already carrying a + or - operator are copied as they
									// are, and the reserved-word flag is left as it was.
									if ( word.StartsWith( "+" ) || word.StartsWith( "-" ) )
									{
										modifiedQuery += " " + word;
									}
									else
									{
										if ( word.StartsWith( "\"" ) == true )
										{
											// Frase
											readingPhrase = true;

											if ( reserverWordDetected == true )
											{
												auxString += " " + word;
												reserverWordDetected = false;
											}
											else
											{
												auxString += " " + aAddedString + word;
											}

											// A phrase closes in the same word when it ends in an
											// unescaped quote. For example, "hola" closes here,
											// while a lone quote character stays open.
											if ( word.Length > 1 && word.EndsWith( "\"" ) == true && word[ word.Length - 2 ] != '\\' )
											{
												// La frase termina en la misma palabra
												modifiedQuery += auxString;
												readingPhrase = false;
												auxString = "";
											}
										}
										else
										{
											if ( word.StartsWith( "(" ) == true )
											{
												// Parentesis
												readingParenthesis = true;

												if ( reserverWordDetected == true )
												{
													auxString += " " + word;
													reserverWordDetected = false;
												}
												else
												{
													auxString += " " + aAddedString + word;
												}

												// A group closes in the same word when it ends in
												// ")", as in "(a)"; a bare "(" stays open.
												if ( word.Length > 1 && word.EndsWith( ")" ) == true )
												{
													// El paréntesis termina en la misma palabra
													modifiedQuery += auxString;
													readingParenthesis = false;
													auxString = "";
												}
											}
										}
									}
									
								}
							}
							else
							{
								// Lectura de una palabra reservada
								modifiedQuery += " " + word;
								reserverWordDetected = true;
							}
						}
						else if ( readingPhrase == true )
						{
							// Está en ciclo de lectura de una frase
							if ( word.Length > 0 && word[ word.Length - 1 ] == '"' )
							{
								// Estoy leyendo una palabra que finaliza una frase
								if ( word.Length == 1 )
								{
									auxString += " " + word;
									modifiedQuery += auxString;
									readingPhrase = false;
									auxString = "";
								}
								else
								{
									if ( word[ word.Length - 2 ] == '\\' )
									{
										// No era el fin de la frase
										auxString += " " + word;
									}
									else
									{
										// Realmente era el final de la frase
										auxString += " " + word;
										modifiedQuery += auxString;
										readingPhrase = false;
										auxString = "";
									}
								}
							}
							else
							{
								// Estoy leyendo una palabra que pertenece a una frase
								auxString += " " + word;
							}
						}
						else if ( readingParenthesis == true )
						{
							// Está en ciclo de lectura de un paréntesis

							if ( word.Length > 0 && word[ word.Length - 1 ] == ')' )
							{
								// Estoy leyendo una palabra que finaliza un paréntesis
								auxString += " " + word;
								modifiedQuery += auxString;
								readingParenthesis = false;
								auxString = "";
							}
							else
							{
								// Estoy leyendo una palabra que pertenece a un paréntesis
								auxString += " " + word;
							}
						}
					}				
				#endregion						

					// Si finaliza leyendo una frase o parentesis
					if ( ( readingParenthesis == true ) || ( readingPhrase == true ) )
					{
						// An unclosed phrase or group is appended anyway; auxString already starts
						// with a space, so two spaces precede it.
						modifiedQuery += " " + auxString;
					}

				return modifiedQuery;
			}

		#endregion


		#region Opciones de Búsqueda

			/// <summary>
			/// Saves the checked names joined by commas with no spaces, such as "Bases de
			/// datos,Reportes", which matches the exact text comparison used when loading. With
			/// nothing checked it saves "", which splits to one empty name and leaves every item
			/// unchecked on reload.
			/// </summary>
			private void ProcessSaveSearchConfiguration( object sender, EventArgs e )
			{
				// Guardamos qué objetos de búsqueda hemos escogido
				string searchObjects = "";

				bool first = true;

				for ( int i = 0; i < mObjectsComboBox.ItemsListView.CheckedItems.Count; i++ )
				{
					ListViewItem item = mObjectsComboBox.ItemsListView.CheckedItems[i];

					if ( item.Tag is SgSearchItemType )
					{
						if ( first == true )
						{
							searchObjects = item.Text;
							first = false;
						}
						else
							searchObjects = searchObjects + "," + item.Text;
					}
				}
				first = true;

				SgClApplication.Application.SettingsManager[ "SearchObjects" ] = searchObjects;

				// Número de resultados por consulta
				SgClApplication.Application.SettingsManager[ "SearchResultsNumber" ] = mResultsComboBox.SelectedItem.ToString();

				// Only the selected query control's group boxes and common tab write their
				// parameters, so options shown in the other control are not saved here.
				foreach( SgSearchItemType key in mSelectedQueryControl.UIGroupBoxes.Keys )
				{
					DxAbstractModelSearchGroupBox aux = (DxAbstractModelSearchGroupBox) mSelectedQueryControl.UIGroupBoxes[ key ];

					if ( aux != null )
						aux.SaveParameters( SgClApplication.Application.SettingsManager );
				}

				mSelectedQueryControl.CommonOptionsTabPage.SaveParameters( SgClApplication.Application.SettingsManager );

			}

			private void ProcessSettingsModified( string aKey, string aValue )
			{
				if ( aKey == "SearchTimeValue" )
				{
					ReloadOptions();
				}
			}


			/// <summary>
			/// Unlike the end of Initialize, this sets every item's check state, clearing items not
			/// listed. The check changes raise ItemCheck, which updates both query controls.
			/// Parameters load only into the selected query control's group boxes and common tab.
			/// </summary>
			protected void ReloadOptions()
			{
				// Número de resultados por consulta
				if ( SgClApplication.Application.SettingsManager.ContainsKey( "SearchResultsNumber" ) == true )
					mResultsComboBox.SelectedItem = SgClApplication.Application.SettingsManager[ "SearchResultsNumber" ];
				else
					mResultsComboBox.SelectedIndex = 0;

				// Objetos de búsqueda
				ArrayList arrayCheck = new ArrayList();
				string[] arrayCheckString;

				if ( SgClApplication.Application.SettingsManager.ContainsKey( "SearchObjects" ) == true )
				{
					string aux = SgClApplication.Application.SettingsManager[ "SearchObjects" ];
					arrayCheckString = aux.Split( new Char[] { ',' } );

					foreach ( string search in arrayCheckString )
						arrayCheck.Add( search );
				}
				else
				{
					arrayCheck.Add( "Bases de datos" );
					arrayCheck.Add( "Reportes" );
				}

				foreach ( ListViewItem item in mObjectsComboBox.ItemsListView.Items )
				{
					if ( arrayCheck.Contains( item.Text ) == true )
						item.Checked = true;
					else
						item.Checked = false;
				}


				foreach( SgSearchItemType key in mSelectedQueryControl.UIGroupBoxes.Keys )
				{
					DxAbstractModelSearchGroupBox aux = (DxAbstractModelSearchGroupBox) mSelectedQueryControl.UIGroupBoxes[ key ];

					if ( aux != null )
						aux.LoadParameters(  SgClApplication.Application.SettingsManager );
				}

				mSelectedQueryControl.CommonOptionsTabPage.LoadParameters( SgClApplication.Application.SettingsManager );
			}

			private void ProcessChangeSortBy( object sender, EventArgs e )
			{
				DxComboBox auxComboBox = (DxComboBox) sender;
				// Stores the index directly; Initialize restores it at startup, and QueryProcess
				// reads the combo's index rather than this stored value.
				SgClApplication.Application.CubeSearcher.ResultsSortBy = auxComboBox.SelectedIndex;
			}
		#endregion

	}
}
