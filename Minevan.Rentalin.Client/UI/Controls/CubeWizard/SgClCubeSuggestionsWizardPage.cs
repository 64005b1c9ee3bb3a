/*
 * Wizard page holding one SgClCubeSuggestionsPanel created in wizard mode. It exposes the panel
 * and its Suggestions text, which is read from the panel on each access, with nothing cached on
 * the page.
 */
using System.Windows.Forms;
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Common.Actions;
using Minevan.Rentalin.Client.App;

using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.CubeWizard
{
	public class SgClCubeSuggestionsWizardPage : DxWizardPage
	{
		protected SgClCubeSuggestionsPanel mSuggestionsPanel;

		public SgClCubeSuggestionsWizardPage(SgClCubeWizardControl aControl) : base(aControl)
		{
			InitControl();
		}

		private void InitControl()
		{
			//Create suggestions panel
			mSuggestionsPanel = new SgClCubeSuggestionsPanel(mContainerForm, null, DxPanelType.Wizard);
			this.Controls.Add(mSuggestionsPanel);
		}

		public SgClCubeSuggestionsPanel SuggestionsPanel
		{
			get { return mSuggestionsPanel; }
		}

		public string Suggestions
		{
			get { return mSuggestionsPanel.Suggestions; }
		}
	}
}
