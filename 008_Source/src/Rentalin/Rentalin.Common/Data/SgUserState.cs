namespace Minevan.Rentalin.Common.Data
{
	public enum SgUserState
	{
		Activo,
		Inactivo,
		Deleted
	}
}
