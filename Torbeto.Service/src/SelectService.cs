/*
 * Builds value/text option lists for select controls from a table name sent by the client.
 * condition maps the name to a case number. Case 5 produces a generated rate list through
 * getSelectValue, and cases 1 to 4, 6 and 7 each load one table. Any other name is looked up among
 * the tables that createDataSet builds from fixed rows and database reads. Every table source ends
 * up with "value" and "text" columns, which createList turns into SelectRow objects; most lists
 * start with a blank row. When loading fails for a request that is not authenticated, the response
 * is redirected to the login page before the error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using LantaVio;
using Torbeto.Domain;
using Torbeto.Repository.MsSql;
using Torbeto.Repository.MsSql.Repositories;

namespace Torbeto.Service
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    [System.Web.Script.Services.GenerateScriptType(typeof(CellAttributes))]
    [System.Web.Script.Services.GenerateScriptType(typeof(CellValue))]
    public class SelectService : System.Web.Services.WebService
    {
        /// <summary>
        /// Option pair used only by the generated rate list; createList copies Text and Value into
        /// a SelectRow.
        /// </summary>
        class SelectValue
        {
            public string Value;

            public string Text;
            
        }

        System.Web.UI.WebControls.SqlDataSource sqlDataSource = new System.Web.UI.WebControls.SqlDataSource();

        RiskRepository riskRepository = new RiskRepository();

        [WebMethod(EnableSession = true)]
        [System.Web.Script.Services.ScriptMethod()]
        public List<SelectRow> getList(string tableName)
        {
            // Remains null only when createList throws, and in that case the method rethrows
            // instead of returning.
            List<SelectRow> selectList = null;

            try 
            {
                // create selectList for select controls
                selectList = createList(tableName);
            
            }
            catch {


                // ReturnUrl is built from ApplicationPath without its leading slash: an
                // application path of "/app" gives "?ReturnUrl=%2fapp%2fDefault.aspx".
                if (HttpContext.Current != null && !HttpContext.Current.Request.IsAuthenticated) HttpContext.Current.Response.Redirect(FormsAuthentication.LoginUrl + String.Format("?ReturnUrl=%2f{0}%2fDefault.aspx", HttpContext.Current.Request.ApplicationPath.Substring(1)));
                throw;
            }


            return selectList;
        }

        // creates select list
        private List<SelectRow> createList(string tableName) 
        {
            List<SelectRow> rows = new List<SelectRow>();
            // getSelectValue returns null for every name except those matching case 5, so all
            // other names go to the table path below.
            List<SelectValue> valueRows = getSelectValue(tableName);
            if (valueRows != null)
            {
                for (int i = 0; i < valueRows.Count; i++)
                {
                    rows.Add(new SelectRow(valueRows[i].Text, valueRows[i].Value));
                }

                return rows;
            }

            DataTable dataTable = getTable(tableName);
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // Columns are read by name, so every table must provide "text" and "value". A
                // DBNull cell becomes an empty string through ToString.
                rows.Add(new SelectRow(dataTable.Rows[i]["text"].ToString(), dataTable.Rows[i]["value"].ToString()));
            }

            return rows;
        }

        private List<SelectValue> getSelectValue(string tableName)
        {
            List<SelectValue> selectValues = null;
            switch (condition(tableName))
            {
                case 5:
                    // The id is the part after the first dot: "SgnLvlGroupsRates.12" gives 12. A
                    // name without a dot throws IndexOutOfRangeException, and a non-numeric part
                    // throws FormatException.
                    selectValues = getSgnLvlGroupsRates(int.Parse(tableName.Split('.')[1]));
                    break;
                default:
                    break;
            }

            return selectValues;
        }

        private System.Data.DataTable getTable(string tableName)
        {
            DataTable dt;
            switch (condition(tableName))
            {
                case 1:

                    dt = getAccounts();
                    break;

                case 2:

                    dt = getDocuments();
                    break;

                case 3:

                    dt = getUsers();
                    break;
                case 4:

                    dt = getStatus();
                    break;

                case 6:
                    dt = getBlnProfit();
                    break;
                case 7:
                    dt = getVPrsEvnConfirmationOptions();
                    break;
                default:
                    DataSet ds = createDataSet();
                    // createDataSet builds all five tables, including database reads, for any name
                    // not caught above. A name matching none of them gives null here, and
                    // createList then throws when it reads Rows.
                    dt = ds.Tables[tableName];
                    break;

            }
            return dt;
        }

        /// <summary>
        /// The checks run in order and the first match wins. The first four ignore case and match
        /// anywhere in the name, so "UserSettings" gives 3, not 4. The SgnLvlGroupsRates check is a
        /// case-sensitive substring match, and the last two need the exact name.
        /// </summary>
        private int condition(string tableName)
        {
            if (tableName.ToLower().IndexOf("accounts") >= 0) return 1;
            if (tableName.ToLower().IndexOf("documents") >= 0) return 2;
            if (tableName.ToLower().IndexOf("users") >= 0) return 3;
            if (tableName.ToLower().IndexOf("settings") >= 0) return 4;
            if (tableName.Contains("SgnLvlGroupsRates")) return 5;
            if (tableName == "BlnProfit") return 6;
            if (tableName == "VPrsEvnConfirmationOptions") return 7;

            return 0;
        }

        private DataSet createDataSet()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(createP1p3p1());
            ds.Tables.Add(createUsers());
            ds.Tables.Add(createYesNo());
            ds.Tables.Add(createRiskLevelTable());
            ds.Tables.Add(createQuestionaryRisksTable());
            return ds;
        }

        private DataTable getAccounts()
        {
            // Each loader returns a copy of the table that DbServer.Main returns, with the same
            // columns and rows.
            var dataCopy = DbServer.Main.GetDataTable(SQLAccounts()).Copy();
            return dataCopy;
        }

        private DataTable getBlnProfit()
        {
            return DbServer.Main.GetDataTable(SQLBlnProfit()).Copy();
        }

        private DataTable getDocuments()
        {
            return DbServer.Main.GetDataTable(SQLDocuments()).Copy();
        }

        DataTable getVPrsEvnConfirmationOptions()
        {
            return DbServer.Main.GetDataTable(SQLPrsEvnConfirmationOptions()).Copy();
        }

        private DataTable getUsers()
        {
            return DbServer.Main.GetDataTable(SQLUsers()).Copy();
        }

        private DataTable getStatus()
        {
            DataTable table = new DataTable();
            // Both columns are strings, so the integer status codes 0, 1 and 2 are stored as "0",
            // "1" and "2". This list has no leading blank row.
            DataColumn column = new DataColumn("value", System.Type.GetType("System.String"));

            table.Columns.Add(column);

            column = new DataColumn("text", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            DataRow row;

            row = table.NewRow();
            row["value"] = 0;
            row["text"] = "Ruošiama naudojimui";
            table.Rows.Add(row);

            row = table.NewRow();
            row["value"] = 1;
            row["text"] = "Paruošta naudojimui";
            table.Rows.Add(row);

            row = table.NewRow();
            row["value"] = 2;
            row["text"] = "Uždaryta";
            table.Rows.Add(row);

            return table;
        }

        private List<SelectValue> getSgnLvlGroupsRates(int id)
        {
            List<SelectValue> rates = new List<SelectValue>();
            // The first option has an empty Value and comes before all the generated rates.
            rates.Add(new SelectValue { Text = "Neskaičiuojamas", Value = "" });

            DataTable values = DbServer.Main.GetDataTable(SQLSgnlvlGroupsRates(id)).Copy();

            foreach (DataRow row in values.Rows)
            {
                // Each rate from the query's "Value" column becomes display text through ToPercent
                // and an option value through ToSql.
                decimal rate = row["Value"].ToDec();
                rates.Add(new SelectValue { Text = rate.ToPercent(), Value = rate.ToSql() });
            }

            return rates;
        }

        private DataTable createRiskLevelTable()
        {
            // Options come from ClassificationRepository entries with the RiskLevel code, using
            // the Id as value and the Description as text.
            var riskLevel = ClassificationRepository.GetAll(Torbeto.Domain.Types.EnumCode.RiskLevel);

            DataTable dataTable = createTable("RiskLevel");
            // Object arrays fill the columns in the order createTable adds them: value, then text.
            dataTable.Rows.Add(new object[] { "", "" });
            foreach (var row in riskLevel)
            {
                dataTable.Rows.Add(new object[] { row.Id.ToString(), row.Description });
            }

            return dataTable;
        }

        private DataTable createQuestionaryRisksTable()
        {
            var questionaryRisks = ClassificationRepository.GetAll(Torbeto.Domain.Types.EnumCode.QuestionaryRisk);
            DataTable dataTable = createTable("QuestionaryRisk");
            dataTable.Rows.Add(new object[] { "", "" });
            foreach (var row in questionaryRisks)
            {
                dataTable.Rows.Add(new object[] { row.Id.ToString(), row.Description });
            }

            return dataTable;
        }

        //creates empty select table with value, text columns 
        private DataTable createTable(string tableName)
        {
            // The table name is what createDataSet's callers look up, and the two string columns
            // match the names createList reads.
            DataTable table = new DataTable(tableName);
            DataColumn column = new DataColumn("value", System.Type.GetType("System.String"));

            table.Columns.Add(column);

            column = new DataColumn("text", System.Type.GetType("System.String"));
            table.Columns.Add(column);

            return table;
        }

        private DataTable createYesNo()
        {
            DataTable yesNo = new DataTable("yesNo");
            DataColumn column = new DataColumn("value", System.Type.GetType("System.String"));

            yesNo.Columns.Add(column);

            column = new DataColumn("text", System.Type.GetType("System.String"));
            yesNo.Columns.Add(column);

            DataRow row;

            row = yesNo.NewRow();
            row.BeginEdit();
            row["value"] = "";
            row["text"] = "";
            row.EndEdit();
            yesNo.Rows.Add(row);

            row = yesNo.NewRow();
            row.BeginEdit();
            row["value"] = "True";
            row["text"] = "Taip";
            row.EndEdit();
            yesNo.Rows.Add(row);

            row = yesNo.NewRow();
            row.BeginEdit();
            row["value"] = "False";
            row["text"] = "Ne";
            row.EndEdit();
            yesNo.Rows.Add(row);
            return yesNo;
        }

        private DataTable createUsers()
        {
            // Unlike SQLUsers, this query adds no blank row and builds the text from the first and
            // last name columns.
            string select = @"select id as value, frsName + ' ' + lstName as text from users";

            DataTable table = DbServer.Main.GetDataTable(select).Copy();
            // Renamed so that the table can be found by name once it is in the dataset.
            table.TableName = "users";
            return table;
        }


        //creates P1P3P1 - value, text table
        private DataTable createP1p3p1()
        {
            // Named "CstBsnInfo", the same as SelectTables.CstBsnInfo. A blank row is followed by
            // the values -1, 0 and 1.
            DataTable P1P3BsnInfo = createTable("CstBsnInfo");
            DataRow row = P1P3BsnInfo.NewRow();
            row.BeginEdit();
            row["value"] = "";
            row["text"] = "";
            row.EndEdit();
            P1P3BsnInfo.Rows.Add(row);

            row = P1P3BsnInfo.NewRow();
            row.BeginEdit();
            row["value"] = "-1";
            row["text"] = "Veikia neigiamai";
            row.EndEdit();
            P1P3BsnInfo.Rows.Add(row);

            row = P1P3BsnInfo.NewRow();
            row.BeginEdit();
            row["value"] = "0";
            row["text"] = "Neturi įtakos";
            row.EndEdit();
            P1P3BsnInfo.Rows.Add(row);

            row = P1P3BsnInfo.NewRow();
            row.BeginEdit();
            row["value"] = "1";
            row["text"] = "Veikia teigiamai";
            row.EndEdit();
            P1P3BsnInfo.Rows.Add(row);

            return P1P3BsnInfo;

        }

        private string SQLUsers()
        {
            // The order by applies to the whole union, so the blank row is sorted by text together
            // with the users.
            return @"
            select '' value, '' text

            union all

            select convert(varchar(max), Id), FllName
            from Users
            order by text
        ";
        }

        private string SQLDocuments()
        {
            // The Sort column exists only for ordering, and createList never reads it. Only
            // documents with [Group] 0 are listed, with DocCode and Description joined as the
            // text.
            return @"
                select '' value, '' text, '' Sort
                union all
                select convert(varchar(max), Id), DocCode + ' - ' + Description, Sort
                from vwAllDocuments
                where [Group] = 0
                order by Sort
            ";
        }

        private string SQLPrsEvnConfirmationOptions()
        {
            // There is no order by, so rows come in whatever order the server returns. The Id is
            // repeated as the Sort column.
            return @"
                select '' value, '' text, '' Sort

                union all
                select convert(varchar(max), Id), Name, Id Sort
                from vwPrsEvnConfirmationOptions
               
            ";
        }

        private string SQLAccounts()
        {
            // Lists only non-accumulative accounts, with the number and name as text, ordered by
            // the full code from vwAccountsTree after a leading blank row.
            return @"
                with FullCode(Id, FllCode) as
                (
                    select Id, FllCode
                    from vwAccountsTree
                    where vwAccountsTree.Id = Id
                )
                select '' value, '' text, '' FllCode

                union all

                select convert(varchar(max), T1.Id), T1.No + ' - ' + T1.Name, T2.FllCode
                from Accounts T1
                    join FullCode T2 on T2.Id = T1.Id
                where (T1.Accumulative = 0)
                order by FllCode
            ";
        }

        private string SQLBlnProfit()
        {
            // A recursive CTE walks BlnProfit from the root rows (ParentId null) down through
            // their children. When CodeType is 0, a child's Code is the parent's code plus a dot
            // and its own; otherwise it is its own code. Sort is a path that starts with Type and
            // adds one segment per level, joined by '$'. Each segment is 1000 + No*10, or 1001 +
            // No*10 when SortType is not 0. SortTmp always uses the 1000 form for the children's
            // path. Example: a root with Type 1, No 2 and SortType 0 gives "1$1020", and its child
            // with No 3 gives "1$1020$1030".
            return @"
                with BlnProfitTree(Id, ParentId, SgnLvlGroupId, [Level], Code, Sort, SortTmp)
				as
				(
					select Id, ParentId, SgnLvlGroupId, 0, convert(nvarchar(20), Code), 
						case BlnProfit.SortType when 0 then convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
													else convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1001 + No * 10)) end, 
						convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
					from BlnProfit
					where ParentId is null
					
					union all
						
					select T1.Id, T1.ParentId, T1.SgnLvlGroupId, T2.[Level] + 1, 
						case T1.CodeType when 0 then convert(nvarchar(20), T2.Code + '.' + T1.Code) else T1.Code end,
						case T1.SortType when 0 then convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
												else convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1001 + No * 10)) end,
					convert(nvarchar(100), T2.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
					from BlnProfit T1
						join BlnProfitTree T2 on T1.ParentId = T2.Id
				)
				select '' value, '' text, '' Sort
				union all
				select convert(varchar(max), T1.Id), T1.Code + ' - ' + T2.Name FllName, T1.Sort
				from BlnProfitTree T1
					join BlnProfit T2 on T2.Id = T1.Id
				order by Sort
            ";
        }

        private string SQLSgnlvlGroupsRates(int id)
        {
            // Generates rates from the group's MinRate up to MaxRate in steps of RtIncrement. For
            // example, min 0.5, max 1 and increment 0.25 give 0.5, 0.75 and 1. The id is formatted
            // into the text as an integer. Recursive CTEs stop with an error past SQL Server's
            // default limit of 100 recursion levels, so ranges that need more than 101 values
            // fail.
            return string.Format(@"
                    declare @Min dtPercent, @Max dtPercent, @Inc dtPercent

                    select @Min = MinRate, @Max = MaxRate, @Inc = RtIncrement
                    from SgnLvlGroups
                    where Id = {0};

                    with R (V) as
                    (
                        select convert(numeric(12, 4), @Min)

                        union all

                        select convert(numeric(12, 4), V + @Inc)
                        from R
                        where V + @Inc <= @Max
                    )
                    select V Value
                    from R
                ", id);
        }

    }
}
