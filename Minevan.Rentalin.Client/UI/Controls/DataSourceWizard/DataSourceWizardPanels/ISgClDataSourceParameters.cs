/*
 * Exposes the connection and command settings that a data source wizard panel has collected. These
 * run from database credentials, address, port and timeout to command text, data member, provider
 * and connection string. The two Cs flags are integers, not booleans.
 */
#region Using Directives

using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.DataSourceWizard.DataSourceWizardPanels
{
    public interface ISgClDataSourceParameters
    {
        string DbName             { get; }
        string DbCatalog          { get; }
        string DbUserName         { get; }
        string DbUserPassword     { get; }
        string DbPassword         { get; }
        string DbIPAddress        { get; }
        int    DbPort             { get; }
        int    DbTimeout          { get; }
        SgDataSourceDbType DbType { get; }
        SgDataSourceDbDbms DbDbms { get; }
        string CsCommandText      { get; }
        string CsDataMember       { get; }
        string CsConnectionString { get; }
        string CsProvider         { get; }
        int    CsIsWinAuth        { get; }
        int    CsIsUseConnectionString { get; }

        /// <summary>
        /// Returns whether the query passes further checks. The ref message lets the implementer
        /// hand text back to the caller.
        /// </summary>
        bool ExtraCheckSqlQuery(string aQuery, ref string aMessage);
    }
}
