/*
 * Lists the MSOLAP provider versions, with NotSpecified as the default value.
 */
namespace Minevan.Rentalin.Client.App
{
    public enum MsOlapVersion
    {
        NotSpecified,
        MSOLAP,
        MSOLAP1,
        MSOLAP2,
        MSOLAP3,
        MSOLAP4
    }

}
