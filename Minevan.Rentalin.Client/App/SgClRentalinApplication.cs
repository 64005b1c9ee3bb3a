using System;
using System.Windows.Forms;

using Minevan.Core.Products;
using Minevan.Rentalin.Client.UI.Forms;

namespace Minevan.Rentalin.Client.App
{
	/// <summary>
	/// The Minevan Rentalin client: its constructor runs the program (see SgClApplication).
	/// </summary>
	public class SgClRentalinApplication : SgClApplication
	{
		/// <summary>Starts the client.</summary>
		[STAThread]
		public static void Main()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			// The constructor runs the whole program, so Main returns only when it ends; visual
			// styles are enabled first because they must be set before any form is created.
			new SgClRentalinApplication();
		}

		/// <summary>Application name (also the name of its log file).</summary>
		public override string Name
		{
			get { return new DxRentalinProduct().ClientAppLogFileName; }
		}

		protected override SgClMainForm GetMainForm()
		{
			return new SgClMainForm();
		}

		public override SgClSplashForm GetSplashForm()
		{
			return new SgClSplashForm();
		}
	}
}
