/*
 * Number format choices for report values, valued 0 to 17 in declaration order, with Default last
 * at 17.
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgReportFormatNumber
	{
		General,
		General_Date,
		Long_Date,
		Medium_Date,
		Short_Date,
		Long_Time,
		Medium_Time,
		Short_Time,
		Currency,
		Euro_Currency,
		Fixed,
		Standard,
		Percent,
		Scientific,
		YesNo,
		TrueFalse,
		OnOff,
		Default
	}
}
