/*
 * A name step for data sources that adds a free-text description area to the inherited name page
 * and exposes it to callers.
 */
#region Using directives

using System.Windows.Forms;

using Minevan.Core.UI;
using Minevan.Core.Data;
using Minevan.Core.Actions;

using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.App;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard
{
	public class SgClDataSourceNameWizardPage : SgClNameWizardPage
	{
		#region Local attributes

		protected DxLabel		mDescriptionLabel       = null;
		protected DxTextArea	mDescriptionTextArea	= null;

		#endregion

		#region Public methods

		public SgClDataSourceNameWizardPage(SgClDataSourceWizardControl aWizardControl) : base(aWizardControl)
		{
			InitControl();
		}

		#endregion
		
		#region Private methods

		private void InitControl()
		{
			// The label is placed at top 50 and the text area at top 48, so the two sit on the
			// same row.
			mDescriptionLabel			= new DxLabel(mContainerForm);
			mDescriptionLabel.Left		= 8;
			mDescriptionLabel.Top   	= 50;
			mDescriptionLabel.Text  	= "Descripción:";
			mDescriptionLabel.AutoSize	= true;
			Controls.Add(mDescriptionLabel);

            mDescriptionTextArea		= new DxTextArea(mContainerForm);
			mDescriptionTextArea.Left	= 128;
			mDescriptionTextArea.Top 	= 48;
			mDescriptionTextArea.Height	= 128;
			mDescriptionTextArea.Width	= 304;
			Controls.Add(mDescriptionTextArea);
		}

		#endregion

		/// <summary>
		/// Returns the control itself, so callers read the description through its Text.
		/// </summary>
		public DxTextArea DescriptionTextArea
		{
			get { return mDescriptionTextArea; }
		}
	}
}
