/*
 * Callback that receives each downloaded block as an IDxXmlSerializable object.
 */
#region Using Directives


using Minevan.Core.Data;

#endregion

namespace Minevan.Rentalin.Client.Managers
{
    public delegate void SgClBlockDownloadedHandler(IDxXmlSerializable aSerializable);
}
