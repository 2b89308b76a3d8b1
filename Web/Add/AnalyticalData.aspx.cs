/*
 * Shows and edits the analytical breakdown of one account, chosen by the AccountId query value and
 * kept in view state across postbacks. FillContentByAccount reads the account's totals into the
 * footer cells and points the groups data source at the account's groups. Each bound group then
 * points its nested data source at that group's lines, and each bound line gets its lookup texts
 * and the client IDs of the totals it feeds. Adding or deleting a line writes straight to the
 * database and then calls FillContentByAccount again, so totals and lists are rebuilt from stored
 * data. The Expander members pass through to the master page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;
using System.ComponentModel.Design;
using Torbeto.Service;
using Torbeto.Domain;
public partial class AnalyticalData : AddPage, Expander.IExpandablePage
{
	/// <summary>
	/// These lookup lists are loaded when a repeater binds its header and are read by each item
	/// bound after it; a repeater binds its header before its items, so the items see filled lists.
	/// </summary>
	private List<SelectRow> yesNo;
	private List<SelectRow> VPrsEvnConfirmationOptions;
	private List<SelectRow> accounts;
	/// <summary>
	/// Cached account type id for this page instance; 0 means it has not been looked up yet.
	/// </summary>
	int _anlDataType = 0;
	private SelectService selectSrv = new SelectService();

	protected void Page_Load(object sender, EventArgs e)
    {
		// Runs only on the first request; on postbacks the account id comes from view state
		// instead.
		if (IsPostBack == false)
		{
			// A missing or non-numeric AccountId makes int.Parse throw, so the id is not stored
			// and the content is not filled; SelectedAccountId then stays -1.
			try
			{
				int accountId = int.Parse(Request.QueryString["AccountId"]);
				SelectedAccountId = accountId;
				FillContentByAccount(accountId);
			}
			catch
			{
				// do nothing
			}
			CellsData = new AnalyticalDataCells();
		}
	}

	/// <summary>
	/// The clicked button's CommandArgument carries the group id. The new line gets only the
	/// account and group ids, and its other columns are left to the table's defaults or NULL. The
	/// page is then reloaded so the empty line appears. Any conversion or database error is shown
	/// in errMsgAnlData instead of propagating.
	/// </summary>
	protected void btnAccAnlDataInsert_OnClick(object sender, EventArgs e)
	{
		try
		{
			DbServer.Main.Execute(SQLInsertEmptyLine(SelectedAccountId, Convert.ToInt32((sender as Button).CommandArgument)));
			FillContentByAccount(SelectedAccountId);
		}
		catch (Exception ex)
		{
			errMsgAnlData.Text = ex.Message;
		}
	}

	/// <summary>
	/// Binds one line of the remainder repeater: it links the line's sum cells to the cells they
	/// affect and replaces stored codes with their lookup texts.
	/// </summary>
	protected void rptAcnAnlDtRemainder_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
		if (e.Item.ItemType == ListItemType.Header)
		{
			yesNo = selectSrv.getList("yesNo");
			VPrsEvnConfirmationOptions = selectSrv.getList("VPrsEvnConfirmationOptions");
			accounts = selectSrv.getList("accounts");
		}

		if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
		{		
			Cell fldSumByDocs = e.Item.FindControl("fldSumByDocs") as Cell;
			Cell fldSumDiff = e.Item.FindControl("fldSumDiff") as Cell;
			Cell fldCrrRcrSum = e.Item.FindControl("fldCrrRcrSum") as Cell;
			// The summary cells are not inside the item but two levels up, in the repeater's
			// parent container, so they are searched for there.
			Cell fldSumByDocsSum = e.Item.Parent.Parent.FindControl("fldSumByDocsSum") as Cell;
			Cell fldSumDiffSum = e.Item.Parent.Parent.FindControl("fldSumDiffSum") as Cell;
			Cell fldCrrRcrSumSum = e.Item.Parent.Parent.FindControl("fldCrrRcrSumSum") as Cell;

			// RelatedFields is a '#'-separated list of client IDs. The documented sum is linked to
			// the line's difference and the column total, while the difference and the corrective
			// sum are linked only to their own totals.
			fldSumByDocs.RelatedFields += "#" + fldSumDiff.FldClientID + "#" + fldSumByDocsSum.FldClientID;
			fldSumDiff.RelatedFields += "#" + fldSumDiffSum.FldClientID;
			fldCrrRcrSum.RelatedFields += "#" + fldCrrRcrSumSum.FldClientID;

			Cell fldExistende = e.Item.FindControl("fldExistende") as Cell;
			Cell fldAllDcsPresent = e.Item.FindControl("fldAllDcsPresent") as Cell;
			Cell fldDcsCpPresent = e.Item.FindControl("fldDcsCpPresent") as Cell;
			Cell fldCrrRcrNeeded = e.Item.FindControl("fldCrrRcrNeeded") as Cell;
			Cell fldSystematic = e.Item.FindControl("fldSystematic") as Cell;
			Cell fldCrsAccountId = e.Item.FindControl("fldCrsAccountId") as Cell;

			// Value holds the stored code, and Text gets the matching text from the lists loaded
			// at header binding.
			fldExistende.Text = SelectRowSelector.getSelectedRowText(VPrsEvnConfirmationOptions, fldExistende.Value);
			fldAllDcsPresent.Text = SelectRowSelector.getSelectedRowText(yesNo, fldAllDcsPresent.Value);
			fldDcsCpPresent.Text = SelectRowSelector.getSelectedRowText(yesNo, fldDcsCpPresent.Value);
			fldCrrRcrNeeded.Text = SelectRowSelector.getSelectedRowText(yesNo, fldCrrRcrNeeded.Value);
			fldSystematic.Text = SelectRowSelector.getSelectedRowText(yesNo, fldSystematic.Value);
			fldCrsAccountId.Text = SelectRowSelector.getSelectedRowText(accounts, fldCrsAccountId.Value);
		}
	}

	/// <summary>
	/// For each group row, points that group's nested data source at the group's lines for the same
	/// account, using the Id and AccountId columns from SQLAnalyticalDataGroups.
	/// </summary>
	protected void rptAccAnlDataGroups_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{

		if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
		{
			SqlDataSource dtSrcAcnAnlDataGroupsItems = e.Item.FindControl("dtSrcAcnAnlDataGroupsItems") as SqlDataSource;
			// The direct int casts need non-null int columns; the groups query fills both from
			// inner-joined keys.
			int Id = (int)(e.Item.DataItem as System.Data.DataRowView).Row["Id"];
			int accountId = (int)(e.Item.DataItem as System.Data.DataRowView).Row["AccountId"];
			dtSrcAcnAnlDataGroupsItems.SetSql(SQLAnalyticalDataGroupsItems(accountId, Id));
		}

	}

	/// <summary>
	/// Binds one line of a group: it fills the lookup texts, locks lines that have a parent, and
	/// chains each sum cell to the cells it affects.
	/// </summary>
	protected void rptAcnAnlDataGroupsItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
		if (e.Item.ItemType == ListItemType.Header)
		{
			yesNo = selectSrv.getList("yesNo");
			VPrsEvnConfirmationOptions = selectSrv.getList("VPrsEvnConfirmationOptions");
			accounts = selectSrv.getList("accounts");
		}

		if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
		{
			Cell fldDescription = e.Item.FindControl("fldDescription") as Cell;
			Cell fldNotes = e.Item.FindControl("fldNotes") as Cell;
			Cell fldBgnDate = e.Item.FindControl("fldBgnDate") as Cell;
			Cell fldEndDate = e.Item.FindControl("fldEndDate") as Cell;
			Cell fldExistende = e.Item.FindControl("fldExistende") as Cell;
			Cell fldSumRegistered = e.Item.FindControl("fldSumRegistered") as Cell;
			Cell fldSumByDocs = e.Item.FindControl("fldSumByDocs") as Cell;
			Cell fldSumDiff = e.Item.FindControl("fldSumDiff") as Cell;
			Cell fldPercent = e.Item.FindControl("fldPercent") as Cell;
			Cell fldOthNotes = e.Item.FindControl("fldOthNotes") as Cell;
			Cell fldAllDcsPresent = e.Item.FindControl("fldAllDcsPresent") as Cell;
			Cell fldDcsCpPresent = e.Item.FindControl("fldDcsCpPresent") as Cell;
			Cell fldDcsCpArchivesNo = e.Item.FindControl("fldDcsCpArchivesNo") as Cell;
			Cell fldCrrRcrNeeded = e.Item.FindControl("fldCrrRcrNeeded") as Cell;
			Cell fldCrrRcrSum = e.Item.FindControl("fldCrrRcrSum") as Cell;
			Cell fldSystematic = e.Item.FindControl("fldSystematic") as Cell;
			Cell fldCrsAccountId = e.Item.FindControl("fldCrsAccountId") as Cell;
			ImageButton imgBtnDelete = e.Item.FindControl("imgBtnDelete") as ImageButton;
			HyperLink lnkCrrAccounts = e.Item.FindControl("lnkCrrAccounts") as HyperLink;

			// As in the remainder repeater, the group's sum cells are found two levels up from the
			// item.
			Cell fldSumRegisteredSum = e.Item.Parent.Parent.FindControl("fldSumRegisteredSum") as Cell;
			Cell fldSumByDocsSum = e.Item.Parent.Parent.FindControl("fldSumByDocsSum") as Cell;
			Cell fldSumDiffSum = e.Item.Parent.Parent.FindControl("fldSumDiffSum") as Cell;
			Cell fldCrrRcrSumSum = e.Item.Parent.Parent.FindControl("fldCrrRcrSumSum") as Cell;

			fldExistende.Text = SelectRowSelector.getSelectedRowText(VPrsEvnConfirmationOptions, fldExistende.Value);
			fldAllDcsPresent.Text = SelectRowSelector.getSelectedRowText(yesNo, fldAllDcsPresent.Value);
			fldDcsCpPresent.Text = SelectRowSelector.getSelectedRowText(yesNo, fldDcsCpPresent.Value);
			fldCrrRcrNeeded.Text = SelectRowSelector.getSelectedRowText(yesNo, fldCrrRcrNeeded.Value);
			fldSystematic.Text = SelectRowSelector.getSelectedRowText(yesNo, fldSystematic.Value);
			fldCrsAccountId.Text = SelectRowSelector.getSelectedRowText(accounts, fldCrsAccountId.Value);

			ImageButton imgBtnCrrAccounts = e.Item.FindControl("imgBtnCrrAccounts") as ImageButton;

			// A non-null ParentId makes the line read-only. Every editable cell is locked and both
			// the delete and cross-account buttons are hidden, so only lines without a parent can
			// be edited, deleted or crossed from here.
			if ((e.Item.DataItem as System.Data.DataRowView)["ParentId"] is System.DBNull == false)
			{
				fldDescription.Editable = fldNotes.Editable = fldBgnDate.Editable = fldEndDate.Editable = fldExistende.Editable = fldSumRegistered.Editable = fldSumByDocs.Editable = fldSumDiff.Editable = fldAllDcsPresent.Editable = fldDcsCpPresent.Editable = fldDcsCpArchivesNo.Editable = fldCrrRcrNeeded.Editable = fldCrrRcrSum.Editable = fldCrsAccountId.Editable = fldSystematic.Editable = fldOthNotes.Editable = imgBtnDelete.Enabled = false;
				imgBtnDelete.Visible = false;
				imgBtnCrrAccounts.Visible = false;
			}

			// The registered sum feeds the line's difference, the group total, its footer total
			// and the footer TtlSum cell. Documented sums and differences feed their group and
			// footer totals, and the corrective sum feeds its group and footer totals.
			fldSumRegistered.RelatedFields += fldSumDiff.FldClientID + "#" + fldSumRegisteredSum.FldClientID + "#" + fcFooterSumRegisteredSum.FldClientID + "#" + fcFooterTtlSum.FldClientID;
			fldSumByDocs.RelatedFields += fldSumDiff.FldClientID + "#" + fldSumByDocsSum.FldClientID + "#" + fcFooterSumByDocsSum.FldClientID;
			fldSumDiff.RelatedFields += fldSumDiffSum.FldClientID + "#" + fcFooterSumDiffSum.FldClientID;
			fldCrrRcrSum.RelatedFields += fldCrrRcrSumSum.FldClientID + "#" + fcFooterCrrRcrSumSum.FldClientID;

			fcFooterAccAnlDtSumNotAudited.RelatedFields += fcFooterTtlSum.FldClientID;

		}

	}

	/// <summary>
	/// Handles the line buttons. 'Delete' removes the line whose id is the command argument and
	/// reloads the page; 'cross' leaves the page for the cross-account screen.
	/// </summary>
	protected void rptAcnAnlDataGroupsItems_ItemCommand(object source, RepeaterCommandEventArgs e)
	{
		if (e.CommandName == "Delete")
		{
			try
			{
				// The line is deleted by its id alone, then every total is reloaded from the
				// database. Any error is shown in errMsgAnlData.
				DbServer.Main.Execute(SQLDeleteLine(Convert.ToInt32(e.CommandArgument)));
				FillContentByAccount(SelectedAccountId);				
			}
			catch (Exception ex)
			{
				errMsgAnlData.Text = ex.Message;
			}
		}

		if(e.CommandName == "cross")
		{
			(Page.Master as Master_AccountsMaster).ExpandNodes = false;

			// AdtFieldId and docCode are copied from this page's query string so that the next
			// page keeps the same context.
			string adtFieldId = Request.QueryString["AdtFieldId"];
			string docCode = Request.QueryString["docCode"];			
			string accountId = SelectedAccountId.ToString();
			
			// Example: AnlDtId 7, adtFieldId 3, docCode D and account 12 give
			// ?AnlDtId=7&adtFieldId=3&docCode=D&accountId=12.
			string parameters = "?AnlDtId=" + e.CommandArgument + "&";
			string address = "~/Add/CrossableAccounts.aspx";

			if (adtFieldId != ""){
				parameters += "adtFieldId=" + adtFieldId;
			}

			if (docCode != ""){
				parameters += "&docCode=" + docCode;
			}

			if (accountId != ""){
				parameters += "&accountId=" + accountId;
			}

			// Response.Redirect without an endResponse argument ends the current response, so
			// nothing after it runs.
			Page.Response.Redirect(address + parameters);
		}
	}

	#region Methods
	/// <summary>
	/// Loads the account's totals into the footer cells and points the groups data source at the
	/// account's groups. When AcnAnlDataType is -1, only the panel refresh at the end happens.
	/// </summary>
	protected void FillContentByAccount(int accountId)
	{
		if (AcnAnlDataType != -1)
		{
			divAccAnlData.Visible = true;
			// The totals query groups by the single account, so an existing account yields one
			// row, and only Rows[0] is read.
			System.Data.DataTable dtAcnAnlData = DbServer.Main.GetDataTable(SQLAnalyticalData(accountId));
			// DataTable column lookup ignores case, so sumRegistered matches the SumRegistered
			// alias. The format #,##0.00 turns 1234.5 into 1,234.50 under an English or invariant
			// culture.
			fcFooterSumRegisteredSum.Text = string.Format("{0:#,##0.00}", dtAcnAnlData.Rows[0]["sumRegistered"]);
			fcFooterSumByDocsSum.Text = string.Format("{0:#,##0.00}", dtAcnAnlData.Rows[0]["sumByDocs"]);
			fcFooterSumDiffSum.Text = string.Format("{0:#,##0.00}", dtAcnAnlData.Rows[0]["sumDiff"]);
			fcFooterCrrRcrSumSum.Text = string.Format("{0:#,##0.00}", dtAcnAnlData.Rows[0]["CrcAmount"]);
			fcFooterAccAnlDtSumNotAudited.Text = string.Format("{0:#,##0.00}", dtAcnAnlData.Rows[0]["AnlDtNtAdtSum"]);
			fcFooterAccAnlDtCmmRsnNotAudited.Text = dtAcnAnlData.Rows[0]["anlDtRsnNtAdtComment"].ToString();
			fcFooterTtlSum.Text = string.Format("{0:#,##0.00}", dtAcnAnlData.Rows[0]["ttlSum"]);
			fcFooterAccAnlDtGnrComment.Text = dtAcnAnlData.Rows[0]["anlDtGnrComment"].ToString();

			fcFooterAccAnlDtGnrComment.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterTtlSum.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterAccAnlDtCmmRsnNotAudited.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterAccAnlDtSumNotAudited.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterSumRegisteredSum.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterSumByDocsSum.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString()); 
			fcFooterSumDiffSum.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterCrrRcrSumSum.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());
			fcFooterTtlSum.RowId = int.Parse(dtAcnAnlData.Rows[0]["Id"].ToString());

			// Name matches the lower-case name alias, which is the account number and name joined
			// by ' - '.
			lblfrmAccAnlDataCaption.Text = dtAcnAnlData.Rows[0]["Name"].ToString();
			dtSrcAcnAnlDataGroups.SetSql(SQLAnalyticalDataGroups(accountId));
		}

		// The panel is refreshed even when no data was loaded, so a partial postback still redraws
		// it.
		updAccAnlData.Update();
	}
	#endregion

	#region Properties

	/// <summary>
	/// Reads the account from the AccountId query value, not from SelectedAccountId, and looks up
	/// its AccAnlDtTypeId. The result is -1 when no account row matches.
	/// </summary>
	protected int AcnAnlDataType
	{
		get
		{
			if (_anlDataType != 0)
			{
				return -1;
			}

			int accountId = int.Parse(Request.QueryString["AccountId"]);
			System.Data.DataTable x = DbServer.Main.GetDataTable(SQLGetAcnAnlDtTypeId(accountId));
			_anlDataType = x.Rows.Count > 0 ? Convert.ToInt32(x.Rows[0]["AccAnlDtTypeId"]) : -1;
			return _anlDataType;
		}

	}

	/// <summary>
	/// Kept in view state so the account chosen on first load survives postbacks; the value is -1
	/// when it was never set.
	/// </summary>
	protected int SelectedAccountId
	{
		get
		{
			return ViewState["SelectedAccountId"] != null ? (int)ViewState["SelectedAccountId"] : -1;
		}

		set
		{
			ViewState["SelectedAccountId"] = value;
		}
	}

	#endregion

	#region SQL Methods

	/// <summary>
	/// Returns one row per group configured for the account's analytical type, with that group's
	/// line sums. The left join keeps groups without lines, whose sums come out NULL. Sums are
	/// negated when Debit is 0; for example, lines totalling 500 on such an account show -500. A
	/// Debit that is neither 1 nor 0 gives NULL.
	/// </summary>
	private string SQLAnalyticalDataGroups(int id)
	{
		return string.Format(@"
                   select T4.Id, T1.Id AccountId, T1.Debit, T4.Description,
	                    case T1.Debit
		                    when 1 then sum(T5.SumRegistered)
		                    when 0 then sum(T5.SumRegistered) * -1
	                    end SumRegistered,
	                    case T1.Debit
		                    when 1 then sum(T5.SumByDocs)
		                    when 0  then sum(T5.SumByDocs) * -1
	                    end SumByDocs,
	                    case T1.Debit
		                    when 1 then sum(T5.SumDiff)
		                    when 0 then sum(T5.SumDiff) * -1
	                    end SumDiff, 
	                    case T1.Debit
		                    when 1 then sum(T5.CrcAmount)
		                    when 0 then sum(T5.CrcAmount) * -1
	                    end CrcAmount, T4.SgnCondition
                    from Accounts T1
                        join AccAnlDtTypes T2 on T1.AccAnlDtTypeId = T2.Id 
                        join AccAnlDtTypeGroups T3 on T2.Id = T3.AccAnlDtTypeId 
                        join AccAnlDtGroups T4 on T3.AccAnlDtGroupId = T4.Id 
                        left join AccAnlData T5 on T5.AccountId = T1.Id and T5.AccAnlDtGroupId = T4.Id
                    where T1.Id = {0}
                    group by T1.Id, T1.Debit, T4.Id, T4.Description, T4.SgnCondition
                 ", id);
	}

	/// <summary>
	/// Returns the lines of one account and group, keeping only lines with IsLstYear = 0 and
	/// sorting them by BgnDate then Id. Each sum is sign-flipped when the account's Debit is 0, as
	/// in the group query.
	/// </summary>
	private string SQLAnalyticalDataGroupsItems(int acnId, int acnGrpId)
	{
		return string.Format(@"
                    select T1.Id, T1.ParentId, T1.AccountId, T1.Description, T1.Notes,
	                    case T2.Debit
		                    when 1 then T1.SumRegistered
		                    when 0 then T1.SumRegistered * - 1
	                    end SumRegistered,
	                    case T2.Debit
		                    when 1 then T1.SumByDocs
		                    when 0 then T1.SumByDocs * - 1
	                    end SumByDocs,
	                    case T2.Debit
		                    when 1 then T1.SumDiff
		                    when 0 then T1.SumDiff * - 1
	                    end SumDiff,
	                    case T2.Debit
		                    when 1 then T1.CrcAmount
		                    when 0 then T1.CrcAmount * - 1
	                    end CrcAmount, T1.AllDcsPresent, T1.DcsCpPresent, T1.DcsCpArchivesNo, T1.CrcNeeded, T1.CrcCrsAccountId, T1.CrcSystematic,
	                    T1.OthNotes, T1.BgnDate, T1.EndDate, T1.Existence, T1.IsLstYear, T1.AccAnlDtGroupId, T2.Debit
                    from AccAnlData T1
                        join Accounts T2 on T1.AccountId = T2.Id
                    where T1.AccountId = {0}
                        and T1.AccAnlDtGroupId = {1}
                        and T1.IsLstYear = 0
					order by T1.BgnDate, T1.Id
                 ", acnId, acnGrpId);
	}

	/// <summary>
	/// Returns one totals row for the account; isnull turns an account without lines into zero
	/// sums. TtlSum adds the registered sum and AnlDtNtAdtSum before the sign flip. For example,
	/// Debit 0, lines of 100 and AnlDtNtAdtSum of 20 give -120, while AnlDtNtAdtSum itself is
	/// returned unsigned.
	/// </summary>
	private string SQLAnalyticalData(int id)
	{
		return string.Format(@"
                   select T1.Id, (T1.No + ' - ' + T1.Name) as name, Accumulative, T1.AnlDtGnrComment, T1.AnlDtRsnNtAdtComment, T1.AnlDtNtAdtSum,
                        case T1.Debit
                            when 1 then isnull(sum(T2.SumRegistered),0)
                            when 0 then isnull(sum(T2.SumRegistered),0) * - 1
                        end SumRegistered,
                        case T1.Debit
                            when 1 then isnull(sum(T2.SumByDocs),0)
                            when 0 then isnull(sum(T2.SumByDocs),0) * - 1
                        end SumByDocs,
                        case T1.Debit
                            when 1 then isnull(sum(T2.SumDiff),0)
                            when 0 then isnull(sum(T2.SumDiff),0) * - 1
                        end SumDiff,
                        case T1.Debit
                            when 1 then isnull(sum(T2.CrcAmount), 0)
                            when 0 then isnull(sum(T2.CrcAmount), 0) * - 1
                        end CrcAmount,
	                    case T1.Debit
                            when 1 then (isnull(sum(T2.SumRegistered), 0) + isnull(T1.AnlDtNtAdtSum, 0))
                            when 0 then (isnull(sum(T2.SumRegistered), 0) + isnull(T1.AnlDtNtAdtSum, 0)) * - 1
                        end TtlSum
                    from Accounts T1
                            left join AccAnlData T2 on T1.id = T2.accountId 
                    where T1.Id = {0}
                    group by T1.Id, T1.No, T1.Name, Accumulative, T1.AnlDtGnrComment, T1.AnlDtRsnNtAdtComment, T1.AnlDtNtAdtSum, T1.Debit
                 ", id);
	}

	private string SQLGetAcnAnlDtTypeId(int id)
	{
		return string.Format(@"
                    select AccAnlDtTypeId
                    from Accounts 
                    where (Id = {0})
                ", id);
	}

	private string SQLInsertEmptyLine(int acnId, int arg)
	{
		return string.Format(@"insert into AccAnlData (accountId, accAnlDtGroupId) values ({0}, {1})", acnId, arg);
	}

	/// <summary>
	/// Matches by Id only; lines with a parent stay out of reach because their delete button is
	/// hidden at binding.
	/// </summary>
	private string SQLDeleteLine(int id)
	{
		return string.Format("delete AccAnlData where Id = {0}", id);
	}

	#endregion
	#region Exander: overrides

	/// <summary>
	/// The Expander members pass every call to the master page. A master that does not implement
	/// IExpandablePage makes the as cast null, and the call then throws NullReferenceException.
	/// </summary>
	public Expander.Tree ExpandedNodes
	{
		get
		{
			return (Page.Master as Expander.IExpandablePage).ExpandedNodes;
		}
	}

	public Repeater MainRepeater
	{
		get
		{
			return (Page.Master as Expander.IExpandablePage).MainRepeater;
		}
	}

	public SqlDataSource MainDataSource
	{
		get
		{
			return (Page.Master as Expander.IExpandablePage).MainDataSource;
		}
	}

	public string SqlMain()
	{
		return (Page.Master as Expander.IExpandablePage).SqlMain();
	}

	#endregion
}
