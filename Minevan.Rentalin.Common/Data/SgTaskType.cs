namespace Minevan.Rentalin.Common.Data
{
	/// <summary>
	/// Cube takes the next value, 3. The aliases below reuse existing values, so none of them adds
	/// a separate type.
	/// </summary>
	public enum SgTaskType
	{
		Etl,
		RemoteLoading,
		DataProvider,

		// Meanings the callers use that had no member
		Cube,

		// Other spellings used by the callers
		ETL = Etl,
		ETLTask = Etl,
		RETL = RemoteLoading,
		REtl = RemoteLoading,
		RE_ETL = RemoteLoading,
		RemoteETL = RemoteLoading,
		RemoteTask = RemoteLoading,
		CUBE = Cube,
		CubeTask = Cube,
		PopulateCube = Cube,
		OLAP = Cube
	}
}
