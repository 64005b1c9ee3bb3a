namespace Minevan.Rentalin.Common.Data
{
	public enum SgDataSourceDbType
	{
		RDbms,
		OODbms,
		OlapCube,
		OLAP,
		NotDb
	}
}
