/*
 * Hosts a tool's parameters page in an IDE tab titled "Parámetros". The page is built from the
 * tool model, and the tab exposes it so callers can read the edited values.
 */
using System.Windows.Forms;

using Minevan.Core.Data;
using Minevan.Core.App;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Controls;
using Minevan.Rentalin.Client.UI.Forms;
using Minevan.Rentalin.Client.UI.Controls.UserWizard;
using Minevan.Rentalin.Client.UI.Controls.ToolWizard;

namespace Minevan.Rentalin.Client.UI.Controls.ToolProperties
{
    public class SgClToolParametersTabPage : DxIDETabPage
    {
        protected SgToolModel mToolModel;
        protected SgClToolParametersPage mParametersPage;

        public SgClToolParametersTabPage( DxIDETabControl aTabControl, SgToolModel aModel ) : base( aTabControl )
        {
            mToolModel = aModel;
            InitControl();
        }

        private void InitControl()
        {
            this.Title = "Parámetros";
            InitParametersPanel( mToolModel );
        }
        
        private void InitParametersPanel( SgToolModel aModel )
        {
            // Any previous page is removed first so that a rebuild does not leave two pages
            // stacked on the tab. On the first call the field is still null.
            this.Controls.Remove( mParametersPage );

            mParametersPage = new SgClToolParametersPage( this.ContainerForm, aModel );
            // Keeps mToolModel in step with the model the new page was built from.
            mToolModel = aModel;
            this.Controls.Add( mParametersPage );
        }

        public SgClToolParametersPage ParametersPage
        {
            get
            {
                return mParametersPage;
            }
        }
	}
}
