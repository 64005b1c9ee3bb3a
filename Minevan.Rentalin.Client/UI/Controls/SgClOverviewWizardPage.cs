/*
 * Wizard page that shows a block of text in a label filling the page with 5-pixel padding; Text
 * reads and writes that label's text.
 */
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Common;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClOverviewWizardPage: DxWizardPage
	{
		protected DxLabel mLabel;

		public SgClOverviewWizardPage(SgClWizardControl aWizardControl, string aText) :base(aWizardControl)
		{
			mLabel = new DxLabel(aWizardControl.ContainerForm);
			mLabel.Text = aText;
			mLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.DockPadding.All = 5;
			this.Controls.Add(mLabel);

		}

		public string Text
		{
			get{return mLabel.Text;}
			set{mLabel.Text = value;}
		}
	}
}
