/*
 * Shows one report book as a tab page. The page builds a panel for each report in the book and
 * hosts those panels in a tabbed, tiled or cascaded container. It keeps that set of panels in step
 * with report model events until the tab is closed. The constructor fills the report-panel table
 * through PopulateReportPanels, which checks each cube-backed report's server validation reply,
 * local cube file and cube states before creating its panel, and then builds the container that
 * matches the book's style. The removal, edit, add and role-rights methods all work through that
 * table, keyed by report ID, and through the current container. Closing runs the save prompt,
 * closes the reports, detaches the event handlers and disposes the page.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Common.Data;

namespace Minevan.Rentalin.Client.UI.Controls {
	/// <summary>
	/// Represents the open tab page for a report and its associated panels.
	/// </summary>
	public class SgClReportBookIDETabPage : SgClMainIDETabPage {

		#region Attributes

		/// <summary>
		/// Reference to the associated report book model.
		/// </summary>
		protected SgReportBookModel mReportBookModel;

		/// <summary>
		/// Reference to the associated report book panel.
		/// </summary>
		protected SgClReportBookPanel mReportBookPanel;

		/// <summary>
		/// Reference to the report book panels.
		/// </summary>
		protected Hashtable mReportBookPanelHashtable;

		/// <summary>
		/// Reference to the selected report panel.
		/// </summary>
		protected SgClReportPanel mSelectedReportPanel;

		/// <summary>
		/// Reference to the report panels.
		/// </summary>
		protected Hashtable mReportPanelHashtable;

		/// <summary>
		/// Reference to the previously selected report panel.
		/// </summary>
		protected SgClReportPanel mPreviousSelectedReportPanel;

		/// <summary>
		/// Reference to the report model removed event handler.
		/// </summary>
		protected DxModelUpdateEventHandler mReportModelRemovedHandler;

		/// <summary>
		/// Reference to the report model edited event handler.
		/// </summary>
		protected DxModelUpdateEventHandler mReportModelEditedHandler;

		/// <summary>
		/// Reference to the tab close event handler.
		/// </summary>
		protected EventHandler mTabCloseHandler;
		
		/// <summary>
		/// Tells whether this tab page has been visible once.
		/// </summary>
		private bool mFirstSwitch = true;

		/// <summary>
		/// The style in which the reports are displayed.
		/// </summary>
		protected SgReportStyle mReportStyle;

		#endregion
        
		#region Constructors

		/// <summary>
		/// The constructor of the class.
		/// </summary>
		/// <param name="aTabControl">A tab control.</param>
		/// <param name="aReportBookModel">A report model book.</param>
		public SgClReportBookIDETabPage(SgClMainIDETabControl aTabControl, SgReportBookModel aReportBookModel)
			: base(aTabControl) {
			// This Tabbed value is provisional: Initialize calls SwitchReportBookPanel with the
			// model's style, which overwrites mReportStyle before the constructor returns.
			mReportStyle = SgReportStyle.Tabbed;
			// Both tables must exist before Initialize runs, because PopulateReportPanels adds to
			// mReportPanelHashtable while the constructor is still running.
			mReportBookPanelHashtable = new Hashtable();
			mReportPanelHashtable = new Hashtable();
			mReportBookModel = aReportBookModel;
			Title = aReportBookModel.Name;
			Icon = (Icon)SgClApplication.Application.MainForm.ResourceManager.GetIcon("Report16");
			// Initialize runs before the handlers below are attached, so report removals or edits
			// raised during population are not routed to this page.
			Initialize();
			mReportModelRemovedHandler =
				new DxModelUpdateEventHandler(ProcessReportModelRemoved);
			mReportModelEditedHandler = new DxModelUpdateEventHandler(ProcessReportModelEdited);
			// The delegates are kept in fields so that CloseTabPage detaches these same instances.
			mTabCloseHandler = new EventHandler(mTabControl_ClosePressed);
			// Every report book page attaches to the same tab control event, so each open page
			// hears every close press, and RemoveReportBookTabPage has to filter by book ID.
			mTabControl.ClosePressed += mTabCloseHandler;
			SgMainModel.MainModel.ReportModelManager.ModelRemoved += mReportModelRemovedHandler;
			SgMainModel.MainModel.ReportModelManager.ModelEdited += mReportModelEditedHandler;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialization method.
		/// </summary>
		private void Initialize() {
			// Clearing the container lets SwitchReportBookPanel treat this as a first build: with
			// no old container, none of its pivot-form transitions run and lPivotForms stays
			// false.
			mReportBookPanel = null;
			mSelectedReportPanel = null;
			mPreviousSelectedReportPanel = null;
			// Population fills mReportPanelHashtable and leaves mSelectedReportPanel on the last
			// panel created; the container built next receives this page as its owner.
			PopulateReportPanels();
			SwitchReportBookPanel(mReportBookModel.ReportStyle);
		}

		#endregion

		#region Properties (Public)

		/// <summary>
		/// Property that returns the style in which the reports are displayed.
		/// </summary>
		public SgReportStyle ReportStyle {
			get {
				// Reflects the last style passed to SwitchReportBookPanel, which can differ from
				// mReportBookModel.ReportStyle, the value RefreshReportBookPanel reads.
				return mReportStyle;
			}
		}

		/// <summary>
		/// Property that returns the report book model.
		/// </summary>
		public SgReportBookModel ReportBookModel {
			get { return mReportBookModel; }
			// The setter only swaps the reference: existing panels and the title stay as built,
			// while later ID checks in the event handlers use the new model's ID.
			set { mReportBookModel = value; }
		}

		/// <summary>
		/// Property that returns the report book panel.
		/// </summary>
		public SgClReportBookPanel ReportBookPanel {
			get { return mReportBookPanel; }
		}

		/// <summary>
		/// Property that returns the report panel hashtable.
		/// </summary>
		public Hashtable ReportPanelHashtable {
			get {
				// Callers get the live table keyed by report ID, so any change they make to it
				// affects this page directly.
				return mReportPanelHashtable;
			}
		}

		/// <summary>
		/// Property that retrieves the list of report panels.
		/// </summary>
		public ArrayList ReportPanelArrayList {
			get {
				// A new list is built on each call; its order follows Hashtable enumeration, not
				// the order in which reports were added.
				ArrayList lReportPanelArrayList = new ArrayList();
				// Keys are unboxed to int, so every key in the table must be an int report ID or
				// the loop throws InvalidCastException.
				foreach (int lReportID in mReportPanelHashtable.Keys) {
					lReportPanelArrayList.Add(mReportPanelHashtable[lReportID]);
				}
				return lReportPanelArrayList;
			}
		}

		/// <summary>
		/// Property that returns the selected report panel.
		/// </summary>
		public SgClReportPanel SelectedReportPanel {
			get { return mSelectedReportPanel; }
			set {
				// The outgoing panel becomes the previous one on every set, even when the same
				// panel is assigned again, in which case both fields end up equal.
				mPreviousSelectedReportPanel = mSelectedReportPanel;
				mSelectedReportPanel = value;
			}
		}

		/// <summary>
		/// Property that returns the previous selected report panel.
		/// </summary>
		public SgClReportPanel PreviousSelectedReportPanel {
			get {
				// Only the SelectedReportPanel setter updates this; PopulateReportPanels writes
				// mSelectedReportPanel directly and leaves this field unchanged.
				return mPreviousSelectedReportPanel;
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Removes the report book tab page.
		/// </summary>
		/// <param name="aTabControl"></param>
		/// <param name="aTabPage"></param>
		public void RemoveReportBookTabPage(SgClMainIDETabControl aTabControl, SgClReportBookIDETabPage aTabPage) {
			// Only a page whose own book ID matches the selected tab's book goes on. Since every
			// report book page receives the close event, this test limits closing to the selected
			// book and to any other page showing a book with the same ID.
			if (ReportBookPanel.ReportBookModel.ID == aTabPage.ReportBookPanel.ReportBookModel.ID) {
				DialogResult lResult;
				// Administration access skips the prompt and clears each panel's
				// NeedsConfirmationOnClose flag before closing.
				if (ReportBookModel.AccessLevel == SgAccessLevel.Administration) {
					foreach (SgClReportPanel lReportPanel in aTabPage.ReportPanelArrayList) {
						lReportPanel.NeedsConfirmationOnClose = false;
					}
				} else {
					// When CancelReportSaving is set, as ProcessReportModelRemoved does around its
					// removal, no prompt is shown and the panels' flags are left as they are.
					if (!SgClApplication.Application.CancelReportSaving) {
						lResult = MessageBox.Show(ContainerForm, "¿Desea guardar los cambios?",
						SgClApplication.Application.Name, MessageBoxButtons.YesNo,
						MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
						// Yes runs the ReportSave action for each panel and then clears its flag;
						// No only clears the flags. Either way the tab is closed below, as it is
						// for any other result.
						switch (lResult) {
							case DialogResult.Yes:
								foreach (SgClReportPanel lReportPanel in aTabPage.ReportPanelArrayList) {
									// The action is looked up again for each panel and executed
									// with this page as the source and the panel as the argument.
									SgClApplication.Application.ActionController.GetActionByName(SgActionName.ReportSave).
										Execute(this, lReportPanel);
									lReportPanel.NeedsConfirmationOnClose = false;
								}
								break;
							case DialogResult.No:
								foreach (SgClReportPanel lReportPanel in aTabPage.ReportPanelArrayList) {
									lReportPanel.NeedsConfirmationOnClose = false;
								}
								break;
						}
					}
				}
				// Reached for every matching book, whatever the access level, the answer or the
				// CancelReportSaving state.
				CloseTabPage();
			}
		}

		/// <summary>
		/// Event handler for the close pressed event.
		/// </summary>
		/// <param name="aSource">The caller object.</param>
		/// <param name="aEvent">An EventArgs.</param>
		protected void mTabControl_ClosePressed(object aSource, EventArgs aEvent) {
			// Only a SgClMainIDETabControl source whose selected tab is a report book page is
			// handled; closing any other kind of tab is ignored here.
			if (aSource is SgClMainIDETabControl) {
				SgClMainIDETabControl lSource = (SgClMainIDETabControl)aSource;
				if (lSource.SelectedTab is SgClReportBookIDETabPage) {
					SgClReportBookIDETabPage lTabPage = (SgClReportBookIDETabPage)lSource.SelectedTab;
					// This page handles the close for the selected tab, which may be a different
					// page; the ID check in RemoveReportBookTabPage decides whether this page
					// actually closes.
					RemoveReportBookTabPage(lSource,lTabPage);
				}
			}
		}

		/// <summary>
		/// Closes this tab page, does the necessary clean up.
		/// </summary>
		public void CloseTabPage() {
			// Reports are closed through the current container before any handler is detached.
			ReportBookPanel.CloseReports();
			// Detaching the delegates attached in the constructor stops the tab control and the
			// report model manager from calling back into this page once it is disposed.
			mTabControl.ClosePressed -= mTabCloseHandler;
			SgMainModel.MainModel.ReportModelManager.ModelRemoved -=
				mReportModelRemovedHandler;
			SgMainModel.MainModel.ReportModelManager.ModelEdited -=
				mReportModelEditedHandler;
			// Dispose(true) runs last, after the container has closed its reports and every
			// subscription is gone.
			this.Dispose(true);
		}

		/// <summary>
		/// Process the report model removed event.
		/// </summary>
		/// <param name="aSource">The origin of the event.</param>
		/// <param name="aEvent">Event object that contains the event information.</param>
		protected void ProcessReportModelRemoved(object aSource,
		DxModelUpdatedEventArgs aEvent) {
			// The event's model is cast to SgReportModel without a check, so a model of any other
			// type raised here throws InvalidCastException.
			SgReportModel lReportModel = (SgReportModel)aEvent.Model;
			// Removals of reports that belong to other books are ignored.
			if (lReportModel.ReportBookID == mReportBookModel.ID) {
				// CancelReportSaving is raised for the length of the removal, so the save prompt
				// checked in RemoveReportBookTabPage is not shown meanwhile; it is lowered again
				// afterwards.
				SgClApplication.Application.CancelReportSaving = true;
				// The table entry goes first. Hashtable.Remove does nothing for an ID that was
				// never added, such as a report skipped during population, but the container is
				// still asked to remove it with confirmation set to true.
				mReportPanelHashtable.Remove(lReportModel.ID);
				mReportBookPanel.RemoveReportModel(lReportModel, true);
				SgClApplication.Application.CancelReportSaving = false;
			}
		}
        
		/// <summary>
		/// Process the report model edited event.
		/// </summary>
		/// <param name="aSource">The origin of the event.</param>
		/// <param name="aEvent">Event object that contains the event information.</param>
		protected void ProcessReportModelEdited(object aSource,
		DxModelUpdatedEventArgs aEvent) {
			// Same unchecked cast as in ProcessReportModelRemoved.
			SgReportModel lReportModel = (SgReportModel)aEvent.Model;
			if (lReportModel.ReportBookID == mReportBookModel.ID &&
			mReportPanelHashtable.ContainsKey(lReportModel.ID)) {
				// Edits reach the container only for reports of this book that have a panel in the
				// table, so reports skipped at population or never added are ignored.
				mReportBookPanel.EditReportModel(lReportModel);
			}
		}

		/// <summary>
		/// Adds a report to the report book.
		/// </summary>
		/// <param name="aReportModel"></param>
		public void AddReportModel(SgReportModel aReportModel) {
			// Reports of other books are ignored without any message.
			if (aReportModel.ReportBookID == mReportBookModel.ID) {                
				try {
					// The flag starts false, so offline work and non-cube reports always go on to
					// have a panel added.
					bool lCanOpenReport = false;
					//Esto no se ejecuta si estamos trabajando OffLine
                    //debido a que hace comunicación con la aplicación Server
					if (!SgClApplication.Application.WorkingOffline) {
						//lo de abajo es para saber si el cubo está expirado.
						if (aReportModel.DataSourceType.Equals(SgReportDataSourceType.Cube)) {
							// Any exception from these lookups or from the server call is caught
							// below and logged, and no panel is added.
							SgDataSourceModel lDataSourceModel =
								(SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(aReportModel.DataSourceID);
							SgCubeModel lCubeModel =
								(SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(lDataSourceModel.CubeID);
							// A folder model carrying the cube's ID, an empty name and
							// description, parent 0 and Administration access is sent with the
							// FolderValidate action; only the shape of the reply is read back.
							SgFolderModel prueba = new SgFolderModel(lCubeModel.ID);
							prueba.Name = "";
							prueba.Description = "";
							prueba.ParentFolderID = 0;
							prueba.AccessLevel = SgAccessLevel.Administration;
							object res = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.FolderValidate, prueba, false);
							// The flag is set, and the report later skipped, when the reply is an
							// XmlDocument whose root element is not named true in any letter case,
							// or when the reply is not an XmlDocument at all. Example: a root
							// named True leaves the flag false, and the panel is added.
							if (res is XmlDocument){
								XmlDocument lResultXml = (XmlDocument)res;
								if (lResultXml.DocumentElement.Name.ToLower() != "true"){
									lCanOpenReport = true;
								}
							}
							else{
								lCanOpenReport = true;
							}
						}
					}

					// A set flag means nothing is added and nothing is shown to the user.
					if (!lCanOpenReport){
						SgClReportPanel lReportPanel =
							SgClReportPanel.CreateReportPanel(this, aReportModel);
						// The ID is registered before the container gets the panel. A duplicate ID
						// makes Hashtable.Add throw, and the panel is then neither stored nor
						// shown.
						mReportPanelHashtable.Add(aReportModel.ID, lReportPanel);
						mReportBookPanel.AddReportPanel(lReportPanel);
						SgClApplication.Application.Log.Write(this, "ReportPannelAdded to the ReportBookPanel", DxLogLevel.Debug);
					}
				} catch (Exception e) {
					// Failures are only logged; the caller gets no sign that the report was not
					// added.
					SgClApplication.Application.Log.Write(this, "Exception: " + e, DxLogLevel.Error);
					SgClApplication.Application.Log.Write(this, "Failed: ReportPannelAdded to the ReportBookPanel", DxLogLevel.Debug);
					
				}
			}
		}

		/// <summary>
		/// Populates the report panels.
		/// </summary>
		protected void PopulateReportPanels() {
			// Each report of the book goes through the checks below on its own; a failure in one
			// is caught and logged at Debug level, and the loop moves on to the next report.
			IList lReportModelList =
				SgMainModel.MainModel.ReportModelManager.GetReportsByReportBookID(mReportBookModel.ID);

			SgClReportPanel lReportPanel;
			foreach (SgReportModel lReportModel in lReportModelList) {
				try {
					// Reports whose data source is not a cube skip every check and go straight to
					// panel creation.
					if (lReportModel.DataSourceType.Equals(SgReportDataSourceType.Cube)) {

						SgDataSourceModel lDataSourceModel =
							(SgDataSourceModel)SgMainModel.MainModel.DataSourceModelManager.GetModelByID(lReportModel.DataSourceID);
						SgCubeModel lCubeModel =
							(SgCubeModel)SgMainModel.MainModel.CubeModelManager.GetModelByID(lDataSourceModel.CubeID);

                        //Si no estamos trabajando offline necesitamos saber si el cubo ya expiró
						if (!SgClApplication.Application.WorkingOffline) {
							// Same server check as in AddReportModel: a root element not named
							// true, or a reply that is not an XmlDocument, sets the flag. Here a
							// set flag shows an error box naming the cube and skips the report.
							// When working offline, the check is skipped but the file and state
							// checks below still run.
							bool lCanOpenReport = false;
							SgFolderModel prueba = new SgFolderModel(lCubeModel.ID);
							prueba.Name = "";
							prueba.Description = "";
							prueba.ParentFolderID = 0;
							prueba.AccessLevel = SgAccessLevel.Administration;
							object res = SgClApplication.Application.CommunicationManager.ExecuteAction(SgActionName.FolderValidate,  prueba, false);
							if (res is XmlDocument){
								XmlDocument lResultXml = (XmlDocument)res;
								if (lResultXml.DocumentElement.Name.ToLower() != "true"){
									lCanOpenReport = true;
								}
							}
							else{
								lCanOpenReport = true;
							}
							if (lCanOpenReport) {
								//no se creará el reporte porque el cubo ha expirado
								MessageBox.Show("La base de datos: " + lCubeModel.Name +
									" ha expirado, no se abrirá su reporte", "Aviso",MessageBoxButtons.OK,MessageBoxIcon.Error);
								continue ;
							}
						}

						//Checar si el archivo del cubo existe
						string lCubeFileName = SgClApplication.Application.ConfigurationReader["CubesDir"] + @"\" +
							lCubeModel.ID + @"\" + lCubeModel.Name + ".dxc";
						// The local cube path is CubesDir from the configuration, then the cube
						// ID, then the cube name with .dxc; for example, cube ID 12 named Sales
						// gives CubesDir\12\Sales.dxc.
						if (File.Exists(lCubeFileName)) {

							// With the file present, only a Complete cube can open. If its local
							// state is not Deleted, control falls through to panel creation;
							// otherwise a message is shown and the report is skipped.
							if (lCubeModel.CubeState.Equals(SgCubeState.Complete)) {

								if (lCubeModel.CubeLocalState.Equals(SgCubeState.Deleted)) { //checar el estado del cubo en el servidor
									// CubeState is Complete on this path, so the Complete case
									// runs and, because the local state is Deleted, shows the
									// not-available message.
									switch (lCubeModel.CubeState) {
										case SgCubeState.Building:
											MessageBox.Show("No se va a abrir el reporte porque la base de datos está siendo construida.",
												"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
											break;
										case SgCubeState.Disable:
											MessageBox.Show("No se va a abrir el reporte porque la base de datos tiene errores,\npor eso no está creada.",
												"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
											break;
										case SgCubeState.NotCreated:
											MessageBox.Show("No se va a abrir el reporte porque la base de datos no está disponible,\ntodavía no fue creada.",
												"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
											break;
										case SgCubeState.Complete:
											if (lCubeModel.CubeLocalState.Equals(SgCubeState.Deleted)) {
												MessageBox.Show("No se va a abrir el reporte porque la base de datos no está disponible,\ntodavía no fue creada.",
													"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
											} else {
												MessageBox.Show("La base de datos se encuentra en un estado desconocido, consulte con su administrador.",
													"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
												SgClApplication.Application.Log.Write(this, "Failed: CubeModel unknownstate.", DxLogLevel.Error);
												SgClApplication.Application.Log.Write(this, "CubeModel.CubeState:\t" + lCubeModel.CubeState, DxLogLevel.Error);
												SgClApplication.Application.Log.Write(this, "CubeModel.CubeLocalState:\t" + lCubeModel.CubeLocalState, DxLogLevel.Error);
											}
											break;
										default:
											MessageBox.Show("La base de datos se encuentra en un estado desconocido, consulte con su administrador.",
												"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
											SgClApplication.Application.Log.Write(this, "Failed: CubeModel unknownstate.", DxLogLevel.Error);
											SgClApplication.Application.Log.Write(this, "CubeModel.CubeState:\t" + lCubeModel.CubeState, DxLogLevel.Error);
											SgClApplication.Application.Log.Write(this, "CubeModel.CubeLocalState:\t" + lCubeModel.CubeLocalState, DxLogLevel.Error);
											break;
									}
									// The report is skipped after the message.
									continue;
								}
							} else {
								// The file is present but the cube is not Complete: the message
								// depends on the server-side state, and the report is skipped in
								// every case.
								switch (lCubeModel.CubeState) {
									case SgCubeState.Building:
										MessageBox.Show("No se va a abrir el reporte porque la base de datos está siendo construida.",
											"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
										break;
									case SgCubeState.Disable:
										MessageBox.Show("No se va a abrir el reporte porque la base de datos tiene errores,\npor eso no está creada.",
											"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
										break;
									case SgCubeState.NotCreated:
										MessageBox.Show("No se va a abrir el reporte porque la base de datos no está disponible,\ntodavía no fue creada.",
											"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
										break;
									case SgCubeState.Complete:
										if (lCubeModel.CubeLocalState.Equals(SgCubeState.Deleted)) {
											MessageBox.Show("No se va a abrir el reporte porque la base de datos no está disponible,\ntodavía no fue creada.",
												"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
										} else {
											MessageBox.Show("La base de datos se encuentra en un estado desconocido, consulte con su administrador.",
												"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
											SgClApplication.Application.Log.Write(this, "Failed: CubeModel unknownstate.", DxLogLevel.Error);
											SgClApplication.Application.Log.Write(this, "CubeModel.CubeState:\t" + lCubeModel.CubeState, DxLogLevel.Error);
											SgClApplication.Application.Log.Write(this, "CubeModel.CubeLocalState:\t" + lCubeModel.CubeLocalState, DxLogLevel.Error);
										}
										break;
									default:
										MessageBox.Show("La base de datos se encuentra en un estado desconocido, consulte con su administrador.",
											"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
										SgClApplication.Application.Log.Write(this, "Failed: CubeModel unknownstate.", DxLogLevel.Error);
										SgClApplication.Application.Log.Write(this, "CubeModel.CubeState:\t" + lCubeModel.CubeState, DxLogLevel.Error);
										SgClApplication.Application.Log.Write(this, "CubeModel.CubeLocalState:\t" + lCubeModel.CubeLocalState, DxLogLevel.Error);
										break;
								}
								continue;
							}

						} else { //si no existe el cubo en local
							// With no local file the report is never opened. A Complete cube whose
							// local state is not Deleted lands in the unknown-state branch, which
							// also writes both states to the error log. Example: CubeState
							// Complete, CubeLocalState Complete and no file give the unknown-state
							// message.
							switch (lCubeModel.CubeState) {
								case SgCubeState.Building:
									MessageBox.Show("No se va a abrir el reporte porque la base de datos está siendo construida.",
										"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
									break;
								case SgCubeState.Disable:
									MessageBox.Show("No se va a abrir el reporte porque la base de datos tiene errores,\npor eso no está creada.",
										"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
									break;
								case SgCubeState.NotCreated:
									MessageBox.Show("No se va a abrir el reporte porque la base de datos no está disponible,\ntodavía no fue creada.",
										"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
									break;
								case SgCubeState.Complete:
									if (lCubeModel.CubeLocalState.Equals(SgCubeState.Deleted)) {
										MessageBox.Show("No se va a abrir el reporte porque la base de datos no está disponible,\ntodavía no fue creada.",
											"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
									} else {
										MessageBox.Show("La base de datos se encuentra en un estado desconocido, consulte con su administrador.",
											"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
										SgClApplication.Application.Log.Write(this, "Failed: CubeModel unknownstate.", DxLogLevel.Error);
										SgClApplication.Application.Log.Write(this, "CubeModel.CubeState:\t" + lCubeModel.CubeState, DxLogLevel.Error);
										SgClApplication.Application.Log.Write(this, "CubeModel.CubeLocalState:\t" + lCubeModel.CubeLocalState, DxLogLevel.Error);
									}
									break;
								default:
									MessageBox.Show("La base de datos se encuentra en un estado desconocido, consulte con su administrador.",
										"Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
									SgClApplication.Application.Log.Write(this, "Failed: CubeModel unknownstate.", DxLogLevel.Error);
									SgClApplication.Application.Log.Write(this, "CubeModel.CubeState:\t" + lCubeModel.CubeState, DxLogLevel.Error);
									SgClApplication.Application.Log.Write(this, "CubeModel.CubeLocalState:\t" + lCubeModel.CubeLocalState, DxLogLevel.Error);
									break;
							}
							// Skips the report whatever message was shown.
							continue;
						}
					}
					// Reached only for non-cube reports, or for a Complete cube whose file is
					// present and whose local state is not Deleted.
					lReportPanel = SgClReportPanel.CreateReportPanel(this, lReportModel);
					// The field is written directly, so after population the selected panel is the
					// last report that succeeded, and PreviousSelectedReportPanel stays unchanged.
					mSelectedReportPanel = lReportPanel;
					// A duplicate report ID makes Hashtable.Add throw; the catch below logs it,
					// and that report gets no entry.
					mReportPanelHashtable.Add(lReportModel.ID, lReportPanel);
					SgClApplication.Application.Log.Write(this, "ReportPannelAdded to the hashtable", DxLogLevel.Debug);
				} catch (Exception e) {
					SgClApplication.Application.Log.Write(this, "Failed to add a reportPanel table", DxLogLevel.Debug);
					SgClApplication.Application.Log.Write(this, "Exception\n" + e, DxLogLevel.Debug);
				}
			}
		}

		/// <summary>
		/// Switch the report book panel to another one.
		/// </summary>
		/// <param name="aReportStyle">The style the panel should have.</param>
		public void SwitchReportBookPanel(SgReportStyle aReportStyle) {
			// Style to container: Vertical builds a tile panel, Tabbed a tabbed panel and
			// Horizontal a cascade panel.
			SgClReportBookPanel lReportBookPanel = null;
			// Records whether the new container must activate pivot forms once it is built.
			bool lPivotForms = false;
			// With no current container, as on the call from Initialize, no transition handling
			// runs. Requesting the style the current container already has, such as Vertical with
			// a tile container, matches no branch, so the container is rebuilt without pivot
			// forms.
			if (mReportBookPanel != null) {
				// Vertical from a cascade container: pivot forms are deactivated on the old
				// container, each contained form stops monitoring control clicks, and lPivotForms
				// is set so that the new tile container activates them.
				if (aReportStyle == SgReportStyle.Vertical &&
				mReportBookPanel is SgClCascadeReportBookPanel) {
					mReportBookPanel.ActivatePivotForms(false);
                    if (((SgClCascadeReportBookPanel)mReportBookPanel).FormContainerPanel.Forms.Count > 0){
					    foreach (Control lForm in 
					    ((SgClCascadeReportBookPanel)mReportBookPanel).FormContainerPanel.Forms) {
						    // Only DxContainedForm entries are touched; other controls in Forms
						    // are passed over.
						    if (lForm is DxContainedForm) {
							    DxContainedForm lContainedForm = (DxContainedForm)lForm;
							    lContainedForm.MonitorControlsClick = false;
						    }
					    }
                    }
					lPivotForms = true;
				} else if (aReportStyle == SgReportStyle.Horizontal &&
				mReportBookPanel is SgClTileReportBookPanel) {
					// Horizontal from a tile container mirrors the case above, with the new
					// cascade container activating the pivot forms.
					mReportBookPanel.ActivatePivotForms(false);
                    if (((SgClTileReportBookPanel)mReportBookPanel).FormContainerPanel.Forms.Count > 0) { 
					    foreach (Control lForm in 
					    ((SgClTileReportBookPanel)mReportBookPanel).FormContainerPanel.Forms) {
						    if (lForm is DxContainedForm) {
							    DxContainedForm lContainedForm = (DxContainedForm)lForm;
							    lContainedForm.MonitorControlsClick = false;
						    }
					    }
                    }
					lPivotForms = true;
                } else if (aReportStyle == SgReportStyle.Tabbed &&
                mReportBookPanel is SgClTileReportBookPanel){
                    // Tabbed from a tile container turns off pivot forms and click monitoring, but
                    // lPivotForms stays false, so the tabbed container does not reactivate them.
                    mReportBookPanel.ActivatePivotForms(false);
                    if (((SgClTileReportBookPanel)mReportBookPanel).FormContainerPanel.Forms.Count > 0) {
                        foreach (Control lForm in
                        ((SgClTileReportBookPanel)mReportBookPanel).FormContainerPanel.Forms) {
                            if (lForm is DxContainedForm) {
                                DxContainedForm lContainedForm = (DxContainedForm)lForm;
                                lContainedForm.MonitorControlsClick = false;
                            }
                        }
                    }

                } else if (aReportStyle == SgReportStyle.Tabbed && 
                mReportBookPanel is SgClCascadeReportBookPanel) {
                    // The same holds when going to Tabbed from a cascade container.
                    mReportBookPanel.ActivatePivotForms(false);
                    if (((SgClCascadeReportBookPanel)mReportBookPanel).FormContainerPanel.Forms.Count > 0) {
                        foreach (Control lForm in
                        ((SgClCascadeReportBookPanel)mReportBookPanel).FormContainerPanel.Forms) {
                            if (lForm is DxContainedForm) {
                                DxContainedForm lContainedForm = (DxContainedForm)lForm;
                                lContainedForm.MonitorControlsClick = false;
                            }
                        }
                    }
                    
                } else if (aReportStyle != SgReportStyle.Tabbed && 
                mReportBookPanel is SgClTabbedReportBookPanel) { 
                    //if it's not tabbed and was tabbed it's a pivot
                    lPivotForms = true; 
				}
			}
			// The old container is taken out of the page's controls before the replacement is
			// built and docked.
			Controls.Remove(mReportBookPanel);
			// mReportStyle follows the requested style, not mReportBookModel.ReportStyle.
			mReportStyle = aReportStyle;
			switch (aReportStyle) {
                case SgReportStyle.Vertical:
					lReportBookPanel = new SgClTileReportBookPanel(ContainerForm, this);
					break;
                case SgReportStyle.Tabbed:
					lReportBookPanel = new SgClTabbedReportBookPanel(ContainerForm, this);
					break;
                case SgReportStyle.Horizontal:
					lReportBookPanel = new SgClCascadeReportBookPanel(ContainerForm, this);
					break;
			}
			if (lPivotForms) {
				// Activation happens on the new container before it is docked and added to the
				// page.
				lReportBookPanel.ActivatePivotForms(true);
			}
			mReportBookPanel = lReportBookPanel;
			mReportBookPanel.Dock = DockStyle.Fill;
			Controls.Add(mReportBookPanel);
			// Forms are arranged only after the new container has been added to the page; the
			// tabbed style gets no arrangement.
			switch (aReportStyle) {
                case SgReportStyle.Vertical:
					((SgClTileReportBookPanel)lReportBookPanel).FormContainerPanel.TileHorizontally();
					break;
                case SgReportStyle.Horizontal:
                    ((SgClCascadeReportBookPanel)lReportBookPanel).FormContainerPanel.Cascade();
                    // On the first Horizontal build for this page, each form's bounds are taken
                    // from its report model's stored Width, Top, Left and Height, replacing the
                    // cascade positions; later Horizontal switches keep the plain cascade.
                    if (this.mFirstSwitch)
                    {
                        foreach (DxContainedForm lForm in ((SgClCascadeReportBookPanel)lReportBookPanel).FormContainerPanel.Forms)
                        {
                            // Every entry in Forms must be a DxContainedForm whose Tag holds its
                            // SgClReportPanel, or the casts throw.
                            SgClReportPanel lReportPanel = (SgClReportPanel)lForm.Tag;
                            lForm.Width = lReportPanel.ReportModel.Width;
                            lForm.Top = lReportPanel.ReportModel.Top;
                            lForm.Left = lReportPanel.ReportModel.Left;
                            lForm.Height = lReportPanel.ReportModel.Height;
                        }
                        // Cleared only here, so a page first shown as Vertical or Tabbed still
                        // applies the stored bounds on its first Horizontal switch.
                        this.mFirstSwitch = false;
                    }
					break;
			}
		}

		/// <summary>
		/// Refreshes the report panels.
		/// </summary>
		public void RefreshReportBookPanel() {
			// The style comes from the model, not from mReportStyle, so the current container must
			// be the type that style builds or the casts below throw; Tabbed needs no rearranging.
			SgReportStyle lReportStyle = mReportBookModel.ReportStyle;
			SgClReportBookPanel lReportBookPanel = mReportBookPanel;
			switch (lReportStyle) {
                case SgReportStyle.Vertical:
					((SgClTileReportBookPanel)lReportBookPanel).FormContainerPanel.TileHorizontally();
					break;
                case SgReportStyle.Horizontal:
					((SgClCascadeReportBookPanel)lReportBookPanel).FormContainerPanel.Cascade();
					break;
			}
		}

		/// <summary>
		/// Selects a report in the report book panel.
		/// </summary>
		public void SelectReport(SgReportModel aReportModel) {
			// Delegates to whichever container is current at the time of the call.
			mReportBookPanel.SelectReport(aReportModel);
		}

		/// <summary>
		/// Remove a report from the report book panel
		/// </summary>
		/// <param name="aReportModel"></param>
		/// <param name="aNeedsConfirmationOnClose"></param>
		public void RemoveReport(SgReportModel aReportModel, bool aNeedsConfirmationOnClose) {
			// The table entry goes first; the confirmation flag is passed to the container
			// unchanged, unlike ProcessReportModelRemoved, which always passes true.
			mReportPanelHashtable.Remove(aReportModel.ID);
			mReportBookPanel.RemoveReportModel(aReportModel, aNeedsConfirmationOnClose);
		}

		/// <summary>
		/// Applies the role rights of the current user.
		/// </summary>
		public void ApplyUserRoleRights() {
			// Rights go to the container, then to the selected panel, then to every panel in the
			// table; the selected panel, when it is also in the table, receives them twice.
			mReportBookPanel.ApplyUserRoleRights();
			if (mSelectedReportPanel != null) {
				mSelectedReportPanel.ApplyUserRoleRights();
			}
			foreach (SgClReportPanel lReportPanel in mReportPanelHashtable.Values) {
				lReportPanel.ApplyUserRoleRights();
			}
		}

		#endregion

	}
}
