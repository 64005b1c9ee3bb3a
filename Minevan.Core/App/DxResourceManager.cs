/*
 * Resource manager for a type's resources, adding typed lookups for images and icons.
 */
using System;
using System.Resources;
using System.Drawing;

namespace Minevan.Core.App
{
	public class DxResourceManager : ResourceManager
	{
		public DxResourceManager(System.Type aType) : base(aType)
		{
		}

		public Image GetImage(string aID)
		{
			return (Image)GetObject(aID);
		}

		public Icon GetIcon(string aID)
		{
			Image lImage = GetImage(aID);
			if (lImage==null)
				return null;

			// The stored image must be a Bitmap for this cast to succeed.
			IntPtr lIcon = ((Bitmap)lImage).GetHicon();

			return Icon.FromHandle(lIcon);

		}
	}
}
