/*
 * Builds an editable profit report as an outer list of row types with a nested list of items for
 * each type. The report SQL is set on every request, while the page's cell data object is created
 * only on the first one. Each bound row configures its Cell controls with the script function they
 * call on change: footer refresh for outer rows, item refresh filtered by the row's Type for
 * nested rows.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Torbeto.Domain;
using Torbeto.Service;
using Torbeto.Domain.Types;
using Torbeto.Repository;
using ASP;
using LantaVio;
using log4net;
using System.Web.Profile;
using System.Data;
using System.Linq;

public partial class BlnPrfAnalysis : AddPage
{
	#region Properties

	#endregion

	#region Methods

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on postbacks too, so the data source has its SQL before any rebinding.
        dtSrcBlnProfitReport.SetSql(BlnPrfAnalysisCells.SQLMain());

        if (!IsPostBack)
        {
            CellsData = new BlnPrfAnalysisCells();
        }
    }

    protected void rptBlnProfitReport_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            int Type = (int)(e.Item.DataItem as DataRowView).Row["Type"];

            var dtSrcBlnProfitReportItems = e.Item.FindControl("dtSrcBlnProfitReportItems") as SqlDataSource;

            List<Control> list = new List<Control>();
            // Collects every Cell control under the bound item into list.
            Helpers.findControls(typeof(Cell), e.Item, list);          
            foreach (Cell cell in list)
            {
                cell.CallFunction = "RefreshAllFooter";
            }

            dtSrcBlnProfitReportItems.SetSql(BlnPrfAnalysisCells.SQLMainItems(Type));
        }
    }

    protected void rptBlnProfitReportItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            int Type = (int)(e.Item.DataItem as DataRowView).Row["Type"];

            List<Control> list = new List<Control>();
            Helpers.findControls(typeof(Cell), e.Item, list);
            // The cell with ID fcPrgComment is excluded, so it keeps its own refresh settings and
            // gets no Type filter.
            foreach (Cell cell in list.Where(x => x.ID != "fcPrgComment"))
            {
                // Only editable cells trigger a full refresh.
                cell.RefreshAll = cell.Editable;
                cell.CallFunction = "RefreshAllItems";
                cell.FilterValues = new object[] {Type};
            } 
                     
        }
    }

	#endregion
}
