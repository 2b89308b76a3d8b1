/*
 * Script-callable web service that returns up to 20 change-log entries for one table, column and
 * row, newest first, each with the user's full name. Log carries each result. Its Date and Time
 * properties format the same timestamp with the current culture's short date and short time
 * patterns, and setting either one parses the whole value.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using LantaVio;
using Torbeto.Domain;

public class Log {
    public DateTime dateTime;
    public string userName;
    public string value;

    public string Date {
        get { return string.Format("{0:d}", dateTime); }
        set { dateTime = Convert.ToDateTime(value); }
    }

    public string Time {
        get { return string.Format("{0:t}", dateTime); }
        set { dateTime = Convert.ToDateTime(value); }
    }
}

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
[System.Web.Script.Services.GenerateScriptType(typeof(Log))]
[System.Web.Script.Services.ScriptService]
public class LogService : System.Web.Services.WebService {
    [WebMethod(EnableSession = true)]
    [System.Web.Script.Services.ScriptMethod]
    public Log[] getLog(string tableId, string columnId, int rowId){
        // Square brackets are stripped so that bracketed names such as "[Accounts]" are compared
        // without their brackets.
        if (tableId.Contains("[")) {
            tableId = tableId.Replace("[", "");
            tableId = tableId.Replace("]", "");
        }
        if (columnId.Contains("[")) {
            columnId = columnId.Replace("[", "");
            columnId = columnId.Replace("]", "");
        }
        string sql = DomainHelpers.Args(@"            
                select top 20 l.DtTime Date, u.FllName Username,
	                case
		                when l.Value is null then ''
		                else l.Value
	                end Value
                from Log l, Users u
                where l.TableId = {0}
                    and l.ColumnId = {1}
                    and l.RowId = {2}
                    and u.id = l.UserId
                order by DtTime desc
            ", tableId.ToSql(), columnId.ToSql(), rowId.ToSql());

        // Columns are read by position as date, user name and value. The SQL turns a null Value
        // into '', so the string cast holds.
        return DbServer.Main.GetDataTable(sql).AsEnumerable().Select(x => new Log
        {
            dateTime = (DateTime)x[0],
            userName = (string)x[1],
            value = (string)x[2],
        }).ToArray();
    }
}
