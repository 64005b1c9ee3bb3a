namespace Minevan.Core.Products
{
	/// <summary>
	/// Product Classto RENTALIN 
	/// </summary>
	public class DxRentalinProduct : DxProduct
	{
		#region Constructors
		
		/// <summary>
		/// Constructor of RENTALIN Product class
		/// </summary>
		public DxRentalinProduct () : base (DxProductID.Rentalin)
		{
		}
		#endregion Constructors

		#region Properties
		/// <summary>
		/// The name of the product RENTALIN
		/// </summary>
		public override string Name 
		{
			get 
			{
				// Every instance returns this same literal, and the names below reuse it as their
				// prefix.
				return "Minevan.Rentalin";
			}
		}
		
		/// <summary>
		/// Log file of Client application
		/// </summary>
		public override string ClientAppLogFileName
		{
			get
			{
				return "Minevan.Rentalin.Client";
			}
		}

		/// <summary>
		/// Log File of Server Application
		/// </summary>
		public override string ServerAppLogFileName
		{
			get
			{
				// This differs from the client log name only in its last segment, so the two names
				// never match.
				return "Minevan.Rentalin.Server";
			}
		}

		/// <summary>
		/// Resource name of Client splash
		/// </summary>
		public override string ClientAppSplashResourceName
		{
			get
			{
				return "Minevan.Rentalin.Splash";
			}
		}
		#endregion Properties
	}
}
