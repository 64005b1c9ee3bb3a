/*
 * An empty class with a parameterless constructor and no state.
 */
namespace Minevan.Rentalin.Client.UI.Controls.TaskWizard.TaskConfigPanels
{
	using System.Windows.Forms;
	using Minevan.Core.UI;

	public class SgClRETLParameterPanel
	{
    
		public SgClRETLParameterPanel()
		{
		}	
	}
}
