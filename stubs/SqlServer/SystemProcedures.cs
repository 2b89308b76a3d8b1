// SQL Server stand-in: the system procedures the project calls.
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn;

public static class SystemProcedures
{
    public static bool TryRun(Session s, string name, List<ExecuteParameter> args, out object result)
    {
        result = 0;
        string Arg(int i) => i < args.Count ? Text(s, args[i]) : null;
        switch (name.ToLowerInvariant())
        {
            case "sp_executesql":
            {
                string sql = Arg(0);
                var parameters = new List<RpcParameter>();
                if (args.Count > 1)
                {
                    var declared = Declarations(Arg(1));
                    for (int i = 2; i < args.Count; i++)
                    {
                        var a = args[i];
                        var d = a.Variable != null ? declared.First(x => x.name.Equals(a.Variable.Name, StringComparison.OrdinalIgnoreCase)) : declared[i - 2];
                        parameters.Add(new RpcParameter { Name = d.name, SqlType = d.type, Value = s.Evaluate(a.ParameterValue, d.type) });
                    }
                }
                // OUTPUT markers are stripped from the declarations, and the nested scope is
                // dropped afterwards, so OUTPUT arguments are never written back to the caller,
                // unlike SQL Server's sp_executesql.
                s.RunNested(sql, parameters);
                return true;
            }
            case "sp_password":
            {
                string old = Arg(0), password = Arg(1), login = Arg(2) ?? s.Login;
                if (s.Server.Catalog.LoginName(login) == null)
                    throw new TsqlException(15151, 16, $"Cannot alter the login '{login}', because it does not exist or you do not have permission.");
                if (old != null && !s.Server.Catalog.CheckLogin(login, old))
                    throw new TsqlException(15211, 16, "Old (current) password incorrect for user. The password was not changed.");
                s.Server.Catalog.SetPassword(login, password ?? "");
                return true;
            }
            case "sp_addlinkedserver": s.Server.Catalog.AddLinkedServer(s, Arg(0)); return true;
            case "sp_addlinkedsrvlogin": s.Server.Catalog.AddLinkedLogin(s, Arg(0), Arg(2), Arg(3), Arg(4)); return true;
            case "sp_dropserver": s.Server.Catalog.DropLinkedServer(s, Arg(0)); return true;
            // These procedures return success here without doing anything, whereas SQL Server
            // changes role membership, database access, logins, configuration or server options.
            case "sp_addrolemember": case "sp_droprolemember": case "sp_addsrvrolemember": case "sp_dropsrvrolemember":
            case "sp_grantdbaccess": case "sp_defaultdb": case "sp_configure": case "sp_serveroption":
                return true;
        }
        return false;
    }

    static string Text(Session s, ExecuteParameter p)
    {
        if (p.ParameterValue is IdentifierLiteral id) return id.Value;
        object v = s.Evaluate(p.ParameterValue, null);
        return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    /// <summary>The parameter list of sp_executesql: "@a int, @b nvarchar(10) OUTPUT".</summary>
    public static List<(string name, string type)> Declarations(string text)
    {
        var list = new List<(string, string)>();
        if (string.IsNullOrWhiteSpace(text)) return list;
        var parser = new TSql160Parser(true);
        var script = (TSqlScript)parser.Parse(new StringReader("declare " + System.Text.RegularExpressions.Regex.Replace(text, @"\s+(output|out)\b", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase)), out var errors);
        if (errors.Count > 0) throw new TsqlException(102, 15, "Incorrect syntax in the parameter list of sp_executesql.");
        foreach (var d in ((DeclareVariableStatement)script.Batches[0].Statements[0]).Declarations)
        {
            string type = d.DataType.Name.BaseIdentifier.Value;
            if (d.DataType is ParameterizedDataTypeReference p && p.Parameters.Count > 0) type += "(" + string.Join(",", p.Parameters.Select(x => x.Value)) + ")";
            list.Add((d.VariableName.Value, type));
        }
        return list;
    }
}
