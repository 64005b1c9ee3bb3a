/*
 * Adds an external-sources check box under the inherited description area and uses it to change
 * which pages the data mart wizard shows. Checking the box removes the sources page. Clearing it
 * takes the target page out, then adds the sources page and the target page back in that order.
 * The handler casts the page's wizard control to SgClDataMartWizardControl, so the page only works
 * with that control.
 */
using System;
using System.Windows.Forms;
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.UI.Controls.DataMartWizard
{
	/// <summary>
	/// Summary description for SgClDataMartNameDescriptionWizardPage.
	/// </summary>
	public class SgClDataMartNameDescriptionWizardPage : SgClNameDescriptionWizardPage
	{
		//Check Boxes
		protected DxCheckBox mDataMartExternalSourcesCheckBox;

		public SgClDataMartNameDescriptionWizardPage(SgClDataMartWizardControl aControl) : base(aControl)
		{
			InitControl();
		}
		
		private void InitControl()
		{
			//Use Exernal Source
			mDataMartExternalSourcesCheckBox = new DxCheckBox(mContainerForm);
			// The base constructor has already built the description area, so this can place the
			// box just below it. With the area at Top 48, Height 128, Left 128 and Width 304, the
			// box lands at Top 186 and Left 128 and is 304 wide.
			mDataMartExternalSourcesCheckBox.Top = mDescriptionTextArea.Top + mDescriptionTextArea.Height + 10;
			mDataMartExternalSourcesCheckBox.Left = mDescriptionTextArea.Left;
			mDataMartExternalSourcesCheckBox.Width = mDescriptionTextArea.Width;
			mDataMartExternalSourcesCheckBox.Text = "Módulo de información de fuentes externas";
			// Wired after the box is created, so setting its initial state here does not reorder
			// any pages.
			mDataMartExternalSourcesCheckBox.CheckedChanged += new System.EventHandler(mDataMartExternalSourcesCheckBox_CheckedChanged);
			this.Controls.Add(mDataMartExternalSourcesCheckBox);
		}

		public DxCheckBox DataMartExternalSourcesCheckBox
		{
			get {return mDataMartExternalSourcesCheckBox;}
			set {mDataMartExternalSourcesCheckBox = value;}
		}

		private void mDataMartExternalSourcesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			SgClDataMartWizardControl aWizardControl;
			// Checked means the data comes from external sources, so the repository sources page
			// is dropped from the wizard.
			if(mDataMartExternalSourcesCheckBox.Checked)
			{
				aWizardControl = (SgClDataMartWizardControl)mWizardControl;
				aWizardControl.RemovePage(aWizardControl.DataMartSourcesWizardPage);
			}
			else
			{
				aWizardControl = (SgClDataMartWizardControl)mWizardControl;
				// The target page is removed first so that both pages can be added back with
				// sources ahead of target.
				aWizardControl.RemovePage(aWizardControl.DataMartTargetWizardPage);
				aWizardControl.AddPage(aWizardControl.DataMartSourcesWizardPage);
				aWizardControl.AddPage(aWizardControl.DataMartTargetWizardPage);
			}
		}
	}
}
