/*
 * Tool kinds; ExcelFile is the only member, with value 0.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgToolType
	{
		ExcelFile
	}
}
