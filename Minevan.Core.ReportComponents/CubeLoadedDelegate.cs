namespace Minevan.Core.ReportComponents{
	/// <summary>
	/// Handler invoked when a cube has been loaded.
	/// </summary>
	public delegate void CubeLoadedDelegate();
}
