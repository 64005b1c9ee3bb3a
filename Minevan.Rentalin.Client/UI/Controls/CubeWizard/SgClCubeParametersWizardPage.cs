/*
 * Wraps a single parameters panel in a wizard page and forwards that panel's values. It also trims
 * the cube name before returning it.
 */
using System;
using System.Windows.Forms;


using Minevan.Core.UI;

using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard
{
	public class SgClCubeParametersWizardPage : DxWizardPage
	{
		#region Fields

        protected SgClCubeParametersPanel mCubeParameters;
		#endregion

		#region Builders

        public SgClCubeParametersWizardPage(SgClCubeWizardControl aControl) : base(aControl)
        {
            // The panel is given the wizard control and this page's ContainerForm, and it builds
            // all its controls during this call.
            mCubeParameters = new SgClCubeParametersPanel(aControl, this.ContainerForm);
            this.Controls.Add(mCubeParameters);
        }

        #endregion

        #region Properties

        public string CreateCubeStatement
        {
            get { return mCubeParameters.CreateCubeStatement; }
        }

        public string InsertIntoStatement
        {
            get { return mCubeParameters.InsertIntoStatement; }
        }

        public string SelectFromStatement
        {
            get { return mCubeParameters.SelectFromStatement; }
        }

        public string CubeName
        {
            // Trimmed here but not in the panel, so "  cubo1 " is returned as "cubo1"; the three
            // statements are passed on untrimmed.
            get { return mCubeParameters.CubeName.Trim(); }
        }

        public bool CreatePhysicalActivated
        {
            get { return mCubeParameters.CreatePhysicalActivated; }
        }

		#endregion
	}
}
