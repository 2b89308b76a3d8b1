/*
 * Edit page for one AdtProcedures row, inserting when the query string has no id and updating
 * otherwise. Page_Load points the data sources at their queries and fills the status list, reads
 * the id, and on the first request only loads the row and the count of non-group rows below it.
 * SubmitClicked validates, then Insert or Update builds each field as a SQL literal or the word
 * null and runs a stored procedure built as text, then redirects to MngAdtProceduresView.aspx;
 * errors go to myErrMsg. Saving a group row clears its own detail fields, then calls a second
 * procedure with the form values and one flag per field taken from the group checkboxes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using LantaVio;
using LantaVio.Extenders;

using Torbeto.Repository.MsSql.Repositories;

using Torbeto.Domain;
using Torbeto.Domain.Types;

public partial class DataManagement_MngAdtProceduresEdit : DtMngPage, System.Web.SessionState.IRequiresSessionState
{
    protected FormatExtender FormatExtender1;
    protected FormatExtender FormatExtender3;
    protected UpdatePanel updDtlAdtProcedures;

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Form.DefaultFocus = txtNo.ClientID;  //set default focus
        this.Form.DefaultButton = btnSubmit.UniqueID; // set default button

        // Runs on every request so the data sources have their SQL on postbacks too; the status
        // items are added only on the first request.
        BindDropDownLists();
		
		if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            // Re-read on each request because a new page instance starts with id "", which
            // SubmitClicked treats as an insert.
            id = Request.QueryString["id"];

            if (!IsPostBack)
            {
                // Loading only on the first request keeps what the user typed on postbacks.
                FillFormWithData();
            }
        }
    }
    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = LantaVio.DbServer.Main.GetDataTable(SQLMain(id));

            // Number of non-group rows beneath this one, shown only for groups; see
            // SQLTotalChildProcedures for which rows count.
            int? count = LantaVio.DbServer.Main.GetDataCell(SQLTotalChildProcedures(id)).ToInt();

            if (dt.Rows.Count > 0)
            {
                ddlParent.SelectedValue = dt.Rows[0]["ParentId"].ToString();
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtAdtProcedure.Text = dt.Rows[0]["Description"].ToString();
                cbGroup.Checked = (bool)dt.Rows[0]["Group"];
                // The group flag is fixed once the row exists, which also leaves
                // cbGroup_CheckedChanged unused in edit mode.
                cbGroup.Enabled = false;
                txtMtdReference.Text = dt.Rows[0]["MtdReference"].ToString();
                ddlAdtField.SelectedValue = dt.Rows[0]["AdtFieldId"].ToString();
                ddlAdtPrcStatus.SelectedValue = dt.Rows[0]["AdtPrcStatusId"].ToString();
                ddlDocuments.SelectedValue = dt.Rows[0]["DocumentId"].ToString();
                ddlAssertions.SelectedValue = dt.Rows[0]["AssertionId"].ToString();
                ddlExcUsers.SelectedValue = dt.Rows[0]["ExcUserId"].ToString();
                ddlVrfUsers.SelectedValue = dt.Rows[0]["VrfUserId"].ToString();
                decimal? val = dt.Rows[0]["TrgDuration"].ToDecimal();
                // Empty when NULL; otherwise three decimals with group separators, so 1234.5 shows
                // as 1,234.500 under a culture with comma grouping and dot decimals.
                txtTrgDuration.Text = val.HasValue ? String.Format("{0:#,###0.000}", val) : "";
                // {0:d} gives the short date of the current culture; a DBNull value formats as an
                // empty string.
                txtTrgDate.Text = String.Format("{0:d}", dt.Rows[0]["TrgDate"]);
                lbValuePrcCount.Text = FormatStrings.ToNumber(count, "0");

                // Only group rows show the nine per-field checkboxes that Update turns into flags
                // for spAdtProceduresUpdChilds, plus the duration and count labels.
                if (cbGroup.Checked)
                {
                    cbMtdReferenceGroup.Visible = cbTrgDate.Visible = cbTrgDuration.Visible =
                                                  cbVrfUserGroup.Visible = cbAdtPrcStatus.Visible = cbExcUserGroup.Visible =
                                                  cbDocumentGroup.Visible = cbAssertionGroup.Visible = cbAdtFieldGroup.Visible = true;

                    lblTotalDuration.Visible = true;
                    txtTotalDuration.Visible = true;
                    lbProcCount.Visible = true;
                    lbValuePrcCount.Visible = true;
                    lbPrcDuration.Visible = true;
                }

            }
        }
    }
    protected void BindDropDownLists()
    {
        dtSrcAdtFields.SetSql(SQLAdtFields());
        dtSrcAssertions.SetSql(SQLAssertions());
        dtSrcDocuments.SetSql(SQLDocuments());
        dtSrcProcedures.SetSql(SQLParent());
        dtSrcUsers.SetSql(SQLUsers());

        if (!IsPostBack)
        {
            // adt proc statuses
            ddlAdtPrcStatus.Items.Clear();
            // A blank first item lets the status stay empty; SqlId turns it into null.
            ddlAdtPrcStatus.Items.Add(new ListItem("", ""));

            foreach (var status in ClassificationRepository.GetAll(EnumCode.AdtPrcStatusType))
            {
                ddlAdtPrcStatus.Items.Add(new ListItem(status.Description, status.Id.ToString()));
            }
        }
    }
    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            // An empty selection becomes "null"; otherwise the number is re-printed, so "0015"
            // becomes "15".
            string parentId = SqlId(ddlParent.SelectedValue);
            bool isErr = false;

            // The else-if chain shows only the first failing check. The third compares the parsed
            // parent with the raw query-string id as text, so choosing parent 15 while editing
            // record 15 is refused.
            if (txtNo.Text == "")   isErr = ShowMessage("Nenurodytas numeris.");
            else if (txtAdtProcedure.Text == "") isErr = ShowMessage("Nenurodyta užduoties procedūra.");
            else if (parentId.HasValue() && id == parentId) isErr = ShowMessage("Nurodytas pagrindas sutampa su užduoties procedūra.");
            if (!isErr)
            {
                if (id == "")
                {
                    Insert();
                }
                else
                {
                    Update(id, parentId);
                }
                Page.Response.Redirect("MngAdtProceduresView.aspx");
            }

        }
        catch (Exception msg)
        {
            // Insert and Update rethrow with only the message, which ends up here, as do parse
            // failures of the number or the ids.
            myErrMsg.Text = msg.Message;
        }
    }
    protected void CancelClicked(object sender, EventArgs e)
    {
        Page.Response.Redirect("MngAdtProceduresView.aspx");
    }
    /// <summary>
    /// Disables the detail inputs while Group is ticked, matching Insert, which sends null for
    /// those fields on group rows.
    /// </summary>
    protected void cbGroup_CheckedChanged(object sender, EventArgs e)
    {
        if ((sender as CheckBox).Checked)
        {
            ddlAdtField.Enabled = txtMtdReference.Enabled = ddlDocuments.Enabled = ddlAssertions.Enabled =
                            ddlExcUsers.Enabled = ddlVrfUsers.Enabled = txtTrgDate.Enabled = txtTrgDuration.Enabled = 
                            ddlAdtPrcStatus.Enabled =
                false;
        }
        else
        {
            ddlAdtField.Enabled = txtMtdReference.Enabled = ddlDocuments.Enabled = ddlAssertions.Enabled =
                ddlExcUsers.Enabled = ddlVrfUsers.Enabled = txtTrgDate.Enabled = txtTrgDuration.Enabled =
                ddlAdtPrcStatus.Enabled =
                true;
        }
    }

    protected void Insert()
    {
        try
        {
            int no;
            string adtField;
            string mtdreference;
            string document;
            string assertion;
            string excUser;
            string Vrfuser;
            string trgDuration;
            string trgDate;
            string adtPrcStatus;

            bool group = cbGroup.Checked;
            string parentId = SqlId(ddlParent.SelectedValue);
            // Non-numeric number text throws a FormatException here, which SubmitClicked shows.
            no = int.Parse(txtNo.Text);
            // Text values become quoted SQL literals with quotes doubled, e.g. it's becomes
            // 'it''s', or the unquoted word null when empty.
            string description = txtAdtProcedure.Text == "" ? "null" : "'" + txtAdtProcedure.Text.Replace("'", "''") + "'";

            if (!group) // cbGropu is unchecked
            {
                adtField = SqlId(ddlAdtField.SelectedValue);
                document = SqlId(ddlDocuments.SelectedValue);
                adtPrcStatus = SqlId(ddlAdtPrcStatus.SelectedValue);
                mtdreference = txtMtdReference.Text == "" ? "null" : "'" + txtMtdReference.Text.Replace("'", "''") + "'";
                assertion = SqlId(ddlAssertions.SelectedValue);
                // User ids are sent as quoted strings rather than parsed as numbers.
                excUser = ddlExcUsers.SelectedValue == "" ? "null" : "'" + ddlExcUsers.SelectedValue.Replace("'", "''") + "'";
                Vrfuser = ddlVrfUsers.SelectedValue == "" ? "null" : "'" + ddlVrfUsers.SelectedValue.Replace("'", "''") + "'";
                // InHours cuts the value to three decimals, then ToSql formats it with the
                // precision field.
                trgDuration = txtTrgDuration.Text == "" ? "null" : InHours(txtTrgDuration.Text).ToSql(precision);
                // The date text is passed quoted, as typed, for SQL Server to convert.
                trgDate = txtTrgDate.Text == "" ? "null" : "'" + txtTrgDate.Text.Replace("'", "''") + "'";
            }
            else // cbGroup is checked
            {
                // Group rows carry none of the detail values.
                trgDate = trgDuration = Vrfuser = excUser = mtdreference = adtPrcStatus = assertion = adtField = document = "null";
            } 

            // SQLInsert splices these strings in as they are, so each must already be a literal or
            // null.
            LantaVio.DbServer.Main.Execute(SQLInsert(parentId, no, group, description, adtField, mtdreference, 
                                                document, assertion, excUser, Vrfuser, trgDuration, trgDate, adtPrcStatus));
        }
        catch (Exception ex)
        {
            // Only the message survives; SubmitClicked shows it.
            throw new Exception(ex.Message);
        }
    }
    /// <summary>
    /// Truncates toward zero at three decimals instead of rounding: 1.23456 gives 1.234 and -1.2349
    /// gives -1.234. The text is parsed by ToDec.
    /// </summary>
    public decimal InHours(string text)
    {
        return Math.Truncate(text.ToDec() * 1000) / 1000;
    }
    protected void Update(string id, string ParentId)
    {
        try
        {
            int no;
            string adtField;
            string mtdreference;
            string document;
            string assertion;
            string excUser;
            string Vrfuser;
            string trgDuration;
            string trgDate;
            string adtPrcStatus;

            // ParentId comes from SubmitClicked, already passed through SqlId.
            bool group = cbGroup.Checked;
            no = int.Parse(txtNo.Text);
            string description = txtAdtProcedure.Text == "" ? "null" : "'" + txtAdtProcedure.Text.Replace("'", "''") + "'";

            // Non-group rows need a single update call.
            if (!group) // cbGropu is unchecked
            {
                adtField = SqlId(ddlAdtField.SelectedValue);
                document = SqlId(ddlDocuments.SelectedValue);
                adtPrcStatus = SqlId(ddlAdtPrcStatus.SelectedValue);
                mtdreference = txtMtdReference.Text == "" ? "null" : "'" + txtMtdReference.Text.Replace("'", "''") + "'";
                assertion = SqlId(ddlAssertions.SelectedValue);
                excUser = ddlExcUsers.SelectedValue == "" ? "null" : "'" + ddlExcUsers.SelectedValue.Replace("'", "''") + "'";
                Vrfuser = ddlVrfUsers.SelectedValue == "" ? "null" : "'" + ddlVrfUsers.SelectedValue.Replace("'", "''") + "'";
                trgDuration = txtTrgDuration.Text == "" ? "null" : InHours(txtTrgDuration.Text).ToSql(precision);
                trgDate = txtTrgDate.Text == "" ? "null" : "'" + txtTrgDate.Text.Replace("'", "''") + "'";

                LantaVio.DbServer.Main.Execute(SQLUpdate(id, ParentId, no, group, description, adtField, mtdreference, 
                                                    document, assertion, excUser, Vrfuser, trgDuration, trgDate, 
                                                    adtPrcStatus));
            }
            else // cbGroup is checked
            {
                // First the group row itself is saved with every detail field null.
                trgDate = trgDuration = Vrfuser = excUser = mtdreference = adtPrcStatus = assertion = adtField = document = "null";

                LantaVio.DbServer.Main.Execute(SQLUpdate(id, ParentId, no, group, description, adtField, mtdreference, 
                                                    document, assertion, excUser, Vrfuser, trgDuration, trgDate, 
                                                    adtPrcStatus));

                // Then the values are rebuilt from the form controls, which FillFormWithData
                // filled for the group and which stay enabled, so they hold what the user sees.
                adtField = SqlId(ddlAdtField.SelectedValue);
                document = SqlId(ddlDocuments.SelectedValue);
                adtPrcStatus = SqlId(ddlAdtPrcStatus.SelectedValue);
                mtdreference = txtMtdReference.Text == "" ? "null" : "'" + txtMtdReference.Text.Replace("'", "''") + "'";
                assertion = SqlId(ddlAssertions.SelectedValue);
                excUser = ddlExcUsers.SelectedValue == "" ? "null" : "'" + ddlExcUsers.SelectedValue.Replace("'", "''") + "'";
                Vrfuser = ddlVrfUsers.SelectedValue == "" ? "null" : "'" + ddlVrfUsers.SelectedValue.Replace("'", "''") + "'";
                trgDuration = txtTrgDuration.Text == "" ? "null" : InHours(txtTrgDuration.Text).ToSql(precision);
                trgDate = txtTrgDate.Text == "" ? "null" : "'" + txtTrgDate.Text.Replace("'", "''") + "'";

                // Second call, after the group row's own update: the nine values plus nine "1"/"0"
                // flags from the group checkboxes, in matching order, go to
                // spAdtProceduresUpdChilds together with the group id.
                LantaVio.DbServer.Main.Execute(SQLUpdateGroups(id, adtField, mtdreference, document, assertion, 
                                                    excUser, Vrfuser, trgDuration, trgDate, adtPrcStatus, 
                                                    cbAdtFieldGroup.Checked ? "1" : "0", 
                                                    cbMtdReferenceGroup.Checked ? "1" : "0", 
                                                    cbDocumentGroup.Checked ? "1" : "0", 
                                                    cbAssertionGroup.Checked ? "1" : "0",
                                                    cbExcUserGroup.Checked ? "1" : "0", 
                                                    cbVrfUserGroup.Checked ? "1" : "0", 
                                                    cbTrgDuration.Checked ? "1" : "0", 
                                                    cbTrgDate.Checked ? "1" : "0",
                                                    cbAdtPrcStatus.Checked ? "1" : "0"));
            }

        }
        catch (Exception err)
        {
            throw new Exception(err.Message);
        }
    }

    /// <summary>
    /// Returns true so callers write isErr = ShowMessage(...); the caller must still check isErr
    /// before saving.
    /// </summary>
    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;
        return true;
    }
    /// <summary>
    /// Non-numeric text throws a FormatException; leading zeros are dropped by the parse.
    /// </summary>
    private static string SqlId(string value)
    {
        return value == "" ? "null" : long.Parse(value).ToString();
    }
    private string id = "";
    /// <summary>
    /// Decimal places passed to ToSql for durations; InHours truncates to three regardless.
    /// </summary>
    private int precision = 3;

    /// <summary>
    /// Reads from the vwAllAdtProcedures view; a non-numeric id throws from long.Parse in
    /// FillFormWithData, where nothing catches it.
    /// </summary>
    private string SQLMain(string id)
    {
        return string.Format(@"
                    select Id, ParentId, No, [Group], Description, AdtFieldId, MtdReference, DocumentId, AssertionId,
                        TrgDuration, TrgDate, ExcUserId, VrfUserId, AdtPrcStatusId
                    from vwAllAdtProcedures
                    where Id = {0}
                ", long.Parse(id));
    }
    /// <summary>
    /// Recursive CTE: the anchor is the row itself with ParentId set to null, then each pass adds
    /// children whose AdtPrcStatusId is null, so a child with a status is skipped along with
    /// everything beneath it. Non-group rows are counted, the anchor included if it is not a group.
    /// Example: group A with non-group B (no status), non-group C (status set) and group D (no
    /// status) holding non-group E walks B, D and E and counts 2.
    /// </summary>
    private string SQLTotalChildProcedures(string id)
    {
        return string.Format(@"
                   with AllChildProcedures
                    (
	                    Id, ParentId, [Group]
                    )
                    as
                    (
	                    select Id, null, [Group]
	                    from AdtProcedures
	                    where Id = {0} 
	                    union all
	                    select T2.Id, T2.ParentId, T2.[Group]
	                    from AllChildProcedures as T1
		                    inner join AdtProcedures as T2 on T2.ParentId = T1.Id
                        where AdtPrcStatusId is null

                    )
                    select count(Id) from AllChildProcedures where [Group] = 0
                ", long.Parse(id));
    }
    /// <summary>
    /// Returns a blank row with Sort '0', then the non-group documents from vwAllDocuments labelled
    /// DocCode - description, with the description cut to 60 characters plus '...', ordered by the
    /// view's Sort column.
    /// </summary>
    private string SQLDocuments()
    {
        return @"
                with DocGroupsTree(Id, ParentId, No, Description, Level, Sort)
                as
                (	
	                select Id, ParentId, convert(varchar(max), [No]), Description, 0 as Level,
	                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
	                from DocGroups
	                where ParentId is null
                	
	                union all

	                select T1.Id, T1.ParentId, convert(varchar(max), T2.No) + '.' + convert(varchar(max), T1.No), T1.Description, T2.Level + 1,
	                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from DocGroups T1
		                inner join DocGroupsTree T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort, '0' as DocCode

                union all

                select convert(varchar(max), Id), DocCode + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort, DocCode
                from vwAllDocuments
                where [Group] = 0
                order by Sort
            ";
    }
    /// <summary>
    /// The blank row carries No 0; each field is shown as No - description and the list is ordered
    /// by No.
    /// </summary>
    private string SQLAdtFields()
    {
        return @"
                select '' as Value, '' as Text, 0 as No
                union all
                select  convert(varchar(max), Id) as Value, convert(varchar(max), No) + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, No
                from AdtFields
                order by No
            ";
    }
    /// <summary>
    /// With no order by, assertions come in whatever order SQL Server returns.
    /// </summary>
    private string SQLAssertions()
    {
        return @"
                select '' as Value, '' as Text
                union all
                select convert(varchar(max), Id) as Value, left(Description, 60) + case when len(Description) > 60 then '...' else '' end
                from Assertions
            ";
    }
    /// <summary>
    /// Id is the value and FllName the text; Insert and Update send the chosen Id back quoted.
    /// </summary>
    private string SQLUsers()
    {
        return @"
                select '' as Value, '' as Text
                union all
                select Id AS Value, FllName AS Text
                from Users
            ";
    }
    /// <summary>
    /// Same tree shape as the CstBsnInfo page, but RecursiveNumber carries the whole path: 1, then
    /// 1.2, then 1.2.3. Sort zero-pads each level to three digits, e.g. '001.002.003', so siblings
    /// order numerically. Only groups can be chosen as parents.
    /// </summary>
    private string SQLParent()
    {
        return @"
                with Procedures ( Id, ParentId, RecursiveNumber, No, [Group], Description, Level, Sort)
                as
                (
	                select Id, ParentId, convert(varchar (max), No) as RecursiveNumber, No, [Group], Description,
		                0 as Level, convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) as Sort
	                from AdtProcedures
	                where ParentId is null

	                union all

	                select T1.Id, T1.ParentId, T2.RecursiveNumber + '.' + convert(varchar (max), T1.No), T1.No, T1.[Group], T1.Description, T2.Level + 1,
		                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from AdtProcedures as T1
		                inner join Procedures as T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort

                union all

                select convert(varchar(max), Id), RecursiveNumber + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from Procedures
                where [Group] = 1
                order by Sort
            ";
    }
    /// <summary>
    /// Thirteen positional placeholders follow the parameter order of spAdtProceduresIns; group
    /// becomes 1 or 0 and every other value is spliced verbatim.
    /// </summary>
    private string SQLInsert(string parentId, int no, bool group, string description, string adtField, string mtdreference,
                            string document, string assertion, string excUser, string Vrfuser, string trgDuration, string trgDate,
                            string adtPrcStatus)
    {
        return string.Format(@"
                    execute spAdtProceduresIns {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}
                ", parentId, no, group ? "1" : "0", description, adtField, mtdreference, document, assertion, excUser, Vrfuser, 
                    trgDuration, trgDate, adtPrcStatus);
    }
    /// <summary>
    /// Fourteen placeholders with the parsed id first; commas in the duration become dots, e.g.
    /// 2,500 becomes 2.500, while null passes unchanged.
    /// </summary>
    private string SQLUpdate(string id, string parentId, int no, bool group, string description, string adtField, string mtdreference,
                            string document, string assertion, string excUser, string Vrfuser, string trgDuration, string trgDate,
                            string adtPrcStatus)
    {
        return string.Format(@"
                    execute spAdtProceduresUpd {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}
                ", long.Parse(id), parentId, no, group ? "1" : "0", description, adtField, mtdreference, document, assertion, excUser, Vrfuser, 
                    trgDuration.Replace(",", "."), trgDate, adtPrcStatus);
    }
    /// <summary>
    /// Nineteen placeholders: the id, nine values, then nine flags in the same field order; the
    /// duration gets the same comma-to-dot change as SQLUpdate.
    /// </summary>
    private string SQLUpdateGroups(string id ,string adtField, string mtdReference, 
                    string document, string assertion, string excUser, string vrfUser,
                    string TrgDuration, string TrgDate, string adtPrcStatusId,
                    string updAdtFields, string updMtdReference, 
                    string updDocumentid, string updAssertion, string updExcUser, 
                    string updVrfUser, string updTrgDuration, string updTrgDate, string updAdtPrcStatusId)
    {
        return string.Format(@"
                        execute spAdtProceduresUpdChilds {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13}, {14}, {15}, {16}, {17}, {18}
                    ", long.Parse(id), adtField, mtdReference, document, assertion, excUser, vrfUser, TrgDuration.Replace(",", "."), TrgDate, adtPrcStatusId,
                updAdtFields, updMtdReference, updDocumentid, updAssertion, updExcUser, updVrfUser, updTrgDuration, updTrgDate, updAdtPrcStatusId);
    }
}
