/*
 * Wizard page with one mandatory single-line name field next to a label. The field is made the
 * page's first focusable control and is exposed through NameTextBox so the wizard can read the
 * entered name.
 */
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Rentalin.Client.Data;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	public class SgClNameWizardPage : DxWizardPage
	{
		// Gui Widgets
		protected DxLabel mNameLabel;
		protected DxTextBox mNameTextBox;
		
		public SgClNameWizardPage(SgClWizardControl aWizardControl) : base(aWizardControl)
		{
			InitControl();
		}
		
		private void InitControl()
		{
			// Create name label
			mNameLabel = new DxLabel(mContainerForm);
			mNameLabel.Top = 18;
			mNameLabel.Left = 8;
			mNameLabel.Text = "Nombre:";
			this.Controls.Add(mNameLabel);

			// Create name text box
			mNameTextBox = new DxTextArea(mContainerForm);
			mNameTextBox.Top = 16;
			mNameTextBox.Left = 128;
			mNameTextBox.Width = 304;
			mNameTextBox.Mandatory = true;
			mNameTextBox.Name = "Nombre";
			mNameTextBox.Multiline = false;
			mNameTextBox.AllowCertainChars = false;
			this.Controls.Add(mNameTextBox);

			// Set first focusable control
			mFirstFocusableControl = mNameTextBox;
		}

		public DxTextBox NameTextBox
		{
			get { return mNameTextBox; }
		}
	}
}
