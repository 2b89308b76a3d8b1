/*
 * Shows a cash audit table of income and expense lines and a second table of note amounts with
 * quantities, each with a footer computed in the database. While the repeaters bind, the handlers
 * wire Cell controls together by appending client field ids, separated by '#', to their
 * RelatedFields. fcCollection gathers ids across both handlers. The first table must therefore
 * bind before the second table's footer, so that its notes-sum and difference ids join every
 * CshSum id in the list given to each quantity cell.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using LantaVio;
public partial class Add_CshAudit : AddPage
{
    /// <summary>
    /// Rebuilt empty on every request in Page_Load, so ids never carry over from one postback to
    /// the next.
    /// </summary>
    private List<string> fcCollection;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            dtSrcFirstTable.SetSql(SQLFirstTable());
            dtSrcSecondTable.SetSql(SQLSecondTable());

            CellsData = new CshAuditCells();
        }
        fcCollection = new List<string>();
    }

    protected void rptFirstTable_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Footer)
        {
            DataTable tbl = DbServer.Main.GetDataTable(SQLFirstTableFooter());
            Cell fcCshAuditSum = (Cell)e.Item.FindControl("fcCshAuditSum");
            Cell fcCshNotesSum = (Cell)e.Item.FindControl("fcCshNotesSum");
            Cell fcDfr = (Cell)e.Item.FindControl("fcDfr");

            // Walks every repeater child, header and footer included. Only item rows contain
            // fcIncAmount, so the others yield null and are skipped. Each income cell is linked to
            // itself, the audit sum and the difference.
            for (int i = 0; i < rptFirstTable.Controls.Count; i++)
            {
                Cell cell = (Cell)rptFirstTable.Controls[i].FindControl("fcIncAmount");
                if (cell != null)
                {
                    cell.RelatedFields += cell.FldClientID + "#" + fcCshAuditSum.FldClientID + "#" + fcDfr.FldClientID;
                }
            }
            fcCollection.Add(fcCshNotesSum.FldClientID.ToString());
            fcCollection.Add(fcDfr.FldClientID.ToString());

            if (tbl.Rows.Count > 0)
            {
                fcCshAuditSum.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["CshAuditSum"]);
                fcCshNotesSum.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["CshNotesSum"]);
                fcDfr.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["Dfr"]); 
            }
            else
            {
                fcCshAuditSum.Text = fcCshNotesSum.Text = fcDfr.Text = string.Format("{0:#,##0.00}", 0); 
            }
        }
    }

    protected void rptSecondTable_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        // Runs for each item row before the footer, so by footer time fcCollection holds every
        // row's CshSum id after the first table's footer ids.
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Cell fcQuantity = (Cell)e.Item.FindControl("fcQuantity");
            Cell fcCshSum = (Cell)e.Item.FindControl("fcCshSum");

            fcCollection.Add(fcCshSum.FldClientID.ToString());
        }
        else if (e.Item.ItemType == ListItemType.Footer)
        {
            DataTable tbl = DbServer.Main.GetDataTable(SQLSecondTableFooter());
            Cell fcSum = (Cell)e.Item.FindControl("fcSum");

            for (int i = 0; i < rptSecondTable.Controls.Count; i++)
            {
                Cell fcQuantity = (Cell)rptSecondTable.Controls[i].FindControl("fcQuantity");
                Cell fcCshSum = (Cell)rptSecondTable.Controls[i].FindControl("fcCshSum");

                if (fcQuantity != null && fcCshSum != null)
                {
                    fcQuantity.RelatedFields += fcQuantity.FldClientID + "#" +
                      fcCshSum.FldClientID + "#" + fcSum.FldClientID + "#";

                    // Appends every collected id, each followed by '#'. One quantity cell
                    // therefore lists the first table's notes-sum and difference cells and every
                    // row's note sum.
                    for (int j = 0; j < fcCollection.Count; j++)
                    {
                        fcQuantity.RelatedFields += fcCollection[j] + "#";
                    }
                }
            }

            if (tbl.Rows.Count > 0)
            {
                fcSum.Text = string.Format("{0:#,##0.00}", tbl.Rows[0]["CshNotesSum"]);
            }
            else
            {
                fcSum.Text = string.Format("{0:#,##0.00}", 0); 
            }
        }
    }

    private string SQLFirstTable()
    {
        return @"
			select Id, Id No, Description, Date, IncAmount, ExpAmount, Notes
			from CshAudit 
			order by No 
        ";
    }

    /// <summary>
    /// Cross joins two single-row aggregates into one row. Dfr is audit income minus the notes
    /// total; for example, 1200 of income and 50 x 20 in notes give a notes sum of 1000 and Dfr
    /// 200.
    /// </summary>
    private string SQLFirstTableFooter()
    {
        return @"
            with Q1 (CshAuditSum) as
			(
				select sum(isnull(IncAmount, 0)) 
				from CshAudit
			),
			Q2 (CshNotesSum) as
			(
				select sum(Amount * isnull(Quantity ,0)) 
				from CshNotes
			)
			select CshAuditSum, CshNotesSum, CshAuditSum - CshNotesSum Dfr
			from Q1
				cross join Q2
        ";
    }

    private string SQLSecondTable()
    {
        // A null Quantity counts as zero, so CshSum is 0 rather than null; rows with the largest
        // Amount come first.
        return @"
            select Id, Amount, Quantity, Amount * isnull(Quantity, 0) CshSum
			from CshNotes
			order by Amount desc
        ";
    }

    private string SQLSecondTableFooter()
    {
        return @"
            select sum(Amount * isnull(Quantity ,0)) CshNotesSum
			from CshNotes
        ";
    }
}
