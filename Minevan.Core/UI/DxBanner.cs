/*
 * A label that docks to the left or top edge of its form as a colored banner. The constructor and
 * the BannerPosition setter run the same switch, so changing the position later re-docks and
 * resizes it.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Resources;


namespace Minevan.Core.UI
{
	/// <summary>
	/// Summary description for DxBunner.
	/// </summary>
	public class DxBanner:DxLabel
	{
		protected DxBannerPosition mBannerPosition;


		public DxBanner(DxForm aContainerForm, DxBannerPosition aBannerPosition):base(aContainerForm)
		{
			this.mBannerPosition = aBannerPosition;
			// Only Left and Top are handled here; any other value leaves Dock and size as the base
			// label set them.
			switch (this.mBannerPosition)
			{
				case DxBannerPosition.Left:
					this.Dock = DockStyle.Left;
					this.Width = 128;
					break;
				case DxBannerPosition.Top:
					this.Dock = DockStyle.Top;
					this.Height = 64;
					break;
			}
			this.BackColor = Color.BlanchedAlmond;
		}

		public DxBannerPosition BannerPosition
		{
			get{return this.mBannerPosition;}
			set
			{
				this.mBannerPosition = value;
				switch (this.mBannerPosition)
				{
					case DxBannerPosition.Left:
						this.Dock = DockStyle.Left;
						this.Width = 128;
						break;
					case DxBannerPosition.Top:
						this.Dock = DockStyle.Top;
						this.Height = 64;
						break;					
				}
			}
		}
	}
}
