/*
 * Lists account turnovers filtered by the filter control, with a footer of sums and links to
 * import and download. The data sources get their SQL on the first request and again on each
 * filter click, after which the update panel is redrawn. Each bound row and footer cell is given
 * the current filter values so it can refresh through a client function. The static helpers choose
 * number formats and shorten text for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;

public partial class CrrListAndCollations : AddPage
{
	protected void Page_Load(object sender, EventArgs e)
    {
		// Event handlers are not kept across requests, so the filter handler is attached on every
		// load, postbacks included.
		filter.onFilterClick += new Filter.FilterClick(CrrListAndCollations_onFilterClick);
		hlImportFromCsv.NavigateUrl = this.UrlCrrListAndCollationsImport;
		hlExportFromCsv.NavigateUrl = this.UrlCrrListAndCollationsDownload;

		if (IsPostBack == false)
		{
			CellsData = new CrrListAndCollationsCells();

			// The SQL is set only on first load; later changes come through the filter handler.
			dtSrcAccTurnovers.SetSql(CrrListAndCollationsCells.SQLMain(filter.FilterControls));
			dtSrcAccTurnoversSum.SetSql(CrrListAndCollationsCells.SqlFooterSum(filter.FilterControls));
			dtSrcAccounts.SetSql(SQLAccounts());
			dtSrcBlnProfits.SetSql(SQLBlnProfits());
        }
	}

	void CrrListAndCollations_onFilterClick(Dictionary<string, IFilterControl> filterControls)
	{
		dtSrcAccTurnovers.SetSql(CrrListAndCollationsCells.SQLMain(filter.FilterControls));
		dtSrcAccTurnoversSum.SetSql(CrrListAndCollationsCells.SqlFooterSum(filter.FilterControls));

		rptUpdatePanel.Update();
	}

    public string UrlCrrListAndCollationsImport
    {
        get
        {
            string docCode = Request["docCode"];
            return Torbeto.Domain.DomainHelpers.Arguments("~/add/CrrListAndCollationsImport.aspx?docCode={0}", new object[] { String.IsNullOrEmpty(docCode) ? "" : docCode });
        }
    }

	public string UrlCrrListAndCollationsDownload
	{
		get
		{
			return "~/add/Download.aspx";
		}
	}

	protected void rptAccTurnovers_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
		if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
		{
			// Each row's cells receive the filter controls plus the row Id. Only editable cells
			// get RefreshAll, and every cell except the TrnComment column calls RefreshAllItems.
			int id = (int)(e.Item.DataItem as System.Data.DataRowView).Row["Id"];
			object[] filters = { filter.FilterControls, id };
			List<Control> cells = new List<Control>();
			Helpers.findControls(typeof(Cell), e.Item, cells);

			foreach (Cell cell in cells)
			{
				cell.RefreshAll = cell.Editable;
				cell.FilterValues = filters;
				if (cell.ColumnId != "TrnComment")
				{
					cell.CallFunction = "RefreshAllItems";
				}
			}
		}
	}

	protected void rptAccTurnoversSum_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
		{
			// Footer cells receive only the filter controls, with no row id, and call
			// RefreshAllFooter.
			object[] filters = { filter.FilterControls };
			List<Control> cells = new List<Control>();
			Helpers.findControls(typeof(Cell), e.Item, cells);

            foreach (Cell cell in cells)
            {
				cell.FilterValues = filters;				
				cell.CallFunction = "RefreshAllFooter";
			}
        }
	}

	/// <summary>
	/// The formats have three sections: positive;negative;zero. For debit, 1500 shows 1,500.00, a
	/// negative shows a blank and zero shows 0.00; otherwise zero is blank too. A non-bool argument
	/// such as the integer 1 fails the cast and is compared by its text, and a null one fails again
	/// and gets the plain format.
	/// </summary>
	public static string DebitFormat(object debit)
	{
		try
		{
			bool valDebit = (bool)debit;
			if (valDebit)
			{				
				return "{0:#,##0.00; ;#,##0.00}";
			}
			return "{0:#,##0.00; ; }";
		}
		catch
		{
			try
			{
				if (debit.ToString() == "1")
				{
					return "{0:#,##0.00; ;#,##0.00}";
				}
				return "{0:#,##0.00; ; }";
			}
			catch
			{
				return "{0:#,##0.00}";
			}
		}
	}

	/// <summary>
	/// Trims and cuts text longer than maxLenght; for example, ' abcdef ' with 3 gives 'abc...'.
	/// Shorter text comes back untrimmed, and a non-string gives null.
	/// </summary>
	public static string CutEnd(object a, int maxLenght)
	{
		string val = a as string;
		return Torbeto.Domain.DomainHelpers.HasValue(val) && (val.Trim().Length > maxLenght) ? val.Trim().Substring(0, maxLenght) + "..." : val;
	}

	/// <summary>
	/// Mirror of DebitFormat. A section for negatives drops the minus sign, so -200 gives 200.00,
	/// and positives are blank. Zero is blank for debit and 0.00 otherwise.
	/// </summary>
	public static string CreditFormat(object debit)
	{
		try
		{
			bool valDebit = (bool)debit;
			if (valDebit)
			{
				return "{0: ;#,##0.00; }";
			}
			return "{0: ;#,##0.00;#,##0.00}";
		}
		catch
		{
			try
			{
				if (debit.ToString() == "1")
				{
					return "{0: ;#,##0.00; }";
				}
				return "{0: ;#,##0.00;#,##0.00}";
			}
			catch
			{
				return "{0:#,##0.00}";
			}
		}
	}

	/// <summary>
	/// The -1 row with empty text and an empty sort key sorts first and gives an empty choice; only
	/// accumulative accounts follow it.
	/// </summary>
	string SQLAccounts()
	{
		return @"
				select -1 value, '' text, '' Sort
				union all					
				select Id, No + ' - ' + Name, FllCode
				from vwAccountsTree
				where Accumulative = 1
				order by Sort   
			";
	}

	string SQLBlnProfits()
	{
		return @"
				select -1 value, '' text, '' Sort
				union all
				select Id, FllCode + ' - ' + Name, Sort
				from vwAllBlnProfit
				order by Sort
			";
	}
}
