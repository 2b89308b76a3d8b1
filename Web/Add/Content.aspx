<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Content.aspx.cs" Inherits="Content" %>
<script runat="server">
    // A row's user lists are bound with the row, before its SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the lists take the page's.
    protected void sdsUsers_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = sdsContent.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="sdsContent" runat="server" />
    <table class="dataTable content">
        <tr>
            <th><uc:HeaderExpander ID="expList" runat="server" /></th>
            <th>Nr.</th>
            <th>Dokumentas</th>
            <th>Bylos</th>
            <th>Atliko</th>
            <th>Atlikta</th>
            <th>Peržiūrėjo</th>
            <th>Peržiūrėta</th>
            <th>Komentaras</th>
        </tr>
        <asp:Repeater ID="rptContent" runat="server" DataSourceID="sdsContent" OnItemDataBound="rptDocuments_ItemDataBound">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("IdT") %>' ParentId='<%# Eval("ParentIdT") as int? %>' Group='<%# Eval("Group").ToString() == "1" %>' /></td>
                    <td id="tdDocCode" runat="server" class="documentNo"><asp:Literal ID="ltrGrpNo" runat="server" Visible="false" Text='<%# Eval("DocCode") %>' /><%# Eval("Group").ToString() == "1" ? "" : Eval("DocCode") %></td>
                    <td id="tdDescription" runat="server"><asp:HyperLink ID="lnkForm" runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("Description") %>' /><%# Eval("Group").ToString() == "1" ? Eval("Description") : "" %></td>
                    <td id="td0" runat="server"><span id="addedDocuments" runat="server"><%# Eval("DocFileCount") %></span></td>
                    <td id="td1" runat="server">
                        <asp:SqlDataSource ID="sdsExcUsers" runat="server" ConnectionString="Data Source=." OnSelecting="sdsUsers_Selecting" />
                        <asp:Repeater runat="server" DataSourceID="sdsExcUsers"><ItemTemplate><div><%# Eval("UsrFllName") %></div></ItemTemplate></asp:Repeater>
                    </td>
                    <td id="td2" runat="server"><%# Eval("ExcDate", "{0:yyyy-MM-dd}") %></td>
                    <td id="td3" runat="server">
                        <asp:SqlDataSource ID="sdsVrfUsers" runat="server" ConnectionString="Data Source=." OnSelecting="sdsUsers_Selecting" />
                        <asp:Repeater runat="server" DataSourceID="sdsVrfUsers"><ItemTemplate><div><%# Eval("UsrFllName") %></div></ItemTemplate></asp:Repeater>
                    </td>
                    <td id="td4" runat="server"><%# Eval("VrfDate", "{0:yyyy-MM-dd}") %></td>
                    <td id="td5" runat="server"><%# Eval("Comment") %></td>
                    <td id="td6" runat="server"><%# Eval("Conclusion") %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <div id="emptyData" runat="server" visible="false">Dokumentų nėra.</div>
</asp:Content>
