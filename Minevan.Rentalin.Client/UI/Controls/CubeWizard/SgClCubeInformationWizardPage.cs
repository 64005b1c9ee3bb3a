/*
 * Builds a wizard page with three tabs for cube dimensions, facts and source reports. Each tab
 * hosts a panel built with a null model and the Wizard panel type. InitControl runs in the
 * constructor, and the properties then return either the panels or the lists those panels expose,
 * reading them afresh on each call.
 */
using System.Collections;
using System.Windows.Forms;

using Minevan.Core.UI;

using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeInformationPanels;


namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard
{
	public class SgClCubeInformationWizardPage : DxWizardPage
	{
		#region Fields
		protected DxIDETabControl mInformationTabControl;

		protected SgClCubeDimensionsPanel mDimensionsPanel;

        protected SgClCubeFactsPanel mFactsPanel;

        protected SgClCubeSourceReportsPanel mSourceReportsPanel;
		#endregion

		#region Builders
		public SgClCubeInformationWizardPage(SgClCubeWizardControl aControl) :base(aControl)
		{
			this.InitControl();
		}
		#endregion

		#region Methods
		
		/// <summary>
		/// Every page is docked to fill the tab control, and the tab control fills this wizard
		/// page.
		/// </summary>
		protected void InitControl()
		{
			mInformationTabControl = new DxIDETabControl(mContainerForm);
			DxIDETabPage lPage = new DxIDETabPage(mInformationTabControl);
			lPage.Title = "Dimensiones";
			lPage.Dock = DockStyle.Fill;

			// Each panel is given the page's container form, a null model and DxPanelType.Wizard;
			// the facts and source reports panels below follow the same pattern.
			mDimensionsPanel = new SgClCubeDimensionsPanel(mContainerForm, null, DxPanelType.Wizard);
			lPage.Controls.Add(mDimensionsPanel);
			mInformationTabControl.TabPages.Add(lPage);

			lPage = new DxIDETabPage(mInformationTabControl);
			lPage.Title = "Hechos";
			lPage.Dock = DockStyle.Fill;

			mFactsPanel = new SgClCubeFactsPanel(mContainerForm, null, DxPanelType.Wizard);
            lPage.Controls.Add(mFactsPanel);
			mInformationTabControl.TabPages.Add(lPage);

            lPage = new DxIDETabPage(mInformationTabControl);
			lPage.Title = "Reportes fuente";
			lPage.Dock = DockStyle.Fill;

            mSourceReportsPanel = new SgClCubeSourceReportsPanel(mContainerForm, null, DxPanelType.Wizard);
            lPage.Controls.Add(mSourceReportsPanel);

            mInformationTabControl.TabPages.Add(lPage);

			mInformationTabControl.Dock = DockStyle.Fill;
			this.Controls.Add(mInformationTabControl);
		}
		#endregion

		#region Properties

		public SgClCubeDimensionsPanel DimensionsPanel
		{
			get {return mDimensionsPanel; }
		}

		/// <summary>
		/// Forwards to the dimensions panel on each read instead of caching, so it shows the
		/// panel's current list; Facts and SourceReports work the same way.
		/// </summary>
		public ArrayList Dimensions
		{
			get { return mDimensionsPanel.Dimensions; }
		}

		public SgClCubeFactsPanel FactsPanel
		{
			get {return mFactsPanel; }
		}
		
		public ArrayList Facts
		{
			get { return mFactsPanel.Facts; }
		}

        public SgClCubeSourceReportsPanel SourceReportsPanel
        {
            get { return mSourceReportsPanel; }
        }

        public ArrayList SourceReports
        {
            get { return mSourceReportsPanel.SourceReports; }
        }
		#endregion
	}
}
