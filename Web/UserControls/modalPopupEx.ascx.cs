/*
 * Holds a popup's body text and, when Enabled, points an outside hyperlink at a client-side
 * ShowPopup call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Torbeto.Domain;

public partial class UserControls_modalPopupEx : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public string HeaderText { get; set; }

    public string BodyText
    {
        get { return this.body.Text; }
        set { this.body.Text = value; }

    }

    public HyperLink ShowPopupLink { get; set; }

    public bool Enabled { get; set; }

    protected override void OnPreRender(EventArgs e)
    {
        // Runs at pre-render so the link uses pMtdReference's final ClientID; when disabled, the
        // link is left unchanged.
        if (Enabled && ShowPopupLink != null)
            this.ShowPopupLink.NavigateUrl = DomainHelpers.Arguments("javascript:ShowPopup('{0}','{1}')", this.pMtdReference.ClientID, this.HeaderText);
        base.OnPreRender(e);
    }
}
