/*
 * Keeps a registry of client UI metadata for each model type and answers lookups against it. Each
 * entry holds a display name, an icon resource name, actions tied to permissions, a context-menu
 * factory and a search descriptor. The constructor fills a complete table and an ordered key list,
 * then copies every entry into a visible table. ChangeVisible adds to or removes from the visible
 * table only, so most lookups honour visibility, while GetModelUIInfo reads the complete table.
 * Construction needs SgClApplication.Application and its main model to exist, and the last
 * instance built is published through the static ModelUITools property.
 */
namespace Minevan.Rentalin.Client.UI
{
	using System;
	using System.Collections;

	using Minevan.Core.UI;
	using Minevan.Rentalin.Client.App;
	using Minevan.Rentalin.Client.Data;
	using Minevan.Rentalin.Common.Actions;
	using Minevan.Rentalin.Common.Data;
    using Minevan.Rentalin.Client.Managers;
    using Minevan.Rentalin.Client.UI.Controls.Permissions;

	/// <summary>
	/// Descripción resumida de SgClModelUITools.
	/// </summary>
	public class SgClModelUITools
	{
        /// <summary>
        /// Instance returned by the static ModelUITools property. It is assigned only at the end of
        /// the constructor, so it stays null until a constructor completes, and each new
        /// construction replaces it.
        /// </summary>
        private static SgClModelUITools mModelUITools;
		/// <summary>
		/// Visible subset of mCompleteModelUIInfo, keyed by model Type with SgModelUIInfo values.
		/// Default actions, icons, context menus and most search lookups read only this table, so
		/// removing a type here hides it from those features.
		/// </summary>
		private Hashtable mModelUIInfo;
        /// <summary>
        /// Every registered entry, keyed by model Type, whatever its visibility. ChangeVisible
        /// copies entries back from here when a type is made visible again, and GetModelUIInfo
        /// searches it directly.
        /// </summary>
        private Hashtable mCompleteModelUIInfo;
        /// <summary>
        /// Model types in registration order. Hashtable enumeration order is not defined, so the
        /// constructor and GetSearchModelNames walk this list whenever order matters.
        /// </summary>
        private ArrayList mOrderedKeys;
		
        /// <summary>
        /// Constructor
        /// </summary>
		public SgClModelUITools()
		{
			// The three collections must exist before PopulateModelUIInfo runs, because it adds to
			// mCompleteModelUIInfo and mOrderedKeys, and the loop below adds to mModelUIInfo.
			mModelUIInfo = new Hashtable();
            mOrderedKeys = new ArrayList();
            mCompleteModelUIInfo = new Hashtable();
			// This step reads this.MainModel, which resolves through SgClApplication.Application.
			// The application and its main model must therefore be set up before this class is
			// constructed, or the property access fails.
			PopulateModelUIInfo();
            // every model type is shown (search objects, default actions, menus) until it is made invisible
            foreach (Type lType in mOrderedKeys)
            {
                MakeVisible(lType);
            }
            
            // Publishing happens only after the tables are filled and made visible. Code that
            // reads ModelUITools never sees a half-built instance from this constructor.
            mModelUITools = this;
		}

        /// <summary>
        /// Change the visiblity of a model.
        /// </summary>
        /// <param name="aType">Type of model.</param>
        /// <param name="aVisible">Indicated if the model is visible.</param>
        public void ChangeVisible(Type aType, bool aVisible)
        {
            // Each call is idempotent. Hiding an already hidden type does nothing, and showing an
            // already visible type does nothing, so a Hashtable.Add can never fail on a duplicate
            // key here.
            if (mModelUIInfo.ContainsKey(aType))
            {
                if (!aVisible)
                {
                    // Only the visible table loses the entry. The SgModelUIInfo stays in
                    // mCompleteModelUIInfo, so a later MakeVisible restores the same object with
                    // its actions, menu delegate and search descriptor.
                    mModelUIInfo.Remove(aType);
                }
            }
            else
            {
                if (aVisible)
                {
                    // aType should be one of the types registered in PopulateModelUIInfo. The
                    // Hashtable indexer returns null for a missing key, and that null would then
                    // be stored as the visible entry.
                    mModelUIInfo.Add(aType, mCompleteModelUIInfo[aType]);
                }
            }
        }

        /// <summary>
        /// Makes a model visible.
        /// </summary>
        /// <param name="aType">The type of model.</param>
        public void MakeVisible(Type aType)
        {
            // This is a shorthand for ChangeVisible(aType, true), and the constructor uses it to
            // show every registered type.
            this.ChangeVisible(aType, true);
        }

        /// <summary>
        /// Makes a model invisible.
        /// </summary>
        /// <param name="aType">The type of model.</param>
        public void MakeInvisible(Type aType)
        {
            // This is a shorthand for ChangeVisible(aType, false). The type disappears from
            // default actions, icons, context menus and the visibility-aware search lookups.
            this.ChangeVisible(aType, false);
        }

        /// <summary>
        /// Creates the UI info for each model.
        /// </summary>
		private void PopulateModelUIInfo()
		{
			// Every block below follows the same pattern: create an SgModelUIInfo, set its name,
			// model type and icon, add its actions, attach its context-menu delegate and search
			// descriptor, then add it to the complete table and the ordered list. Hashtable.Add
			// throws ArgumentException if the same ModelType is registered twice.
			SgModelUIInfo lUIInfo;

            lUIInfo = new SgModelUIInfo();
            lUIInfo = new SgModelUIInfo();
            lUIInfo.Name = "Reportes";
            lUIInfo.ModelType = typeof(SgReportModel);
            lUIInfo.SmallImageResourceName = "TableView16";
            // The last argument is true for exactly one action per entry, always the first one
            // added. The other actions of the entry pass false.
            lUIInfo.AddAction(SgActionName.hReportBookOpenReport, "Abrir", SgClUserRolePermissionManager.Permission.ReportBookOpenReport, true);
            lUIInfo.AddAction(SgActionName.hReportBookReportProperties, "Propiedades", SgClUserRolePermissionManager.Permission.ReportBookReportProperties, false);
            lUIInfo.AddAction(SgActionName.hReportBookDeleteReport, "Eliminar", SgClUserRolePermissionManager.Permission.ReportBookDeleteReport, false);
            // The delegate points at an instance method of this object. GetContextMenuForModel
            // later calls it through the stored SgModelUIInfo, so each type gets its own menu
            // builder.
            lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetReportContextMenu);
            // Reports, cubes and several other types use their own descriptor class. Most of the
            // remaining types use SgModelStandardSearchUIDescriptor, built from a model manager,
            // the entry name, a search item type and the model type's full name.
            lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Report.Search.SgClReportModelSearchUIDescriptor();
            mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            // The position in mOrderedKeys sets the order of GetSearchModelNames. With this
            // registration order, the report entry comes first and the data source entry last.
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Libros de reportes";
			lUIInfo.ModelType = typeof(SgReportBookModel);
            lUIInfo.SmallImageResourceName = "Report16";
			lUIInfo.AddAction(SgActionName.hReportBookOpen, "Abrir", SgClUserRolePermissionManager.Permission.ReportBookOpen, true);
			lUIInfo.AddAction(SgActionName.hReportBookProperties, "Propiedades", SgClUserRolePermissionManager.Permission.ReportBookProperties, false);
			lUIInfo.AddAction(SgActionName.hReportBookDelete, "Eliminar", SgClUserRolePermissionManager.Permission.ReportBookDelete, false);				
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetReportBookContextMenu);
			// The main model's manager is cast through object to the client-side manager type. If
			// the runtime object is not that type, an InvalidCastException is thrown, and because
			// this runs inside the constructor, the whole construction fails.
			lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClReportBookModelManager)(object)this.MainModel.ReportBookModelManager, lUIInfo.Name, SgSearchItemType.REPORT_BOOK, typeof(SgReportBookModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Bases de datos";
			lUIInfo.ModelType = typeof(SgCubeModel);
            lUIInfo.SmallImageResourceName = "Cube16";
			lUIInfo.AddAction(SgActionName.hCubeModelProperties, "Propiedades", SgClUserRolePermissionManager.Permission.DataMartCubeProperties, true);
			lUIInfo.AddAction(SgActionName.hCubeModelCreateReport, "Crear reporte", SgClUserRolePermissionManager.Permission.ReportBookCreateReport, false);
			lUIInfo.AddAction(SgActionName.hCubeModelDelete, "Eliminar", SgClUserRolePermissionManager.Permission.DataMartCubeDelete, false);
            lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetCubeModelContextMenu);
            lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Cube.Search.SgClCubeModelSearchUIDescriptor();
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Módulos de información";
			lUIInfo.ModelType = typeof(SgDataMartModel);
            lUIInfo.SmallImageResourceName = "DataMart16";
			lUIInfo.AddAction(SgActionName.hDataMartCubePropertis, "Propiedades", SgClUserRolePermissionManager.Permission.DataMartProperties, true);
			lUIInfo.AddAction(SgActionName.hDataMartCubeDelete, "Eliminar", SgClUserRolePermissionManager.Permission.DataMartDelete, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetDataMartContextMenu);
            lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClDataMartModelManager)(object)this.MainModel.DataMartModelManager, lUIInfo.Name, SgSearchItemType.DATA_MART, typeof(SgDataMartModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Usuarios";
			lUIInfo.ModelType = typeof(SgUserModel);
            lUIInfo.SmallImageResourceName = "User16";
			lUIInfo.AddAction(SgActionName.hUserModelProperties, "Propiedades", SgClUserRolePermissionManager.Permission.AdministrationUserProperties, true);
			lUIInfo.AddAction(SgActionName.hUserModelDelete, "Eliminar", SgClUserRolePermissionManager.Permission.AdministrationUserDelete, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetUserModelContextMenu);
			lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClUserModelManager)(object)this.MainModel.UserModelManager, lUIInfo.Name, SgSearchItemType.USER, typeof(SgUserModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Roles de usuario";
			lUIInfo.ModelType = typeof(SgUserRoleModel);
            lUIInfo.SmallImageResourceName = "UserRole16";
			lUIInfo.AddAction(SgActionName.hUserRoleProperties, "Propiedades", SgClUserRolePermissionManager.Permission.AdministrationRoleProperties, true);
			lUIInfo.AddAction(SgActionName.hUserRoleDelete, "Eliminar", SgClUserRolePermissionManager.Permission.AdministrationRoleDelete, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetUserRoleModelManagerContextMenu);
			lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClUserRoleModelManager)(object)this.MainModel.UserRoleModelManager, lUIInfo.Name, SgSearchItemType.USER_ROLE, typeof(SgUserRoleModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Tareas";
			lUIInfo.ModelType = typeof(SgTaskModel);
            lUIInfo.SmallImageResourceName = "Job16";
			lUIInfo.AddAction(SgActionName.hTaskModelProperties, "Propiedades", SgClUserRolePermissionManager.Permission.DataMartJobTaskProperties, true);
			lUIInfo.AddAction(SgActionName.hTaskModelDelete, "Eliminar", SgClUserRolePermissionManager.Permission.DataMartJobTaskDelete, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetTaskModelContextMenu);
			lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClTaskModelManager)(object)this.MainModel.TaskModelManager, lUIInfo.Name, SgSearchItemType.TASK, typeof(SgTaskModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Trabajos";
			lUIInfo.ModelType = typeof(SgJobModel);
            lUIInfo.SmallImageResourceName = "Task16";
			lUIInfo.AddAction(SgActionName.hJobModelProperties, "Propiedades", SgClUserRolePermissionManager.Permission.DataMartJobProperties, true);
			lUIInfo.AddAction(SgActionName.hJobModelDelete, "Eliminar", SgClUserRolePermissionManager.Permission.DataMartJobDelete , false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetJobModelContextMenu);
			lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClJobModelManager)(object)this.MainModel.JobModelManager, lUIInfo.Name, SgSearchItemType.JOB, typeof(SgJobModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);

            // This entry's actions are tied to the Tool* permissions.
            // GetToolProjectManagerContextMenu builds its menu separately and can name different
            // permissions, so those two places are kept in step by hand.
            lUIInfo = new SgModelUIInfo();
            lUIInfo.Name = "Herramientas";
            lUIInfo.ModelType = typeof(SgToolModel);
            lUIInfo.SmallImageResourceName = "Tools16";
            lUIInfo.AddAction(SgActionName.hProjectManagerToolProperties, "Propiedades", SgClUserRolePermissionManager.Permission.ToolToolProperties, true);
            lUIInfo.AddAction(SgActionName.hProjectManagerNewProject, "Nuevo proyecto", SgClUserRolePermissionManager.Permission.ToolNewProject, false);
            lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetToolProjectManagerContextMenu);
            lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClToolModelManager)(object)this.MainModel.ToolModelManager, lUIInfo.Name, SgSearchItemType.TOOL, typeof(SgToolModel).ToString());
            mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);
		
            lUIInfo = new SgModelUIInfo();
			// This Name string is also tested literally in GetSearchModelNames to keep this entry
			// out of the search name list. Renaming it here means changing it there as well.
			lUIInfo.Name = "Archivos de proyecto";
			lUIInfo.ModelType = typeof(SgToolFileModel);
            lUIInfo.SmallImageResourceName = "ToolProjectFile16";
			lUIInfo.AddAction(SgActionName.hToolFileOpen, "Abrir", SgClUserRolePermissionManager.Permission.ToolProjectFileOpen, true);
			lUIInfo.AddAction(SgActionName.hToolFileProperties, "Propiedades", SgClUserRolePermissionManager.Permission.ToolProjectFileProperties, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetToolProjectFileModelManagerContextMenu);
            lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClToolFileModelManager)(object)this.MainModel.ToolFileModelManager, lUIInfo.Name, SgSearchItemType.TOOL_FILE, typeof(SgToolFileModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);
			
			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Repositorios de datos";
			lUIInfo.ModelType = typeof(SgRepositoryModel);
            lUIInfo.SmallImageResourceName = "RepositoryMain16";
			lUIInfo.AddAction(SgActionName.hDataMartRepositoryProperties, "Propiedades", SgClUserRolePermissionManager.Permission.RepositoryPropesties, true);
			lUIInfo.AddAction(SgActionName.hDataMartRepositoryDelete, "Eliminar", SgClUserRolePermissionManager.Permission.RepositoryDelete, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetRepositoryModelContextMenu);
            lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClRepositoryModelManager)(object)this.MainModel.RepositoryModelManager, lUIInfo.Name, SgSearchItemType.REPOSITORY, typeof(SgRepositoryModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);
            
			lUIInfo = new SgModelUIInfo();
			lUIInfo.Name = "Fuentes de datos";
			lUIInfo.ModelType = typeof(SgDataSourceModel);
            lUIInfo.SmallImageResourceName = "DataSource16";
			lUIInfo.AddAction(SgActionName.hDataSourceModelProperties, "Propiedades", SgClUserRolePermissionManager.Permission.DataSourceProperties, true);
			lUIInfo.AddAction(SgActionName.hDataSourceModelDelete, "Eliminar", SgClUserRolePermissionManager.Permission.DataSourceDelete, false);
			lUIInfo.CreateContextMenuDelegate = new SgCreateContextMenuDelegate(GetDataSourceModelContextMenu);
			lUIInfo.SearchUIDesrcriptor = new Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelStandardSearchUIDescriptor((SgClDataSourceModelManager)(object)this.MainModel.DataSourceModelManager, lUIInfo.Name, SgSearchItemType.DATA_SOURCE, typeof(SgDataSourceModel).ToString());
			mCompleteModelUIInfo.Add(lUIInfo.ModelType, lUIInfo);
            mOrderedKeys.Add(lUIInfo.ModelType);
        }

        /// <summary>
        /// Gets the default action for an specified model.
        /// </summary>
        /// <param name="aModel">The model.</param>
        /// <returns>The default action or a null reference if no default action exists.</returns>
		public SgAction GetModelDefaultAction(SgModel aModel)
		{
			// The lookup uses the exact runtime type, with no mapping of task subtypes to
			// SgTaskModel. For example, an SgETLTaskModel gets null here even though the task
			// entry is visible. A hidden or unregistered type also returns null, and a null aModel
			// throws on GetType.
			if (!mModelUIInfo.ContainsKey(aModel.GetType()))
			{
				return null;
			}

			SgModelUIInfo lUIInfo = (SgModelUIInfo)(mModelUIInfo[aModel.GetType()]);
    		// The result is whatever DefaultAction the stored SgModelUIInfo exposes, and it can
    		// itself be null.
    		return lUIInfo.DefaultAction;
		}

        /// <summary>
        /// Gets the image resource name for an especific model type.
        /// </summary>
        /// <param name="aModel">The model.</param>
        /// <returns>The image resource name.</returns>
        public string GetModelSmallImageResourceName(SgModel aModel)
        {
            // This fallback icon name is returned for any type that is not visible or not
            // registered.
            string lSmallImageResourceName = "ChartView16";

            Type lModelType = aModel.GetType();
            // The comparisons use Type.Equals, so only these three exact subtypes are mapped to
            // the task entry; any other subclass keeps its own type. For example, an
            // SgCubeTaskModel is looked up as SgTaskModel and gets "Job16" while tasks are
            // visible.
            if (lModelType.Equals(typeof(SgCubeTaskModel))
                || lModelType.Equals(typeof(SgETLTaskModel))
                || lModelType.Equals(typeof(SgRETLTaskModel))
            )
            {
                lModelType = typeof(SgTaskModel);
            }

            // Hidden types fall back to the default icon rather than the icon registered in
            // mCompleteModelUIInfo.
            if (!mModelUIInfo.ContainsKey(lModelType))
            {
                return lSmallImageResourceName;
            }

            SgModelUIInfo lUIInfo = (SgModelUIInfo)(mModelUIInfo[lModelType]);
            lSmallImageResourceName = lUIInfo.SmallImageResourceName;

            // The template check runs after the table lookup. A template report therefore gets
            // "ChartView16" only while the report entry is visible, and the same fallback name
            // otherwise.
            if (aModel is SgReportModel)
            {
                SgReportModel lReportModel = (SgReportModel)aModel;
                if(lReportModel.Type == SgReportType.TEMPLATE)
                {
                    lSmallImageResourceName = "ChartView16"; // PBI 166934 se quita el ícono para plantillas de reportes.
                }
            }

            return lSmallImageResourceName;
        }

        /// <summary>
        /// Gets the context menu for an especific model type.
        /// </summary>
        /// <param name="aContainerForm">The form in which the context menu is shown.</param>
        /// <param name="aModel">The model.</param>
        /// <returns>The context menu.</returns>
		public DxContextMenu GetContextMenuForModel(DxForm aContainerForm, SgModel aModel)
		{
			// The same task-subtype mapping as in GetModelSmallImageResourceName applies here. All
			// three task subtypes share GetTaskModelContextMenu, while GetModelDefaultAction does
			// no such mapping.
			Type lModelType = aModel.GetType();

            if (lModelType.Equals(typeof(SgCubeTaskModel))
                || lModelType.Equals(typeof(SgETLTaskModel))
                || lModelType.Equals(typeof(SgRETLTaskModel))
            )
            {
                lModelType = typeof(SgTaskModel);
            }

			// A null result means no context menu for hidden or unregistered types, and callers
			// have to handle it.
			if (!mModelUIInfo.ContainsKey(lModelType))
			{
				return null;
			}

			SgModelUIInfo lUIInfo = (SgModelUIInfo)(mModelUIInfo[lModelType]);
			// The stored delegate builds a new menu on every call, so items reflect the permission
			// and action state at the moment the menu is requested. Nothing is cached between
			// calls.
			return lUIInfo.CreateContextMenuDelegate(aContainerForm, aModel);
		}

		/// <summary>
		/// Gets the context menu for an especific report book model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
        /// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
		protected DxContextMenu GetReportBookContextMenu(DxForm aContainerForm, SgModel aModel)
		{
            // Items appear in the order they are added: Abrir, Eliminar, Propiedades. Unlike most
            // other builders here, this menu adds no separator.
            DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // menuItem para Abrir
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hReportBookOpen);
            // Every permissioned item follows the same sequence: look up the action by name, look
            // up the permission model by casting the Permission enum value to int, and then call
            // VerifyPermission. The as-cast yields null if GetModelByID returns something other
            // than an SgPermissionModel.
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpen) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lMenuItem.Text = "Abrir";
            lContextMenu.MenuItems.Add(lMenuItem);

            // menuItem para Eliminar
			lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
			lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hReportBookDelete);
            lMenuItem.Permission = this.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lMenuItem.Text = "Eliminar";
            lContextMenu.MenuItems.Add(lMenuItem);

            // menuItem para Propiedades              
			lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
			lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hReportBookProperties);
            lMenuItem.Permission = this.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lMenuItem.Text = "Propiedades";
            lContextMenu.MenuItems.Add(lMenuItem);

			return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific report model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetReportContextMenu(DxForm aContainerForm, SgModel aModel)
        {
            // Disponer los elementos del menú contextual en un orden lógico
            DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

			// Ítem 'Abrir'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
			lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hReportBookOpenReport);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookOpenReport) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lMenuItem.Text = "Abrir";
            lContextMenu.MenuItems.Add(lMenuItem);
			
            // PBI 157125 - Borrado de Reporte
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel );
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hReportBookDeleteReport);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookDeleteReport) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lMenuItem.Text = "Eliminar";
            lContextMenu.MenuItems.Add(lMenuItem);
			
            // The separator splits the open and delete items from the properties item.
            lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

			// Ítem 'Propiedades'
			lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
			lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hReportBookReportProperties);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ReportBookReportProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lMenuItem.Text = "Propiedades";
            lContextMenu.MenuItems.Add(lMenuItem);
			
            return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific tool project manager model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetToolProjectManagerContextMenu(DxForm aContainerForm, SgModel aModel)
        {
            // Disponer los elementos del menú contextual en un orden lógico
            DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // The item order is Nuevo Proyecto, a separator item, then Propiedades.
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hProjectManagerNewProject);
            lMenuItem.Text = "Nuevo Proyecto";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ProjectManagerNewProject) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            // The separator is built as an SgClPMenuItem with text "-". Other builders in this
            // class use DxMenuItemSeparator or a plain DxMenuItem for the same purpose.
            lMenuItem.Text = "-";
            lContextMenu.MenuItems.Add(lMenuItem);

            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hProjectManagerToolProperties);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ToolToolProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);
            return lContextMenu;
        }

		/// <summary>
		/// Gets the context menu for an especific tool project file model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetToolProjectFileModelManagerContextMenu(DxForm aContainerForm, SgModel aModel)
        {
            // Disponer los elementos del menú contextual en un orden lógico
            DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Pestaña 'Archivos de proyecto', menú 'abrir'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Text = "Abrir";
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hToolFileOpen);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ToolProjectFileOpen) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

            // Resulting indices are 0 Abrir, 1 separator, 2 Apropiar, 3 Publicar, 4 separator, 5
            // Propiedades. The enabling logic below addresses items 2 and 3 by position, so any
            // insertion before them shifts what gets disabled.
            DxMenuItem lDxMenuItem = new DxMenuItem(aContainerForm);
            lDxMenuItem.Text = "-";
            lContextMenu.MenuItems.Add(lDxMenuItem);

            // PBI Ivanhoe. Apropiar proyecto
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Text = "Apropiar";
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hToolFileAdopt);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ToolProjectFileAdopt) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);
            
            // PBI Ivanhoe. Liberar proyecto apropiado por un usuario
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Text = "Publicar";
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hToolFileRelease);            
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ToolProjectFileRelease) as SgPermissionModel;            
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

            lDxMenuItem = new DxMenuItem(aContainerForm);
            lDxMenuItem.Text = "-";
            lContextMenu.MenuItems.Add(lDxMenuItem);

            // Pestaña 'Archivos de proyecto', menú 'propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hToolFileProperties);
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.ToolProjectFileProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);           

            // This direct cast requires the model to be an SgToolProjectFileModel. Any other type
            // raises InvalidCastException when the menu is built.
            SgToolProjectFileModel lToolProjectInfo = (SgToolProjectFileModel)aModel;
            // CurrentUserID greater than zero means the file is held by a user. Zero or a negative
            // value means nobody holds it.
            if (lToolProjectInfo.CurrentUserID > 0)
            {                
                // A held file cannot be adopted again, so Apropiar at index 2 is disabled.
                lContextMenu.MenuItems[2].Enabled = false;

                // Only the holder can release. For example, if the file is held by user 7 and the
                // session user is 7, Publicar stays enabled, but if the session user is 9 it is
                // disabled as well.
                if (lToolProjectInfo.CurrentUserID != this.Application.SessionModel.UserID)
                {                    
                    lContextMenu.MenuItems[3].Enabled = false;
                }
            }
            else
            {                
                // An unheld file has nothing to release, so only Publicar at index 3 is disabled
                // and Apropiar keeps its earlier state.
                lContextMenu.MenuItems[3].Enabled = false;
            }

            // After the holder-based Enabled changes, the permission check runs again on items 2
            // and 3, through the type test in VerifyPermissionForMenuItem.
            this.VerifyPermissionForMenuItem((DxMenuItem)lContextMenu.MenuItems[2]);
            this.VerifyPermissionForMenuItem((DxMenuItem)lContextMenu.MenuItems[3]);

            return lContextMenu;
        }

        /// <summary>
        /// Se encarga de revisar la validez del permiso sobre el manu item.
        /// </summary>
        /// <param name="aMenuItem">El menú a revisar.</param>
        private void VerifyPermissionForMenuItem(DxMenuItem aMenuItem)
        {
            // Plain DxMenuItem entries such as separators carry no permission and are skipped.
            // Only SgClPMenuItem instances get VerifyPermission.
            if (aMenuItem is SgClPMenuItem)
            {
                SgClPMenuItem lMenuItem = (SgClPMenuItem)aMenuItem;
                lMenuItem.VerifyPermission();
            }
        }

		/// <summary>
		/// Gets the context menu for an especific repository model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetRepositoryModelContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			// The repository, data source, cube, user and user role builders below share one
			// layout: Eliminar, a DxMenuItemSeparator, then Propiedades. Each item is bound to its
			// own action name and permission.
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);
            
            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataMartRepositoryDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.RepositoryDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

            // DxMenuItemSeparator takes the container form like other menu items do, and it needs
            // no action or permission.
            lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataMartRepositoryProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.RepositoryPropesties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);
            
            return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific data source model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetDataSourceModelContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataSourceModelDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

            lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataSourceModelProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataSourceProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific cube model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetCubeModelContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hCubeModelDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartCubeDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

            lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hCubeModelProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartCubeProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific data mart model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetDataMartContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			// The order here is Eliminar, separator, Grabar, separator, Propiedades.
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataMartCubeDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

			// Ítem 'Grabar'
			lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
			// Grabar has no Permission assigned and VerifyPermission is not called for it, unlike
			// the other items in this menu.
			lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataMartCubePublish);
            lMenuItem.Text = "Grabar";
			lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

			// Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hDataMartCubePropertis);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific job model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetJobModelContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			// The order here is Nueva tarea, Eliminar, Propiedades and Ejecutar ahora, with a
			// separator between each pair.
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

			// Ítem 'Nueva tarea'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            // This uses DataMartJobTaskNew, a permission that does not appear among the job
            // entry's registered actions in PopulateModelUIInfo. Menu items and registered actions
            // are kept separately.
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hJobModelNewTask);
            lMenuItem.Text = "Nueva tarea";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartJobTaskNew) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Eliminar'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hJobModelDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartJobDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

			// Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hJobModelProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartJobProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

			// Ítem 'Ejecutar trabajo ahora'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            // Ejecutar ahora is checked against JobModelExecute. The task menu uses its own
            // TaskModelExecute permission for the matching item.
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hJobModelExecuteNow);
            lMenuItem.Text = "Ejecutar ahora";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.JobModelExecute) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific task model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetTaskModelContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			// All three task subtypes reach this builder through the mapping in
			// GetContextMenuForModel, so they share one menu.
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hTaskModelDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartJobTaskDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hTaskModelProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.DataMartJobTaskProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

			// Ítem 'Ejecutar ahora'
			lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hTaskModelExecuteNow);
            lMenuItem.Text = "Ejecutar ahora";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.TaskModelExecute) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			return lContextMenu;
		}

		/// <summary>
		/// Gets the context menu for an especific user model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        protected DxContextMenu GetUserModelContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			// The user and user role menus are built the same way. The only differences are the
			// action names and the Administration* permissions.
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hUserModelDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hUserModelProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationUserProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);
			return lContextMenu;
		}
        
		/// <summary>
		/// Gets the context menu for an especific user role model type.
		/// </summary>
		/// <param name="aContainerForm">The form in which the context menu is shown.</param>
		/// <param name="aModel">The model.</param>
		/// <returns>The context menu.</returns>
        public DxContextMenu GetUserRoleModelManagerContextMenu(DxForm aContainerForm, SgModel aModel)
		{
			DxContextMenu lContextMenu = new DxContextMenu(aContainerForm);

            // Ítem 'Eliminar'
            SgClPMenuItem lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hUserRoleDelete);
            lMenuItem.Text = "Eliminar";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationRoleDelete) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);

			lContextMenu.MenuItems.Add(new DxMenuItemSeparator(aContainerForm));

            // Ítem 'Propiedades'
            lMenuItem = new SgClPMenuItem(aContainerForm, aModel);
            lMenuItem.Action = this.Application.ActionController.GetActionByName(SgActionName.hUserRoleProperties);
            lMenuItem.Text = "Propiedades";
            lMenuItem.Permission = SgMainModel.MainModel.PermissionModelManager.GetModelByID((int)SgClUserRolePermissionManager.Permission.AdministrationRoleProperties) as SgPermissionModel;
            lMenuItem.VerifyPermission();
            lContextMenu.MenuItems.Add(lMenuItem);
			return lContextMenu;
		}
		
        /// <summary>
        /// Obtiene las descripciones de búsquedas a nivel de datamart.
        /// </summary>
        /// <returns>Colección con las descripciones de estos objetos (df, cubo, reporte, etc).</returns>
        public ArrayList GetSearchModelNames()
		{
			// Each call returns a new list. Callers can modify it without touching the registry.
			ArrayList lSearchModelNames = new ArrayList();

			// Iterating mOrderedKeys rather than the Hashtable keeps registration order. For
			// example, with every type visible, the report descriptor's ModelName comes first.
			foreach (object lKey in mOrderedKeys)
			{
            
                // Hidden types are skipped, so the list shrinks as types are made invisible.
                if (mModelUIInfo.ContainsKey(lKey))
                {
                    SgModelUIInfo lModelUIInfo = (SgModelUIInfo)mModelUIInfo[lKey];

                    // The project file entry is excluded by comparing its Name to a literal
                    // string, so renaming that entry changes this result.
                    if (lModelUIInfo.Name != "Archivos de proyecto")
                    {
                        // The result holds each descriptor's ModelName, which is the same key
                        // GetSearchUIDescriptorByModelName matches on.
                        lSearchModelNames.Add( lModelUIInfo.SearchUIDesrcriptor.ModelName );
                    }
                }                
			}

			return lSearchModelNames;
		}

        /// <summary>
        /// Obtiene los datos de búsqueda para el model name.
        /// </summary>
        /// <param name="aModelName">Descripción del nodo de búsqueda</param>
        /// <returns>Retorna los datos asociados a la descripción del nodo</returns>
        public Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelSearchUIDescriptor GetSearchUIDescriptorByModelName(string aModelName)
		{
		
            Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelSearchUIDescriptor lSearchUIDescriptor = null;
			
            // This searches only visible entries, in Hashtable order, and returns the first
            // descriptor whose ModelName matches. It returns null when no visible entry matches or
            // the type is hidden.
            foreach (SgModelUIInfo lUIInfo in mModelUIInfo.Values)
			{
				// String == compares by value, so the caller's string does not need to be the same
				// instance.
				if (lUIInfo.SearchUIDesrcriptor.ModelName == aModelName)
				{
					lSearchUIDescriptor = lUIInfo.SearchUIDesrcriptor;
					break;
				}
			}

			return lSearchUIDescriptor;
		}

        /// <summary>
        /// Obtiene los datos de búsqueda para el tipo de ítem de búsqueda.
        /// </summary>
        /// <param name="aSearchItemType">Tipo de ítem de búsqueda</param>
        /// <returns>Retorna los datos de búsqueda para el tipo de ítem de búsqueda</returns>
        public Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelSearchUIDescriptor GetSearchUIDescriptorBySearchItemType(SgSearchItemType aSearchItemType)
		{
			Minevan.Rentalin.Client.UI.Controls.Base.Search.SgModelSearchUIDescriptor lSearchUIDescriptor = null;

			// This is the same search as above, keyed on SgSearchItemType and limited to visible
			// entries. It returns null when nothing visible matches.
			foreach (SgModelUIInfo lUIInfo in mModelUIInfo.Values)
			{
				if (lUIInfo.SearchUIDesrcriptor.SearchItemType == aSearchItemType)
				{
					lSearchUIDescriptor = lUIInfo.SearchUIDesrcriptor;
					break;
				}
			}

			return lSearchUIDescriptor;
		}

        /// <summary>
        /// Obtiene el model UI info.
        /// </summary>
        /// <param name="aSearchItemType">Tipo de ítem de búsqueda</param>
        /// <returns>Retorna el model UI info requerido.</returns>
        public SgModelUIInfo GetModelUIInfo(SgSearchItemType aSearchItemType)
        {
            SgModelUIInfo lUIInfo = null;

            // Unlike the two searches above, this one reads the complete table. It finds an entry
            // even while its type is hidden, and returns null only when no registered descriptor
            // has the given search item type.
            foreach (SgModelUIInfo lAux in mCompleteModelUIInfo.Values)
            {
                if (lAux.SearchUIDesrcriptor.SearchItemType == aSearchItemType)
                {
                    lUIInfo = lAux;
                    break;
                }
            }

            return lUIInfo;
        }

        /// <summary>
        /// Propiedad encargada de proporcionar la aplicación rentalin.
        /// </summary>
        protected SgClApplication Application
        {
            get
            {
                // This reads the application singleton on every access and never caches it, so it
                // always reflects the current SgClApplication.Application.
                return SgClApplication.Application;
            }
        }

        /// <summary>
        /// Propiedad encargada de proporcionar el modelo principal rentalin.
        /// </summary>
        protected SgClMainModel MainModel
        {
            get
            {
                // The cast throws InvalidCastException if the application's main model is not an
                // SgClMainModel. PopulateModelUIInfo depends on this property during construction.
                return (SgClMainModel)(SgClApplication.Application.MainModel);
            }
        }       

        /// <summary>
        /// Instance for static model ui tools.
        /// </summary>
        public static SgClModelUITools ModelUITools
        {
            get
            {
                // Returns null before any instance has been constructed. After that, it returns
                // the most recently constructed instance.
                return mModelUITools;
            }
        }       
	}
}
