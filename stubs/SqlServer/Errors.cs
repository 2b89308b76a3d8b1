// SQL Server stand-in: PostgreSQL's errors as SQL Server reports them (numbers and the English
// texts that callers match).
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace SqlServerStandIn;

public static class Errors
{
    public static TsqlException Map(PostgresException e, TSqlStatement statement)
    {
        string table = e.TableName ?? "";
        string constraint = e.ConstraintName ?? "";
        string db = e.SchemaName ?? "";
        switch (e.SqlState)
        {
            case "42P01":
            {
                var m = Regex.Match(e.MessageText, "relation \"(?:[^\"]+\\.)?([^\"]+)\" does not exist");
                return new TsqlException(208, 16, $"Invalid object name '{(m.Success ? m.Groups[1].Value : e.MessageText)}'.");
            }
            case "3F000":
                return new TsqlException(208, 16, "Invalid object name: " + e.MessageText);
            case "42703":
            {
                var m = Regex.Match(e.MessageText, "column \"?(?:[^\"]+\\.)?([^\" ]+)\"? does not exist");
                return new TsqlException(207, 16, $"Invalid column name '{(m.Success ? m.Groups[1].Value : e.MessageText)}'.");
            }
            case "42883":
                return new TsqlException(195, 15, e.MessageText.StartsWith("operator") ? "Operand type clash: " + e.MessageText : "'" + e.MessageText + "' is not a recognized built-in function name.");
            case "23505":
                // Every unique violation becomes 2627 with PRIMARY KEY in its text; SQL Server
                // says UNIQUE KEY for a UNIQUE constraint and uses 2601 for a unique index.
                return new TsqlException(2627, 14, $"Violation of PRIMARY KEY constraint '{constraint}'. Cannot insert duplicate key in object 'dbo.{table}'. {e.Detail}");
            case "23503":
                if (statement is DeleteStatement || e.MessageText.Contains("update or delete"))
                    return new TsqlException(547, 16, $"The DELETE statement conflicted with the REFERENCE constraint \"{constraint}\". The conflict occurred in database \"{db}\", table \"dbo.{table}\".");
                return new TsqlException(547, 16, $"The {(statement is UpdateStatement ? "UPDATE" : "INSERT")} statement conflicted with the FOREIGN KEY constraint \"{constraint}\". The conflict occurred in database \"{db}\", table \"dbo.{table}\".");
            case "23502":
                return new TsqlException(515, 16, $"Cannot insert the value NULL into column '{e.ColumnName}', table '{db}.dbo.{table}'; column does not allow nulls. {(statement is UpdateStatement ? "UPDATE" : "INSERT")} fails.");
            case "23514":
                return new TsqlException(547, 16, $"The {(statement is UpdateStatement ? "UPDATE" : "INSERT")} statement conflicted with the CHECK constraint \"{constraint}\". The conflict occurred in database \"{db}\", table \"dbo.{table}\".");
            case "22003":
                // Always names numeric, whereas SQL Server names the actual target type, such as
                // int.
                return new TsqlException(8115, 16, "Arithmetic overflow error converting expression to data type numeric.");
            case "22012":
                return new TsqlException(8134, 16, "Divide by zero error encountered.");
            case "22P02": case "22007": case "22008":
                return new TsqlException(245, 16, "Conversion failed: " + e.MessageText);
            case "22001":
                return new TsqlException(8152, 16, "String or binary data would be truncated.");
            case "21000":
                return new TsqlException(512, 16, "Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression.");
            case "42P07":
                return new TsqlException(2714, 16, $"There is already an object named '{Regex.Match(e.MessageText, "\"([^\"]+)\"").Groups[1].Value}' in the database.");
            case "42804": case "42846":
                return new TsqlException(206, 16, "Operand type clash: " + e.MessageText);
        }
        // Unmapped states become 50000, the number SQL Server keeps for user RAISERROR messages,
        // carrying PostgreSQL's own text.
        return new TsqlException(50000, 16, e.MessageText);
    }
}
