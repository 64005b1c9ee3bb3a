/*
 * Exposes the database connection settings that a repository wizard panel gathers for one DBMS.
 * DbPort is a string here, while the data source parameters interface gives the port as an int.
 */
#region Using Directives

using Minevan.Rentalin.Common.Data;

#endregion

namespace Minevan.Rentalin.Client.UI.Controls.RepositoryWizard.DbmsParameterPanels
{
    public interface ISgClRepositoryConnectionParameters
    {
        string DbName             { get; }
        string DbCatalog          { get; }
        string DbUserName         { get; }
        string DbUserPassword     { get; }
        string DbPassword         { get; }
        string DbIPAddress        { get; }
        string DbPort             { get; }
        int    DbTimeout          { get; }
        SgDataSourceDbType DbType { get; }
        SgDataSourceDbDbms DbDbms { get; }
    }
}
