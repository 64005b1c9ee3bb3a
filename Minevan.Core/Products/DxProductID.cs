using System;

namespace Minevan.Core.Products
{
	/// <summary>
	/// Products of the suite.
	/// </summary>
	public enum DxProductID
	{
		/// <summary>
		/// Rentalin has the underlying value 0, which is also what an unset DxProductID holds.
		/// </summary>
		Rentalin
	}
}
