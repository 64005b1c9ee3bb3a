/*
 * Builds a small undocked toolbar with a print button and a print preview button, and exposes both
 * so the owner can attach click handling. No handlers are wired here.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
    public class SgClCubeInformationToolBar : DxToolBar
    {
        protected DxToolBarButton mPrintButton;
        protected DxToolBarButton mPreviewPrintButton;

        public SgClCubeInformationToolBar(DxForm aContainerForm)
            : base(aContainerForm)
        {
            // The toolbar is not docked, so its size comes from the widths added in
            // InitializeToolBar.
            this.Dock = System.Windows.Forms.DockStyle.None;
            this.InitializeToolBar();
        }

        private void InitializeToolBar()
        {
            mPrintButton = new DxToolBarButton(this.mContainerForm);
            mPrintButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("Printer16");
            mPrintButton.ToolTipText = "Imprimir";
            mPrintButton.Enabled = true;
            // The toolbar grows by each button's width as the button is added, so it ends up as
            // wide as its buttons together.
            this.Width += mPrintButton.Width;
            this.AddItem(mPrintButton);

            mPreviewPrintButton = new DxToolBarButton(this.mContainerForm);
            mPreviewPrintButton.Image = SgClApplication.Application.MainForm.ResourceManager.GetImage("PreView16");
            mPreviewPrintButton.ToolTipText = "Vista previa";
            mPreviewPrintButton.Enabled = true;
            this.Width += mPreviewPrintButton.Width;
            this.AddItem(mPreviewPrintButton);

        }

        public DxToolBarButton PrintButton
        {
            get
            {
                return this.mPrintButton;
            }
        }

        public DxToolBarButton PreviewButton
        {
            get
            {
                return this.mPreviewPrintButton;
            }
        }
    }
}
