/*
 * Sets up a menu control in the IDE visual style for an owning DxForm and exposes its command
 * collection as MenuItems. It also keeps a settable DxMenuItem reference under MdiListMenuItem,
 * which stays null until assigned.
 */
using Crownwood.Magic.Menus;


namespace Minevan.Core.UI
{
    public class DxMainMenu : MenuControl
    {
        #region Fields

        protected DxForm mContainerForm;
        protected DxMenuItem mMdiListMenuItem;

        #endregion

        #region Constructor

        public DxMainMenu(DxForm aContainerForm)
        {
            mContainerForm = aContainerForm;
            mMdiListMenuItem = null;
            this.Style = Crownwood.Magic.Common.VisualStyle.IDE;
        }

        #endregion

        #region Properties

        public DxMenuItem MdiListMenuItem
        {
            get
            {
                return this.mMdiListMenuItem;
            }
            set
            {
                this.mMdiListMenuItem = value;
            }
        }

        public DxForm ContainerForm
        {
            get
            {
                return this.mContainerForm;
            }
        }
        /// <summary>
        /// Returns the MenuCommands collection object itself, so commands added through MenuItems
        /// change this menu.
        /// </summary>
        public Crownwood.Magic.Collections.MenuCommandCollection MenuItems
        {
            get
            {
                return this.MenuCommands;
            }
        }
        #endregion

    }
}
