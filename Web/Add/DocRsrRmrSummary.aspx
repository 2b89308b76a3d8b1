<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="DocRsrRmrSummary.aspx.cs" Inherits="DocRsrRmrSummary" %>
<script runat="server">
    // A document's remarks are bound with its row, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the remarks take the page's.
    protected void dtSrcRptDocumentsItems_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcRptDocuments.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcRptDocuments" runat="server" />
    <table class="dataTable">
        <asp:Repeater ID="rptDocuments" runat="server" DataSourceID="dtSrcRptDocuments" OnItemDataBound="rptDocuments_ItemDataBound">
            <ItemTemplate>
                <tr><th colspan="2"><asp:HyperLink runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("Description") %>' /></th></tr>
                <asp:SqlDataSource ID="dtSrcRptDocumentsItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcRptDocumentsItems_Selecting" />
                <asp:Repeater ID="rptDocRsrRmr" runat="server" DataSourceID="dtSrcRptDocumentsItems" OnItemDataBound="rptDocRsrRmr_ItemDataBound">
                    <ItemTemplate>
                        <tr><td><%# Eval("Description") %></td><td><asp:Literal ID="ltrComment" runat="server" Text='<%# Eval("Comment") %>' /></td></tr>
                    </ItemTemplate>
                </asp:Repeater>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <asp:SqlDataSource ID="dtSrcRptAdtConclusions" runat="server" />
    <table class="dataTable">
        <tr><th>Nr.</th><th>Išvada</th><th>Komentaras</th></tr>
        <asp:Repeater ID="rptAdtConclusions" runat="server" DataSourceID="dtSrcRptAdtConclusions" OnItemDataBound="rptDocRsrRmr_ItemDataBound">
            <ItemTemplate>
                <tr><td><%# Eval("No") %></td><td><%# Eval("Description") %></td><td><asp:Literal ID="ltrComment" runat="server" Text='<%# Eval("Comment") %>' /></td></tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
