/*
 * Per-row toggle like the page-level one, but it works against one expandable context picked by
 * Index from the page, so several independent trees can share a page. Pre-render sets the plus or
 * minus image from that context's expanded set. A click toggles the node and rebinds that
 * context's repeater with its SQL.
 */
using System;
using System.Web.UI.WebControls;
using LantaVio;

public partial class ItemExpanderIndex : System.Web.UI.UserControl {
    const string plusUrl = "../Images/plus.png";
    const string minusUrl = "../Images/minus.png";

    protected override void OnPreRender(EventArgs e) {
        // Non-group rows hide the button.
        Visible = Group;
        if (MyContext.ExpandedNodes.AllExpanded && Group) {
            MyContext.ExpandedNodes.Add(TreeNode);
            imageButton.ImageUrl = minusUrl;
            imageButton.ToolTip = "Suskleidimas";
        } else {
            var node = MyContext.ExpandedNodes.Find(TreeNode);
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
        // Remove gets the node returned by Find, not the reused TreeNode instance.
        var node = MyContext.ExpandedNodes.Find(TreeNode);
        if (node != null) {
            MyContext.ExpandedNodes.Remove(node);
        } else {
            MyContext.ExpandedNodes.Add(TreeNode);
        }
        MyContext.DataSource.SetSql(MyContext.SqlMain);
        MyContext.Repeater.DataBind();
    }
    Expander.ExpandableContext MyContext { get { return ((Expander.IExpandablePageIndex)Page)[Index]; } }

    public int NodeId {
        get { return (int)ViewState["Id"]; }
        set { ViewState["Id"] = value; }
    }

    public int? ParentId {
        // The as-cast lets ParentId read back null when the key was never set, instead of
        // throwing.
        get { return ViewState["ParentId"] as int?; }
        set { ViewState["ParentId"] = value; }
    }

    public bool Group {
        get { return (bool)ViewState["Group"]; }
        set { ViewState["Group"] = value; }
    }

    Expander.Node treeNode = new Expander.Node();

    Expander.Node TreeNode {
        get {
            treeNode.Id = NodeId;
            treeNode.ParentId = ParentId;
            return treeNode;
        }
    }
    /// <summary>
    /// Index, NodeId and Group must be set before use, because unboxing a missing view state key
    /// throws.
    /// </summary>
    public int Index {
        get { return (int)ViewState["Index"]; }
        set { ViewState["Index"] = value; }
    }
}
