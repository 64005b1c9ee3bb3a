namespace Minevan.Rentalin.Common.Data
{
	public enum SgCubeState
	{
		NotCreated,
		Created,
		Building,
		Failed,
		Downloading,
		Outdated
	}
}
