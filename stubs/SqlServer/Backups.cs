// SQL Server stand-in: BACKUP DATABASE and RESTORE DATABASE, to and from a file of the stand-in's
// own format: the database's definitions as T-SQL, in order, and the rows of each table.
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public static class Backups
{
    public static void Backup(Session s, BackupDatabaseStatement b) =>
        throw new TsqlException(3013, 16, "BACKUP DATABASE is terminating abnormally: not available yet in the stand-in.");

    public static void Restore(Session s, RestoreStatement r) =>
        throw new TsqlException(3013, 16, "RESTORE DATABASE is terminating abnormally: not available yet in the stand-in.");
}
