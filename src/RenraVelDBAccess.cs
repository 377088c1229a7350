// For database access.
using System.Data.SqlServerCe;

/// <summary>
/// Holds no members; only imports the SQL Server Compact data namespace.
/// </summary>
public class RenraVelDBAccess {

}
