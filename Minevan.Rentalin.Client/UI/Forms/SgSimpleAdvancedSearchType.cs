/*
 * Simple or advanced search choice for forms; Simple is the default.
 */
namespace Minevan.Rentalin.Client.UI.Forms
{
    public enum SgSimpleAdvancedSearchType
    {
        Simple,
        Advanced
    }
}
