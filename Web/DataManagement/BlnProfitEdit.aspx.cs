/*
 * Edits one BlnProfit row, either a new one or the one named by the id query value, through a form
 * whose parent and group lists get their SQL on every request. On first load an existing row is
 * read into the controls. On submit every required field is checked, and an existing row is also
 * checked against the fixed-line query. Only then is an insert or update statement built and run,
 * and the page returns to the list. The page-level id string is the shared state that decides
 * insert versus update, and every numeric input reaches SQL through SqlNumber.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;
using Torbeto.Domain;

public partial class DataManagement_BlnProfitEdit : DtMngPage
{
    /// <summary>
    /// Empty means a new record; Page_Load sets it from the query string on every request, so
    /// SubmitClicked sees the same value on postback because Page_Load runs before the click
    /// handlers.
    /// </summary>
    string id = "";

    #region Methods

    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtCode.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        // The list SQL is assigned on every request, not only on first load, so it is already in
        // place whenever the lists are bound later.
        dtSrcParent.SetSql(SQLParent());
        dtSrcSgnLvlGroups.SetSql(SQLSqnLvlGroups());

        // An id key that is present but empty leaves id empty, so the form behaves as for a new
        // record and a submit inserts.
        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            // Filling only on the first request keeps the values the user typed from being
            // replaced by the stored ones on postback.
            if (!IsPostBack)
            {
                FillFormWithData();
            }
        }
    }

    // Forma -> duomenys
    protected void FillFormWithData()
    {
        if (id == "") return;

        // When no row comes back the controls keep their defaults, yet a later submit still takes
        // the update path because id is not empty.
        DataTable tbl = DbServer.Main.GetDataTable(SQLMain(id));

        if (tbl.Rows.Count > 0)
        {
            ddlParentId.SelectedValue = tbl.Rows[0]["ParentId"].ToString();
            txtCode.Text = tbl.Rows[0]["Code"].ToString();
            txtNo.Text = tbl.Rows[0]["No"].ToString();
            txtDescription.Text = tbl.Rows[0]["Name"].ToString();
            ddlType.SelectedValue = tbl.Rows[0]["Type"].ToString();
            // Bit columns are shown as the dropdown values "1" and "0", the same values SQLUpdate
            // writes back for these two fields.
            ddlCodeType.SelectedValue = ((bool)tbl.Rows[0]["CodeType"]) ? "1" : "0";
            ddlSortType.SelectedValue = ((bool)tbl.Rows[0]["SortType"]) ? "1" : "0";
            cbDebit.Checked = ((bool)tbl.Rows[0]["Debit"]);
            cbGroup.Checked = ((bool)tbl.Rows[0]["Accumulative"]);
            cbAdtPrgSmrGroup.Checked = ((bool)tbl.Rows[0]["AdtPrgSmrGroup"]);
            ddlSgnLvlGroups.SelectedValue = tbl.Rows[0]["SgnLvlGroupId"].ToString();
        }
    }

    // Išsaugoti
    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            // Each check below runs regardless of the earlier ones, and any failure sets erFound.
            // Because ShowMessage overwrites the label, only the last failing check in this order
            // is shown, so a missing code is the one reported when several fields are empty.
            bool erFound = false;

            if (ddlSortType.SelectedValue == "")
            {
                erFound = ShowMessage("Nenurodytas subeilučių vieta.");
            }

            if (ddlCodeType.SelectedValue == "")
            {
                erFound = ShowMessage("Nenurodytas kodo tipas.");
            }

            if (ddlType.SelectedValue == "")
            {
                erFound = ShowMessage("Nenurodytas tipas.");
            }

            if (txtDescription.Text == "")
            {
                erFound = ShowMessage("Nenurodytas pavadinimas.");
            }

            if (txtNo.Text == "")
            {
                erFound = ShowMessage("Nenurodytas numeris.");
            }

            if (txtCode.Text == "")
            {
                erFound = ShowMessage("Nenurodytas kodas.");
            }

            // The fixed-line check applies only when id yields a number, which happens when an
            // existing record is being edited.
            int? Id = id.ToInt();

            if (Id.HasValue && IsChangedImutableBlnLine(Id.Value, txtCode.Text, ddlType.SelectedValue.ToInt(), ddlParentId.SelectedValue.ToInt()))
            {
                erFound = ShowMessage("Finansinių ataskaitų eilutė yra fiksuota. Kodo ir pagrindo keitimas draudžiamas.");
            }

            if (!erFound)
            {
                // Empty id inserts a new row, otherwise the row with that id is updated; the three
                // checkboxes are passed as the literals 1 and 0.
                if (id == "")
                {
                    DbServer.Main.Execute(SQLInsert(ddlParentId.SelectedValue, txtCode.Text, txtNo.Text, txtDescription.Text, ddlType.SelectedValue,
                        ddlCodeType.SelectedValue, ddlSortType.SelectedValue, cbDebit.Checked ? "1" : "0", cbGroup.Checked ? "1" : "0", cbAdtPrgSmrGroup.Checked ? "1" : "0",
                        ddlSgnLvlGroups.SelectedValue));
                }
                else
                {
                    DbServer.Main.Execute(SQLUpdate(id, ddlParentId.SelectedValue, txtCode.Text, txtNo.Text, txtDescription.Text, ddlType.SelectedValue,
                        ddlCodeType.SelectedValue, ddlSortType.SelectedValue, cbDebit.Checked ? "1" : "0", cbGroup.Checked ? "1" : "0", cbAdtPrgSmrGroup.Checked ? "1" : "0",
                        ddlSgnLvlGroups.SelectedValue));
                }

                // The redirect runs only after a successful save; an exception from building or
                // running the SQL goes to the catch block and is shown in the error label instead.
                Page.Response.Redirect("BlnProfitView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }
    
    // Atšaukti
    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("BlnProfitView.aspx");
    }

    // Ar nėra koreguojamas imutable kodas
    public bool IsChangedImutableBlnLine(int id, string code, int? type, int? parentId)
    {
        // Returns true when the row is one of the fixed lines and the submitted values would
        // change it. A fixed line may only keep no parent and its stored type, and in that case
        // the result is whether the code differs. Example: stored Code "A", Type 1; submitting no
        // parent, type 1 and code "A" gives false, code "B" gives true, and any parent or type 2
        // gives true. A row the query does not return gives false.
        DataRow drImutableBlnLine = DbServer.Main.GetDataRow(SqlGetImutableBlnLine(id));

        if (drImutableBlnLine != null)
        {
            int? imutableType = drImutableBlnLine["Type"].ToInt();
            string imutableCode = drImutableBlnLine["Code"].ToString();

            if (!parentId.HasValue && imutableType == type)
            {
                return code != imutableCode;
            }

            return true;
        }

        return false;
    }

    #endregion

    #region Metodai

    // Išvedamas pranešimas
    private bool ShowMessage(string msg)
    {
        // Returns true so each validation can set the error flag and the message in one
        // assignment.
        myErrMsg.Text = msg;

        return true;
    }

    // Skaitinė reikšmė SQL sakiniui
    private static string SqlNumber(string value)
    {
        // Turns user text into a SQL numeric literal using the invariant culture, or into the
        // literal null when it does not parse. Examples: "12" gives 12, "1.5" gives 1.5 and "1e3"
        // gives 1000, while "", "1,5" or "abc" give null.
        decimal number;
        return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
            ? number.ToString(CultureInfo.InvariantCulture) : "null";
    }

    #endregion

    #region SQL

    // Imutable finansinių ataskaitų kodai
    private string SqlGetImutableBlnLine(int id)
    {
        // Returns the row for id when it is a fixed line. That is either a root row whose code
        // appears in vwBlnProfitCalcTree under a parent code whose row has the same Type, or the
        // row with the hard-coded code and type. Both branches filter on the same id, and union
        // all keeps duplicates, so a row meeting both conditions comes back twice.
        return DomainHelpers.Arguments(@"
    select T2.Id, T1.Id ParentId, T2.Code, T2.Type
	from vwBlnProfitCalcTree T0 
		join BlnProfit T1 on T0.ParentCode = T1.Code  
		join BlnProfit T2 on T0.Code = T2.Code
	where T1.Type = T2.Type
		and T2.ParentId is null
		and T2.Id = {0}
    union all
    select Id, ParentId, Code, Type
    from BlnProfit
    where Code = 'XIII' and Type = 2
        and Id = {0}
", id.ToSql());
    }

    // Įrašo informacija
    string SQLMain(string id)
    {
        // The id passes through SqlNumber, so a value that is not a number yields "where Id =
        // null", which matches no row.
        return string.Format(@"
                    select Id, ParentId, Code, No, Name, Type, CodeType, SortType, Debit, Accumulative, AdtPrgSmrGroup, SgnLvlGroupId
                    from BlnProfit
                    where Id = {0}
                ", SqlNumber(id));
    }

    // Tėviniai 
    string SQLParent()
    {
        // Builds the parent list by walking the tree recursively from the root rows. The shown
        // code is the parent's code, then ".", then the row's own code when CodeType is 0;
        // otherwise it is the own code alone. Sort keys join Type and 1000 + No * 10 with "$". A
        // SortType other than 0 adds 1 to the row's own last part but not to the SortTmp prefix
        // its children inherit, so the row sorts after its children. Example: a child with No 2
        // gets 1$1030$1021, while its children start with 1$1030$1020$ and come first.
        return @"
                with BlnProfitTmp(Id, ParentId, [Level], Code, Sort, SortTmp)
                as
                (
                    select Id, ParentId, 0, convert(nvarchar(20), Code), 
                        case BlnProfit.SortType when 0 then convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
					                                else convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1001 + No * 10)) end, 
                        convert(nvarchar(100), convert(nvarchar(100), Type) + '$' + convert(nvarchar(100), 1000 + No * 10))
                    from BlnProfit
                    where ParentId is null
                	
                    union all
                		
                    select BlnProfit.Id, BlnProfit.ParentId, BlnProfitTmp.[Level] + 1, 
                    case BlnProfit.CodeType when 0 then convert(nvarchar(20), BlnProfitTmp.Code + '.' + BlnProfit.Code) else BlnProfit.Code end,
                    case BlnProfit.SortType when 0 then convert(nvarchar(100), BlnProfitTmp.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
					                                else convert(nvarchar(100), BlnProfitTmp.SortTmp + '$' + convert(nvarchar(100), 1001 + No * 10)) end,
                    convert(nvarchar(100), BlnProfitTmp.SortTmp + '$' + convert(nvarchar(100), 1000 + No * 10))
                    from BlnProfit inner join BlnProfitTmp on BlnProfit.ParentId = BlnProfitTmp.Id
                )
                select '' value, '' text, '' Sort

                union all

                select convert(varchar(max), BlnPrf1.Id), BlnProfitTmp.Code + ' - ' +  + left(BlnPrf1.Name, 60) + case when len(BlnPrf1.Name) > 60 then '...' else '' end, Sort
                from BlnProfitTmp 
                    inner join BlnProfit BlnPrf1 on BlnProfitTmp.Id = BlnPrf1.Id
                    left join BlnProfit BlnPrf2 on BlnPrf1.ParentId = BlnPrf2.Id
                order by Sort
            ";
    }

    /// <summary>
    /// Group list ordered by No, headed by a blank entry with No 0, so it comes before groups
    /// numbered above zero. Ids are converted to text to match the type of the blank value.
    /// </summary>
    string SQLSqnLvlGroups()
    {
        return @"
                select '' value, '' text, 0 No

                union all

                select convert(varchar(max), Id), Description, No
                from SgnLvlGroups
                order by No
            ";
    }

    // Įrašymas
    string SQLInsert(string parentId, string code, string no, string name, string type, 
        string codeType, string sortType, string debit, string accumulative, string adtPrgSmrGroup, string sgnLvlGroupId)
    {
        // Text fields are quoted with their single quotes doubled, numeric fields go through
        // SqlNumber, and the three flags are inserted as given because the caller passes only 1 or
        // 0. An empty parent or group selection becomes null.
        return string.Format(@"
                    insert into BlnProfit (ParentId, Code, No, Name, Type, CodeType, SortType, Debit, Accumulative, AdtPrgSmrGroup, SgnLvlGroupId)
                    values ({0}, '{1}', {2}, '{3}', {4}, {5}, {6}, {7}, {8}, {9}, {10})
                ",
                SqlNumber(parentId), code.Replace("'", "''"), SqlNumber(no), name.Replace("'", "''"), SqlNumber(type),
                SqlNumber(codeType), SqlNumber(sortType),
                debit, accumulative, adtPrgSmrGroup, SqlNumber(sgnLvlGroupId));
    }

    // Atnaujinimas
    string SQLUpdate(string id, string parentId, string code, string no, string name, string type, 
        string codeType, string sortType, string debit, string accumulative, string adtPrgSmrGroup, string sgnLvlGroupId)
    {
        // Values are handled as in SQLInsert, with the id, also passed through SqlNumber, filling
        // the last placeholder {11} in the where clause.
        return string.Format(@"
                    update BlnProfit
                    set ParentId = {0}, 
	                    Code = '{1}', 
	                    [No] = {2}, 
	                    [Name] = '{3}', 
	                    Type = {4}, 
	                    CodeType = {5}, 
	                    SortType = {6}, 
	                    Debit = {7}, 
	                    Accumulative = {8},
	                    AdtPrgSmrGroup = {9},
	                    SgnLvlGroupId = {10}
                    where Id = {11}
                ",
                SqlNumber(parentId), code.Replace("'", "''"), SqlNumber(no), name.Replace("'", "''"), SqlNumber(type),
                SqlNumber(codeType), SqlNumber(sortType),
                debit, accumulative, adtPrgSmrGroup, SqlNumber(sgnLvlGroupId), SqlNumber(id));
    }

    #endregion

    #endregion

}
