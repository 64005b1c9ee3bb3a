using System.Windows.Forms;

using Minevan.Core.Actions;
using Minevan.Core.Data;
using Minevan.Core.App;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxAbstractSearchGroupBox.
	/// </summary>
	public abstract class DxAbstractModelSearchGroupBox : DxGroupBox 
	{
		/// <summary>
		/// The title becomes the group box caption. DxGroupBox keeps the container form, which
		/// ContainerForm then returns.
		/// </summary>
		public DxAbstractModelSearchGroupBox(string aTitle, DxForm aContainerForm):base(aContainerForm)
		{
			this.Text = aTitle;
		}

		//here's the control responsible of adding all field of the search group box
		//if a derived class has particular control, it must override it
		public abstract void AddParameters(DxSearchParameters aSearchParameters);

		//resets to its default setting
		public abstract void Reset();

		//here we store the parameters, and so to do with load parameters
		public abstract void SaveParameters(DxSettingsManager aSettingsManager);
		/// <summary>
		/// Save and Load take the same settings manager, so derived boxes should write and read the
		/// same keys for a round trip.
		/// </summary>
		public abstract void LoadParameters(DxSettingsManager aSettingsManager);
	}
}
