namespace Minevan.Rentalin.Common.Data
{
	public enum SgEdition
	{
		DalreliaLite,
		Lite,
		Professional
	}
}
