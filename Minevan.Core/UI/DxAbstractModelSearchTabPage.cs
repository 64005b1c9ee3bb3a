using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Core.App;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxAbstractModelSearchTabPage.
	/// </summary>
	public abstract class DxAbstractModelSearchTabPage : DxIDETabPage
	{
		/// <summary>
		/// Only the tab control is kept. ContainerForm is read through it, so aTabControl must not
		/// be null once ContainerForm is used.
		/// </summary>
		public DxAbstractModelSearchTabPage(DxIDETabControl aTabControl):base(aTabControl)
		{
		}

		//here's the control responsible of adding all field of the search group  tab
		//if a derived class has particular control, it must override it
		public abstract void AddParameters(DxSearchParameters aSearchParameters);

		//resets to its default setting
		public abstract void Reset();

		//here we store the parameters, and so to do with load parameters
		public abstract void SaveParameters(DxSettingsManager aSettingsManager);
		public abstract void LoadParameters(DxSettingsManager aSettingsManager);
	}
}
