/*
 * The same collapse-all and expand-all buttons, but bound to one of several expandable contexts on
 * the page, chosen by the Index stored in view state.
 */
using System;
using System.Web.UI.WebControls;
using LantaVio;

public partial class HeaderExpanderIndex : System.Web.UI.UserControl {

    protected void ibMinus_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
        MyPage.ExpandedNodes.RemoveAll();
        MyPage.DataSource.SetSql(MyPage.SqlMain);
        MyPage.Repeater.DataBind();
    }

    protected void ibPlus_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
        MyPage.ExpandedNodes.AddAll();
        MyPage.DataSource.SetSql(MyPage.SqlMain);
        MyPage.Repeater.DataBind();
    }

    /// <summary>
    /// Index must be set before any click, because unboxing a missing view state key throws.
    /// </summary>
    Expander.ExpandableContext MyPage { get { return ((Expander.IExpandablePageIndex)Page)[Index]; } }

    public int Index {
        get { return (int)ViewState["Index"]; }
        set { ViewState["Index"] = value; }
    }
}
