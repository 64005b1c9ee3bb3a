namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Fixed user role IDs.
	/// </summary>
	public sealed class SgUserRole
	{
		/// <summary>
		/// The role of the anonymous session that only downloads update files: no role, so no permission.
		/// </summary>
		public const int ROLE_CLIENT_USER = 0;

		/// <summary>
		/// Only constants live here, so the class is never instantiated.
		/// </summary>
		private SgUserRole()
		{
		}
	}
}
