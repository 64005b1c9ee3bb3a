using System.Drawing;
using System.Windows.Forms;

using Minevan.Core.UI;

namespace Minevan.Rentalin.Client.UI.Forms
{
	/// <summary>
	/// Borderless window showing the "Splash" image while the client starts (and the image of the About box).
	/// </summary>
	public class SgClSplashForm : DxForm
	{
		public SgClSplashForm()
		{
			Image lImage = ResourceManager.GetImage("Splash");
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.CenterScreen;
			BackgroundImage = lImage;
			// The client area takes the image's exact size, so the borderless window shows the
			// whole image without scaling or cropping.
			ClientSize = lImage.Size;
		}
	}
}
