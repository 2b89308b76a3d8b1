/*
 * Fills an error page on first load. The HTML-encoded errorSrc value goes into a label, and it
 * becomes the back link only if SameSiteUrlOrNull accepts it. The message comes from ErrorMessage,
 * which is also kept in Session["ErrorMsg2"]; failing that, from the session entry; failing that,
 * from the encoded errorMsg value. ErrorMessage is then cleared.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Error : LantaVio.TorbetoPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
			
			lblErrorSource.Text = HttpUtility.HtmlEncode(Request.QueryString["errorSrc"]);
            hplBack.NavigateUrl = SameSiteUrlOrNull(Request.QueryString["errorSrc"]);

            if(this.ErrorMessage != "") {
                lblErrorMsg.Text = this.ErrorMessage;
                Session["ErrorMsg2"] = this.ErrorMessage; 
            }
            else if (!string.IsNullOrEmpty(Session["ErrorMsg2"] as string)) {
                lblErrorMsg.Text = (string)Session["ErrorMsg2"];
            } else if (lblErrorMsg.Text == "" && Request.QueryString["errorMsg"] != null) {
                lblErrorMsg.Text = HttpUtility.HtmlEncode(Request.QueryString["errorMsg"]);
            }
            this.ErrorMessage = "";
        }
    }

    private string SameSiteUrlOrNull(string url)
    {
        if (string.IsNullOrEmpty(url)) return url;
        foreach (char c in url) {
            // Any control character rejects the whole value.
            if (char.IsControl(c)) return null;
        }
        Uri uri;
        // Absolute addresses pass only with an http or https scheme and the same host as this
        // request, compared case-insensitively. A rooted path is not one, though Mono reads it as a file's.
        if (!url.StartsWith("/") && Uri.TryCreate(url, UriKind.Absolute, out uri)) {
            bool webScheme = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
            return webScheme && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase) ? url : null;
        }
        // Protocol-relative and backslash-led forms are refused as relative links.
        if (url.StartsWith("//") || url.StartsWith("\\") || url.StartsWith("/\\")) return null;
        int colon = url.IndexOf(':');
        int pathEnd = url.IndexOfAny(new[] { '/', '?', '#' });
        // A colon before any '/', '?' or '#' marks a scheme: "javascript:x" has its colon at 10
        // and no path character, so it is refused, while "a/b:c" passes.
        if (colon >= 0 && (pathEnd < 0 || colon < pathEnd)) return null;
        return url;
    }

    protected override bool NeedControls() { 
        return false; 
    }

    protected override bool NeedServiceLink() {
        return false;
    }
}
