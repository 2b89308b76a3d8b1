<%@ Application Language="C#" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        Torbeto.Infrastructure.Locator.Configure();
    }
</script>
