using System.Windows.Forms;
using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Controls
{
	/// <summary>
	/// Modela los componentes visuales de la barra de estado
	/// </summary>
	public class SgClStatusBar: DxStatusBar
	{
		#region Private Members

		private DxStatusBarPanel mMainPanel;
		#endregion

		#region Constructors

		/// <summary>
		/// Crear una instancia
		/// </summary>
		/// <param name="aContainerForm"></param>
		public SgClStatusBar(DxForm aContainerForm) : base(aContainerForm)
		{
			Initialize();
		}
		#endregion

		#region Private Functions and Procedures

		/// <summary>
		/// Construir la barra de estado
		/// </summary>
		private void Initialize()
		{
			mMainPanel = new DxStatusBarPanel(ContainerForm);
			// Spring makes the panel fill the width left by other panels.
			mMainPanel.AutoSize = StatusBarPanelAutoSize.Spring;
			mMainPanel.BorderStyle = StatusBarPanelBorderStyle.Sunken;
	
			Panels.Add(mMainPanel);

			// Without this the bar shows its Text instead of its panels.
			ShowPanels = true;
		}
		#endregion
	
		#region Public Methods

		// retornar el panel
		public DxStatusBarPanel MainPanel
		{
			get {return mMainPanel;}
		}
		#endregion
	}
}
