/*
 * Tab page titled "Sugerencias" that holds a single SgClCubeSuggestionsPanel built over the cube
 * model at the small panel size. Its Suggestions property passes through whatever text that panel
 * currently reports.
 */
using Minevan.Core.UI;
using Minevan.Rentalin.Common.Data;
using Minevan.Rentalin.Client.UI.Controls.CubeWizard.CubeWizardPanels;

namespace Minevan.Rentalin.Client.UI.Controls.CubeProperties
{
	public class SgClCubeSuggestionsTabPage: DxIDETabPage
	{
		protected SgCubeModel mCubeModel;
		
		protected SgClCubeSuggestionsPanel mSuggestionsPanel;
	
		
		public SgClCubeSuggestionsTabPage( DxIDETabControl aTabControl, SgCubeModel aModel ) : base( aTabControl )
		{
			mCubeModel = aModel;

			InitControl();
		}
		#region Initialization
		private void InitControl()
		{
			Title = "Sugerencias";
			// Gets the page's ContainerForm and the same model this page was given, so both work
			// on one SgCubeModel.
			mSuggestionsPanel = new SgClCubeSuggestionsPanel( ContainerForm, mCubeModel, DxPanelType.Small );
			Controls.Add( mSuggestionsPanel );
		}
		#endregion

		public SgClCubeSuggestionsPanel SuggestionsPanel
		{
			get{return mSuggestionsPanel;}
		}
		public string Suggestions
		{
			get{return (mSuggestionsPanel.Suggestions);}
		}
	}
}
