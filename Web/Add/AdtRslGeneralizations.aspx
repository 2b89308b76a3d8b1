<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="AdtRslGeneralizations.aspx.cs" Inherits="AdtRslGeneralizations" %>
<script runat="server">
    // An assertion's procedures are bound with its row, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the procedures take the page's.
    protected void dtSrcAdtProcedures_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcAdtPrgSummaries.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtRslGeneralizations" runat="server" />
    <asp:Repeater ID="rptAdtRslGeneralizations" runat="server" DataSourceID="dtSrcAdtRslGeneralizations" OnItemDataBound="rptAdtRslGeneralizations_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th>Nr.</th><th>Teiginys</th><th>Dokumentas</th><th>Suma</th><th>Komentaras</th><th>Išvada</th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <asp:SqlDataSource ID="dtSrcAdtProcedures" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcAdtProcedures_Selecting" />
            <tr><td rowspan='<%# RowSpan(Eval("AssertionId")) %>'><%# rowNo++ %></td><td colspan="5"><%# Eval("Description") %></td></tr>
            <asp:Repeater ID="rptAdtRslGnrPrgProcedures" runat="server" DataSourceID="dtSrcAdtProcedures" OnItemDataBound="rptAdtRslGnrPrgProcedures_ItemDataBound">
                <ItemTemplate>
                    <tr>
                        <td></td>
                        <td><asp:HyperLink ID="hlDocument" runat="server" NavigateUrl='<%# Eval("DocWebFrmFlName") %>' Text='<%# Eval("DocDescription") %>' /></td>
                        <td><asp:Label ID="ltrSum" runat="server" Text='<%# Eval("Sum", "{0:#,##0.00}") %>' /></td>
                        <td><asp:Label ID="ltrComment" runat="server" Text='<%# Eval("Comment") %>' /></td>
                        <td><asp:Label ID="ltrConclusion" runat="server" Text='<%# Eval("Conclusion") %>' /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
            <tr><td>Išvada</td><td colspan="4"><%# Eval("Conclusion") %></td></tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <asp:SqlDataSource ID="dtSrcAdtPrgSummaries" runat="server" />
    <table class="dataTable">
        <asp:Repeater ID="rptAdtPrgSummaries" runat="server" DataSourceID="dtSrcAdtPrgSummaries">
            <ItemTemplate><tr><th><%# Eval("Description") %></th><td><%# Eval("Comment") %></td></tr></ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
