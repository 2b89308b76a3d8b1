<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        Torbeto.Infrastructure.Locator.Configure();
    }

    // A page that fails shows ~/Error.aspx with the error's message (TorbetoPage.SetErrorMessage) and the page it came from.
    void Application_Error(object sender, EventArgs e)
    {
        var page = Context.Handler as LantaVio.TorbetoPage;
        if (page == null || Context.Session == null || Request.Path.EndsWith("/Error.aspx", StringComparison.OrdinalIgnoreCase)) return;
        var error = Server.GetLastError();
        page.SetErrorMessage((error.InnerException ?? error).Message);
        Server.ClearError();
        Response.Redirect("~/Error.aspx?errorSrc=" + Server.UrlEncode(Request.RawUrl));
    }
</script>
