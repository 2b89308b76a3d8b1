/*
 * Shows a two-level repeater of PrgRprCmpFctDataCells data whose expandable groups are tracked in
 * a tree kept in Session. The tree and the main data source are exposed through
 * Expander.IExpandablePage. On the first load, the page resets CellsData and the tree and sets the
 * main SQL. Each outer item binds its inner data source with the current tree and the item's Type,
 * and each Cell is given the client function it calls to refresh.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using LantaVio;
using Torbeto.Domain;
using System.Data;

public partial class PrgRprCmpFctData : AddPage, Expander.IExpandablePage
{
    private string treeSessionKey;
    protected void Page_Load(object sender, EventArgs e)
    {
        // The key is one fixed string, so every instance of this page in a session shares one
        // tree.
        this.treeSessionKey = "Tree PrgRprCmpFctData";
        if (!this.IsPostBack)
        {
            this.CellsData = new PrgRprCmpFctDataCells();
            // Clearing on the first load means expansion state is kept across postbacks but not
            // across fresh visits.
            this.ExpandedNodes.RemoveAll();
            this.dtSrcMain.SetSql(PrgRprCmpFctDataCells.SqlMain());
        }
    }

    #region IExpandablePage members

    protected void rMain_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            // Type must be non-null; type.Value below throws otherwise.
            int? type = (e.Item.DataItem as DataRowView).Row["Type"].ToInt();
            List<Control> controls = new List<Control>();
            Helpers.findControls(typeof(Cell), e.Item, controls);
            foreach (Cell cell in controls)
            {
                cell.CallFunction = "RefreshAllFooter";
            }

            SqlDataSource dtSrc = e.Item.FindControl("dtSrcMainItems") as SqlDataSource;
            // The inner items depend on which nodes are expanded and on the outer row's Type.
            dtSrc.SetSql(PrgRprCmpFctDataCells.SQLMainItems(this.ExpandedNodes, type.Value));
        }
    }

    protected void rMainItems_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
        {
            int? type = (e.Item.DataItem as DataRowView).Row["Type"].ToInt();
            List<Control> controls = new List<Control>();
            Helpers.findControls(typeof(Cell), e.Item, controls);
            foreach (Cell cell in controls)
            {
                // Only editable cells are set to refresh everything, and each one carries the tree
                // and Type as filter values.
                cell.RefreshAll = cell.Editable;
                cell.CallFunction = "RefreshAllItems";
                cell.FilterValues = new object[] { ExpandedNodes, type.Value };
            }
        }
    }

    public Expander.Tree ExpandedNodes
    {
        get
        {
            // Created lazily, so the first read in a session yields an empty tree.
            if (this.Session[this.treeSessionKey] == null)
            {
                this.Session[this.treeSessionKey] = new Expander.Tree();
            }

            return this.Session[this.treeSessionKey] as Expander.Tree;
        }
    }

    public Repeater MainRepeater
    {
        get { return this.rMain; }
    }

    public SqlDataSource MainDataSource
    {
        get { return this.dtSrcMain; }
    }


    /// <summary>
    /// Delegates to the same SQL that Page_Load sets on the first load.
    /// </summary>
    public string SqlMain()
    {
        return PrgRprCmpFctDataCells.SqlMain();
    }

    #endregion
}
