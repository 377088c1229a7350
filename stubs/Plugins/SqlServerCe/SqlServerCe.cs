// Stand-in for the namespace System.Data.SqlServerCe (SQL Server Compact, not to be had here): the scripts only import it.
namespace System.Data.SqlServerCe
{
    /// Marks the namespace; RenraVelDBAccess imports it and calls nothing in it.
    internal static class SqlServerCeNamespace
    {
    }
}
