namespace Minevan.Core.ReportComponents{
	/// <summary>
	/// Kind of data source used by a report component.
	/// </summary>
	public enum DataSourceTypeEnum : int
	{
		/// <summary>
		/// Zero, so an unset value reads as PivotTable, not Unknown.
		/// </summary>
		PivotTable = 0,
		Multidimensional = 1,
		Relational = 2,
		Unknown = 3,
	}
}
