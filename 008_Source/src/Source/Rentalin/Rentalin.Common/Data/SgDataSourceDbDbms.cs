namespace Minevan.Rentalin.Common.Data
{
	public enum SgDataSourceDbDbms
	{
		MySql,
		Informix,
		SqlServer,
		Access,
		NotDbDbms,
		PostgreSql,
		Oracle,
		Texto
	}
}
