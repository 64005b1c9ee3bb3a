namespace Minevan.Core.Products
{
	/// <summary>
	/// Provides basic information of a product
	/// </summary>
	public abstract class DxProduct
	{
		#region Members
		
		/// <summary>
		/// Protected and not readonly, so a derived class can reassign it after construction, and
		/// ProductID then returns the new value.
		/// </summary>
		protected DxProductID mProductID;
		
		#endregion Members
		
		#region Properties
		
		/// <summary>
		/// Name of the product
		/// </summary>
		public abstract string Name {get;}
		
		/// <summary>
		/// Log File name of the client application
		/// </summary>
		public abstract string ClientAppLogFileName {get;}
		
		/// <summary>
		/// Log File name of the Server application
		/// </summary>
		public abstract string ServerAppLogFileName {get;}

		/// <summary>
		/// Splash Resource Name of the client application
		/// </summary>
		public abstract string ClientAppSplashResourceName {get;}

		/// <summary>
		/// ProductId of current product
		/// </summary>
		public DxProductID ProductID 
		{
			get
			{
				return mProductID;
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Common Constructor of DxProduct class
		/// </summary>
		/// <param name="aProductID"></param>
		public DxProduct(DxProductID aProductID)
		{
			// Stored exactly as given; nothing here checks that the ID matches the concrete
			// subclass.
			mProductID = aProductID;
		}
		#endregion Constructors
	}
}
