/*
 * Per-row toggle that shows a plus or minus image depending on whether its node is in the page's
 * expanded set. Clicking it adds or removes the node, then reapplies the main SQL and rebinds the
 * repeater. Node identity comes from Id and ParentId kept in view state, so they survive
 * postbacks.
 */
using System;
using System.Web.UI.WebControls;
using LantaVio;
using Expander;

public partial class ItemExpander : System.Web.UI.UserControl {
    const string plusUrl = "../Images/plus.png";
    const string minusUrl = "../Images/minus.png";

    protected override void OnPreRender(EventArgs e) {
        // Rows that are not groups hide the button entirely.
        Visible = Group;
        // In expand-all mode each group adds its own node to the set and shows minus without a
        // lookup.
        if (MyPage.ExpandedNodes.AllExpanded && Group) {
            MyPage.ExpandedNodes.Add(TreeNode);
            imageButton.ImageUrl = minusUrl;
            imageButton.ToolTip = "Suskleidimas";
        } else {
            var node = MyPage.ExpandedNodes.Find(TreeNode);
            if (node != null) {
                imageButton.ImageUrl = minusUrl;
                imageButton.ToolTip = "Suskleidimas";
            } else {
                imageButton.ImageUrl = plusUrl;
                imageButton.ToolTip = "Išskleidimas";
            }
        }
        base.OnPreRender(e);
    }

    protected void imageButton_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
        var node = MyPage.ExpandedNodes.Find(TreeNode);
        if (node != null) {
            MyPage.ExpandedNodes.Remove(node);
        } else {
            MyPage.ExpandedNodes.Add(TreeNode);
        }
        MyPage.MainDataSource.SetSql(MyPage.SqlMain());
        MyPage.MainRepeater.DataBind();
    }

    IExpandablePage MyPage { get { return (IExpandablePage)Page; } }

    public int NodeId {
        get { return (int)ViewState["Id"]; }
        set { ViewState["Id"] = value; }
    }

    public int? ParentId {
        get { return ViewState["ParentId"] as int?; }
        set { ViewState["ParentId"] = value; }
    }

    public bool Group {
        get { return (bool)ViewState["Group"]; }
        set { ViewState["Group"] = value; }
    }

    /// <summary>
    /// One Node instance is reused, and TreeNode refreshes its fields from view state on every
    /// read.
    /// </summary>
    Node treeNode = new Node();

    Node TreeNode {
        get {
            treeNode.Id = NodeId;
            treeNode.ParentId = ParentId;
            return treeNode;
        }
    }
}
