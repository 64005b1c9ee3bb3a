/*
 * Adds a description label and a multi-line text area to the name wizard page at fixed positions:
 * label at Left 8, Top 50 and area at Left 128, Top 48, 304 by 128. Subclasses, such as the data
 * mart name page, place their own controls relative to this area.
 */
using Minevan.Core.App;
using Minevan.Core.Data;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Descripción breve de SgClNameDescriptionWizardPage.
	/// </summary>
	public class SgClNameDescriptionWizardPage : SgClNameWizardPage
	{
		//labels
		protected DxLabel mDescriptionLabel;
		//Text Areas
		protected DxTextArea mDescriptionTextArea;
		
		public SgClNameDescriptionWizardPage(SgClWizardControl aWizardControl) : base (aWizardControl)
		{
			// Runs after the base name page has been built, so both sets of controls end up on the
			// same page.
			InitControl();
		}
		
		private void InitControl()
		{
			// Description Label
			mDescriptionLabel = new DxLabel(mContainerForm);
			mDescriptionLabel.Left = 8;
			mDescriptionLabel.Top = 50;
			mDescriptionLabel.Text="Descripción:";
			mDescriptionLabel.AutoSize = true;
			this.Controls.Add(mDescriptionLabel);

			// Description TextArea
			mDescriptionTextArea = new DxTextArea(mContainerForm);
			mDescriptionTextArea.Left = 128;
			mDescriptionTextArea.Top = 48;
			mDescriptionTextArea.Height = 128;
			mDescriptionTextArea.Width = 304;
			this.Controls.Add(mDescriptionTextArea);
		}
		public DxTextArea DescriptionTextArea
		{
			get {return mDescriptionTextArea;}
		}
	}
}
