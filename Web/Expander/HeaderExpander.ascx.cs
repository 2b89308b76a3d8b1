/*
 * Header buttons collapse or expand all tree nodes of the hosting page, then reapply its main SQL
 * and rebind its repeater.
 */
using System.Web.UI.WebControls;
using LantaVio;

public partial class HeaderExpander : System.Web.UI.UserControl {

    protected void ibMinus_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
        MyPage.ExpandedNodes.RemoveAll();
        MyPage.MainDataSource.SetSql(MyPage.SqlMain());
        MyPage.MainRepeater.DataBind();
    }

    protected void ibPlus_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
        MyPage.ExpandedNodes.AddAll();
        MyPage.MainDataSource.SetSql(MyPage.SqlMain());
        MyPage.MainRepeater.DataBind();
    }

    /// <summary>
    /// The explicit cast throws if the host page does not implement IExpandablePage.
    /// </summary>
    Expander.IExpandablePage MyPage { get { return (Expander.IExpandablePage)Page; } }
}
