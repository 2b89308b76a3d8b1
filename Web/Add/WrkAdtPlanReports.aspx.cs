/*
 * Lists the WrkAdtPlan rows, joined to their document description and ordered by No, in a
 * repeater. It adds a blank row numbered one above the current maximum and deletes a row when the
 * repeater raises a Delete command. Both changes report database errors in the message label and
 * then rebind the grid. While binding, the header item loads the user and document lists. Each
 * data item after it uses those lists to turn its stored ids into display text, so the header must
 * bind before the items.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;
using Torbeto.Domain;
using Torbeto.Domain.Types;
using Torbeto.Service;

public partial class WrkAdtPlan : AddPage
{
    /// <summary>
    /// Filled when the repeater binds its header. The item rows that follow read these lists during
    /// the same binding.
    /// </summary>
    Torbeto.Service.SelectService selectSrv;
    List<SelectRow> users;
    List<SelectRow> documents;
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included, so the data source always has its query.
        // Clearing the label means only errors from this request's events are shown.
        dtSrcWrkAdtPlan.SetSql(SQLMain());
        myErrMsgAdtPlan.Text = "";
    }

    protected void btnInsert_Click(object sender, EventArgs e)
    {
        try
        {
            DbServer.Main.Execute(SQLInsert());
        }
        catch (Exception exc)
        {
            myErrMsgAdtPlan.Text = exc.Message;
        }
        finally 
        {
            // Done in finally so the grid is refreshed whether or not the insert succeeded.
            grdWrkAdtPlan.DataBind();
        }
    }

    #region SQLs 

    private string SQLMain()
    {
        return @"
                select T1.Id, T1.No, T1.WrkDescription, T1.ExcUserId, T1.ExcDate, T1.DocumentId, T2.Description DocDescription
                from WrkAdtPlan T1
	                left join Documents T2 on T1.DocumentId = T2.Id
				order by T1.No
            ";
    }

    private string SQLInsert()
    {
        // The next number is one above the current maximum; on an empty table max(No) is null and is
        // taken as 0, so the first row gets 1.
        return @"
				insert into WrkAdtPlan (No, WrkDescription) 
				select isnull(max(No), 0) + 1, null from WrkAdtPlan
            ";
    }

    private string SQLDeleteRow(string id)
    {
        // int.Parse throws on text that is not an integer. The exception surfaces in ItemCommand's
        // catch and appears as the error message.
        return string.Format(
          "delete WrkAdtPlan where Id = {0}"
          , int.Parse(id));
    }

    #endregion

    #region Events

    protected void grdWrkAdtPlan_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            try
            {
                DbServer.Main.Execute(SQLDeleteRow(e.CommandArgument.ToString()));
            }
            catch (Exception exc)
            {
                myErrMsgAdtPlan.Text = exc.Message;
            }
            finally 
            {
                grdWrkAdtPlan.DataBind();
            }
        }
    }

    protected void grdWrkAdtPlan_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            Cell CellUsers = (Cell)e.Item.FindControl("fldUserId");
            Cell CellDocuments = (Cell)e.Item.FindControl("fldDocumentId");

            // Replaces the raw id held in each cell with the matching row text from the list
            // loaded at the header.
            CellUsers.Text = SelectRowSelector.getSelectedRowText(users, CellUsers.Value);
            CellDocuments.Text = SelectRowSelector.getSelectedRowText(documents, CellDocuments.Value);
        }
        else if (e.Item.ItemType == ListItemType.Header)
        {
            selectSrv = new SelectService();
            users = selectSrv.getList("users");
            documents = selectSrv.getList("documents");
        }
    }
    #endregion
}
