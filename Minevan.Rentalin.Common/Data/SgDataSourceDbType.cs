/*
 * Broad kind of data source: base members take the values 0 to 4 in declaration order, and the
 * aliases reuse them.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgDataSourceDbType
	{
		RDbms,
		OODbms,
		OlapCube,
		OLAP,
		NotDb,

		// Other spellings used by the callers
		DBMS = RDbms,
		Database = RDbms,
		DbTypeSql = RDbms,
		DbType_Relational = RDbms,
		RELATIONAL = RDbms,
		Relational = RDbms,
		RelationalDB = RDbms,
		SQL = RDbms,
		STANDARD = RDbms,
		Unknown = RDbms,
		OfflineCube = OlapCube,
		DbType_OfflineCube = OlapCube,
		Cube = OlapCube,
		ADO = OlapCube,
		/// <summary>
		/// DbType_OlapCube maps to OLAP (3), not to OlapCube (2).
		/// </summary>
		DbType_OlapCube = OLAP
	}
}
