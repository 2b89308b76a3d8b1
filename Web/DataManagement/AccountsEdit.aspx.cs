/*
 * Edits one row of the Accounts table. With an id in the query string, the page loads that row
 * into the form and updates it; without one, it inserts a new row. Page_Load sets the SQL of the
 * five lookup data sources on every request, and on the first request for an existing row
 * FillFormWithData copies the row into the controls. SubmitClicked checks the three text fields,
 * then Insert or Update turns control values into SQL literals through SqlValue and EscapeSql,
 * runs the statements built by the SQL* methods and redirects to AccountsView.aspx. Group rows
 * (Accumulative) store null in the five attribute columns, and Update also passes the selected
 * values and per-attribute flags to spAccountChildsUpd.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Torbeto.Domain;
using LantaVio;
using LantaVio.Extenders;

public partial class AccountsEdit : DtMngPage
{
    /// <summary>
    /// Row id taken from the query string. It stays empty when a new account is being created, and
    /// that empty value is what makes SubmitClicked choose Insert over Update.
    /// </summary>
    private string id = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtCode.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        // Runs on every request, postbacks included, so the drop-down data sources always carry
        // their SQL before any binding.
        BindDropDownLists();

        // The checkboxes for updating child accounts start hidden on every request. Only
        // FillFormWithData, on the first load of a group row, shows them, so any later postback
        // hides them again.
        cbUpdAdtFields.Visible = cbUpdAnAnlDtType.Visible = cbUpdBlnProfit.Visible = cbUpdCrossable.Visible =
                                         cbUpdDebit.Visible = cbUpdSgnDstEvaluations.Visible = false;

        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];

            // Filling only on the first request keeps values the user typed before a postback from
            // being overwritten by the stored row.
            if (!IsPostBack) FillFormWithData();
        }
    }

    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));

            if (dt.Rows.Count > 0)
            {
                // DBNull.ToString() gives an empty string. That matches the blank first item every
                // lookup query adds, so a null foreign key shows as no selection.
                ddlParent.SelectedValue = dt.Rows[0]["ParentId"].ToString();
                txtCode.Text = dt.Rows[0]["Code"].ToString();
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtDescription.Text = dt.Rows[0]["Name"].ToString();
                // Accumulative and Debit are cast straight to bool, so these columns must hold a
                // value. Crossable below treats null as unchecked.
                cbGroup.Checked = (bool)dt.Rows[0]["Accumulative"];
                cbDebit.Checked = (bool)dt.Rows[0]["Debit"];
                cbCrossable.Checked = !(dt.Rows[0]["Crossable"] is DBNull) && (bool)dt.Rows[0]["Crossable"];
                ddlAcnAnlDtType.SelectedValue = dt.Rows[0]["AccAnlDtTypeId"] is DBNull ? "" :
                                                    dt.Rows[0]["AccAnlDtTypeId"].ToString();
                ddlSgnDstEvaluations.SelectedValue = dt.Rows[0]["SgnDstEvaluationId"].ToString();
                ddlAdtFields.SelectedValue = dt.Rows[0]["AdtFieldId"].ToString();
                ddlBlnProfit.SelectedValue = dt.Rows[0]["BlnProfitId"].ToString();

                // Only group rows show the checkboxes that choose which values Update passes on
                // for child accounts.
                if (cbGroup.Checked)
                {
                    cbUpdAdtFields.Visible = cbUpdAnAnlDtType.Visible = cbUpdBlnProfit.Visible = cbUpdCrossable.Visible =
                                         cbUpdDebit.Visible = cbUpdSgnDstEvaluations.Visible = true;

                }

                // Once a row exists, the user can no longer change whether it is a group.
                cbGroup.Enabled = false;
            }
        }
    }

    protected void BindDropDownLists()
    {
        dtSrcAdtFields.SetSql(SQLAdtFields());
        dtSrcAcnAnlDtTypes.SetSql(SQLAcnAnlDtTypes());
        dtSrcBlnProfit.SetSql(SQLBlnProfit());
        dtSrcParent.SetSql(SQLParent());
        dtSrcSgnDstEvaluations.SetSql(SQLSgnDstEvaluations());
    }

    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            SqlDataSource dt = new SqlDataSource();
            bool isError = false;

            // The else-if chain reports only the first missing field. ShowMessage always returns
            // true, so one call both shows the text and sets isError.
            if (txtCode.Text == "") isError = ShowMessage("Nenurodytas kodas.");
            else if (txtNo.Text == "") isError = ShowMessage("Nenurodytas numeris.");
            else if (txtDescription.Text == "") isError = ShowMessage("Nenurodytas pavadinimas.");
            
            if (!isError)
            {
                if (id == "") Insert();
                else Update(id);

                // The redirect happens only after the write has returned. An exception from Insert
                // or Update skips it and reaches the catch, which leaves the message on this page.
                Page.Response.Redirect("AccountsView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }

    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("AccountsView.aspx");
    }

    protected void cbGroup_CheckedChanged(object sender, EventArgs e)
    {
        // Group accounts carry no attribute values, so their inputs are disabled while the box is
        // checked and enabled again when it is cleared.
        if ((sender as CheckBox).Checked)
        {
            ddlAcnAnlDtType.Enabled = cbCrossable.Enabled = ddlSgnDstEvaluations.Enabled = ddlAdtFields.Enabled = 
                ddlBlnProfit.Enabled = false;
        }
        else
        {
            ddlAcnAnlDtType.Enabled = cbCrossable.Enabled = ddlSgnDstEvaluations.Enabled = ddlAdtFields.Enabled = 
                ddlBlnProfit.Enabled = true;
        }
    }

    protected void Insert()
    {
        try
        {               
            string parentId = SqlValue(ddlParent.SelectedValue);
            string code = txtCode.Text;
            string no = txtNo.Text;
            string name = txtDescription.Text;
            // Bit columns are written as the bare literals 1 or 0.
            string accumulative = cbGroup.Checked ? "1" : "0";
            string debit = cbDebit.Checked ? "1" : "0";
            string acnAnlDtTypeId = "";
            string crossable = "";
            string sgnDstEvaluationId = "";
            string adtFieldId = "";
            string blnProfitId = "";

            // A leaf row takes each attribute from its control, where a blank drop-down becomes
            // null and a chosen id 5 becomes '5'. A group row gets null in all five.
            if (accumulative == "0")
            {
                acnAnlDtTypeId = SqlValue(ddlAcnAnlDtType.SelectedValue);
                crossable = cbCrossable.Checked ? "1" : "0";
                sgnDstEvaluationId = SqlValue(ddlSgnDstEvaluations.SelectedValue);
                adtFieldId = SqlValue(ddlAdtFields.SelectedValue);
                blnProfitId = SqlValue(ddlBlnProfit.SelectedValue); 
            }
            else
            {
                blnProfitId = adtFieldId = sgnDstEvaluationId = crossable = acnAnlDtTypeId = "null";
            }

            DbServer.Main.Execute(SQLInsert(parentId, code, no, name, accumulative, debit, acnAnlDtTypeId,
                                                     crossable, sgnDstEvaluationId, adtFieldId, blnProfitId));
        }
        catch (Exception ex)
        {
            // Only the message survives in the new exception, and SubmitClicked shows that
            // message.
            throw new Exception(ex.Message);
        }
    }

    protected void Update(string id)
    {
        try
        {
            // Builds the same literals as Insert, so the row update and the insert follow the same
            // null rules.
            string parentId = SqlValue(ddlParent.SelectedValue);
            string code = txtCode.Text;
            string no = txtNo.Text;
            string name = txtDescription.Text;
            string accumulative = cbGroup.Checked ? "1" : "0";
            string debit = cbDebit.Checked ? "1" : "0";
            string acnAnlDtTypeId = "";
            string crossable = "";
            string sgnDstEvaluationId = "";
            string adtFieldId = "";
            string blnProfitId = "";

            if (accumulative == "0")
            {
                acnAnlDtTypeId = SqlValue(ddlAcnAnlDtType.SelectedValue);
                crossable = cbCrossable.Checked ? "1" : "0";
                sgnDstEvaluationId = SqlValue(ddlSgnDstEvaluations.SelectedValue);
                adtFieldId = SqlValue(ddlAdtFields.SelectedValue);
                blnProfitId = SqlValue(ddlBlnProfit.SelectedValue); 
            }
            else
            {
                blnProfitId = adtFieldId = sgnDstEvaluationId = crossable = acnAnlDtTypeId = "null";
            }

            // The first statement rewrites this row's own columns.
            DbServer.Main.Execute(SQLUpdate(parentId, code, no, name, accumulative, debit, acnAnlDtTypeId,
                                                 crossable, sgnDstEvaluationId, adtFieldId, blnProfitId, id));

            // The attribute values are read again from the controls without the group check. As a
            // result, the procedure call below gets the selected values even for a group row whose
            // own columns were just set to null.
            acnAnlDtTypeId = SqlValue(ddlAcnAnlDtType.SelectedValue);
            crossable = cbCrossable.Checked ? "1" : "0";
            sgnDstEvaluationId = SqlValue(ddlSgnDstEvaluations.SelectedValue);
            adtFieldId = SqlValue(ddlAdtFields.SelectedValue);
            blnProfitId = SqlValue(ddlBlnProfit.SelectedValue);

            // Each flag is 1 when its checkbox is checked. These checkboxes are visible only on
            // the first load of a group row, as set in Page_Load and FillFormWithData.
            string updDebit = cbUpdDebit.Checked ? "1" : "0";
            string updAcnAnlDtType = cbUpdAnAnlDtType.Checked ? "1" : "0";
            string updCrossable = cbUpdCrossable.Checked ? "1" : "0";
            string updSgnDstEvaluationId = cbUpdSgnDstEvaluations.Checked ? "1" : "0";
            string updAdtFields = cbUpdAdtFields.Checked ? "1" : "0";
            string updBlnProfit = cbUpdBlnProfit.Checked ? "1" : "0";

            // Runs second, after the row's own update statement has executed.
            DbServer.Main.Execute(SQLUpdateGroups(id, parentId, debit, acnAnlDtTypeId, crossable, sgnDstEvaluationId,
                                                           adtFieldId, blnProfitId, updDebit, updAcnAnlDtType, updCrossable,
                                                           updSgnDstEvaluationId, updAdtFields, updBlnProfit));
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message);
        }
    }

    /// <summary>
    /// Returns true so callers can assign its result to an error flag in one expression.
    /// </summary>
    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;
        return true;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL string, e.g. it's becomes
    /// it''s; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns a complete SQL literal. Null or empty gives the unquoted word null; anything else is
    /// escaped and wrapped in quotes, e.g. 42 becomes '42'.
    /// </summary>
    private static string SqlValue(string value)
    {
        return string.IsNullOrEmpty(value) ? "null" : "'" + EscapeSql(value) + "'";
    }

    /// <summary>
    /// Reads the single row the form edits; the id is escaped and placed inside quotes.
    /// </summary>
    private string SQLMain(string id)
    {
        return string.Format(@"
                    select Id, ParentId, Code, No, Name Name, Accumulative, Debit, AccAnlDtTypeId, Crossable, SgnDstEvaluationId,
						AdtFieldId, BlnProfitId
                    from Accounts
                    where Id = '{0}'
                ", EscapeSql(id));
    }

    /// <summary>
    /// Recursive query that builds each BlnProfit item's display code down the tree. A child with
    /// CodeType 0 puts its parent's code in front, so parent 2 and child 5 give 2.5, while any
    /// other CodeType keeps only its own code. Names come from vwAllBlnProfit, cut to 60 characters
    /// with '...' added, and the list is ordered by that view's Sort. The leading blank row is the
    /// no-selection choice.
    /// </summary>
    private string SQLBlnProfit()
    {
        return @"
                with BlnProfitTmp(Id, ParentId, [Level], Code, Sort, SortTmp) as
				(
					select Id, ParentId, 0, convert(varchar(100), Code), 
						case BlnProfit.SortType
							when 0 then convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
							else convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1001 + No * 10))
						end, 
						convert(varchar(100), convert(varchar(100), Type) + '$' + convert(varchar(100), 1000 + No * 10))
					from BlnProfit
					where ParentId is null
					
					union all
						
					select BlnProfit.Id, BlnProfit.ParentId, BlnProfitTmp.[Level] + 1, 
						case BlnProfit.CodeType
							when 0 then convert(varchar(100), BlnProfitTmp.Code + '.' + BlnProfit.Code)
							else convert(varchar (100), BlnProfit.Code)
						end,
						case BlnProfit.SortType
							when 0 then convert(varchar(100), BlnProfitTmp.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
							else convert(varchar(100), BlnProfitTmp.SortTmp + '$' + convert(varchar(100), 1001 + No * 10))
						end,
						convert(varchar(100), BlnProfitTmp.SortTmp + '$' + convert(varchar(100), 1000 + No * 10))
					from BlnProfit inner join BlnProfitTmp on BlnProfit.ParentId = BlnProfitTmp.Id
				)
				select '' as Value, '' as Text, '' Sort

				union all

				select convert(varchar(max), T1.Id), T1.Code + ' - ' + left(T2.Name, 60) + case when len(T2.Name) > 60 then '...' else '' end, T2.Sort
				from BlnProfitTmp T1
					join vwAllBlnProfit T2 on T1.Id = T2.Id
				order by Sort
            ";
    }

    /// <summary>
    /// Recursive query over SgnDstEvaluations. FllCode joins the No values from root to node with
    /// dots, and Sort does the same with each No left-padded to three digits so text order follows
    /// numeric order: No 7 under root 12 gives FllCode 12.7 and Sort 012.007. The shown text is
    /// FllCode plus name, cut at 60 characters with '...' appended when longer.
    /// </summary>
    private string SQLSgnDstEvaluations()
    {
        return @"
                with R (Id, ParentId, No, Name, FllCode, Sort) as
                (
	                select Id, ParentId, No, Name, convert(varchar(max), No), 
		                convert(varchar (max), replicate('0', 3 - len(convert(varchar (max), No))) + convert(varchar (max), No)) Sort
	                from SgnDstEvaluations
	                where ParentId is null

	                union all

	                select T1.Id, T1.ParentId, T1.No, T1.Name, T2.FllCode + '.' + convert(varchar(max), T1.No), 
		                convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No))
	                from SgnDstEvaluations T1
		                join R T2 on T1.ParentId = T2.Id
                	
                )
                select '' as Value, '' as Text, '' Sort

                union all

                select convert(varchar(max), Id),
	                left(FllCode + ' - ' + Name, 60) + case when len(FllCode + ' - ' + Name) > 60 then '...' else '' end, Sort
                from R
                order by Sort
            ";
    }

    /// <summary>
    /// The blank row carries No 0 so it is ordered together with the real rows by No. Descriptions
    /// longer than 60 characters are cut and end with '...'.
    /// </summary>
    private string SQLAdtFields()
    {
        return @"
                select '' as Value, '' as Text, 0 No
                union all
                select convert(varchar(max), Id), left(Description, 60) + case when len(Description) > 60 then '...' else '' end as Description, No
                from AdtFields
                order by No
            ";
    }

    /// <summary>
    /// Offers only group accounts (Accumulative = 1) as parents, shown as No - Name and ordered by
    /// FllCode from vwAccountsTree. The blank row stands for no parent, which SqlValue stores as
    /// null.
    /// </summary>
    private string SQLParent()
    {
        return @"
                with FullCode(Id, FllCode) as
                (
                    select Id, FllCode
                    from vwAccountsTree
                    where Id = Id
                )
                select '' as Value, '' as Text, '' Sort
                union all
                select convert(varchar(max), T1.Id), T1.No + ' - ' + T1.Name, T2.FllCode Sort
                from Accounts T1
	                join FullCode T2 on T1.Id = T2.Id
                where T1.Accumulative = 1
                order by Sort       
            ";
    }

    /// <summary>
    /// Ordered by the Value text, so ids sort as strings.
    /// </summary>
    private string SQLAcnAnlDtTypes()
    {
        return @"
                select '' Value, '' Text
                union all
                select convert(varchar(max), Id), Description
                from AccAnlDtTypes
                order by value
            ";
    }

    /// <summary>
    /// parentId and the five attribute arguments arrive as finished literals (quoted ids, 1, 0 or
    /// null), so their placeholders are unquoted. Code, no and name are escaped and quoted here.
    /// </summary>
    private string SQLInsert(string parentId, string code, string no, string name, string accumulative, string debit, string acnAnlDtTypeId,
                                        string crossable, string sgnDstEvaluationId, string adtFieldId, string blnProfitId)
    {
        return string.Format(@"
                   insert into Accounts 
                   (
                        ParentId, Code, No, Name, Accumulative, Debit, AccAnlDtTypeId, Crossable,
                        SgnDstEvaluationId, AdtFieldId, BlnProfitId
                   )
                   values({0}, '{1}', '{2}', '{3}', {4}, {5}, {6}, {7}, {8}, {9}, {10})
                ", parentId, EscapeSql(code), EscapeSql(no), EscapeSql(name), accumulative, debit, acnAnlDtTypeId, crossable, sgnDstEvaluationId,
                                                                                          adtFieldId, blnProfitId);
    }

    /// <summary>
    /// Follows the same literal rules as SQLInsert. Every column is overwritten, so a blank
    /// selection becomes null instead of keeping the old value.
    /// </summary>
    private string SQLUpdate(string parentId, string code, string no, string name, string accumulative, string debit,
                                       string acnAnlDtTypeId, string crossable, string sgnDstEvaluationId, string adtFieldId,
                                       string blnProfitId, string id)
    {
        return string.Format(@"
                    update Accounts
                    set ParentId = {0},
                        Code = '{1}',
                        No = '{2}',
                        Name =  '{3}',
                        Accumulative = {4},
                        Debit = {5},
                        AccAnlDtTypeId = {6},
                        Crossable = {7},
                        SgnDstEvaluationId =  {8},
                        AdtFieldId = {9},
                        BlnProfitId = {10}
                    where Id = '{11}'
                ", parentId, EscapeSql(code), EscapeSql(no), EscapeSql(name), accumulative, debit, acnAnlDtTypeId, crossable, sgnDstEvaluationId,
                                                                                          adtFieldId, blnProfitId, EscapeSql(id));
    }

    /// <summary>
    /// Sixteen positional arguments go to spAccountChildsUpd: the quoted id, parentId, debit, the
    /// five attribute values, a fixed 0, the six 1/0 update flags and a final fixed 0. Their order
    /// must match the procedure's parameter list.
    /// </summary>
    private string SQLUpdateGroups(string id, string parentId, string debit, string acnAnlDtTypeId, string crossable,
                                        string sgnDstEvaluationId, string adtFieldId, string blnProfitId, string updDebit, string updAcnAnlDtType,
                                        string updCrossable, string updSgnDstEvaluationId, string updAdtFields, string updBlnProfit)
    {
        return string.Format(@"
                        execute spAccountChildsUpd '{0}', {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12},
                                                            {13}, {14}, {15}
                    ", EscapeSql(id), parentId, debit, acnAnlDtTypeId, crossable, sgnDstEvaluationId, adtFieldId, blnProfitId, "0",
                                                                              updDebit, updAcnAnlDtType, updCrossable, updSgnDstEvaluationId, updAdtFields, updBlnProfit, "0");
    }
}
