<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="FldAudit.aspx.cs" Inherits="FldAudit" %>
<script runat="server">
    // A line's accounts and an account's comments are bound with their row, before their SQL is set:
    // until then they stay empty. Mono keeps the connection a data source first opened with, so they take the page's.
    protected void dtSrcNested_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcBlnProfit.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Message ID="ErrorMsg" runat="server" Type="Error" />
    <asp:SqlDataSource ID="dtSrcBlnProfit" runat="server" />
    <asp:Repeater ID="rptBlnProfit" runat="server" DataSourceID="dtSrcBlnProfit" OnItemDataBound="rptBlnProfit_ItemDataBound">
        <ItemTemplate>
            <asp:SqlDataSource ID="dtSrcBlnProfitItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcNested_Selecting" />
            <table class="dataTable">
                <asp:Repeater runat="server" DataSourceID="dtSrcBlnProfitItems" OnItemDataBound="rptBlnProfitItems_ItemDataBound">
                    <HeaderTemplate>
                        <tr><th colspan="8"><%# DataBinder.Eval(((RepeaterItem)Container.NamingContainer.NamingContainer).DataItem, "Name") %><asp:HiddenField ID="hfParentId" runat="server" Value='<%# DataBinder.Eval(((RepeaterItem)Container.NamingContainer.NamingContainer).DataItem, "Id") %>' /></th></tr>
                        <tr><th>Sąskaita</th><th>Pavadinimas</th><th>Apskaitos duomenys</th><th>Audito rezultatai</th><th>Skirtumas</th><th>Nepatikrinta suma</th><th>Nepatikrinta, %</th><th>Komentarai</th></tr>
                    </HeaderTemplate>
                    <ItemTemplate>
                        <tr>
                            <td><%# Eval("No") %></td>
                            <td><%# Eval("Name") %></td>
                            <td><%# Eval("AcnData", "{0:#,##0.00}") %></td>
                            <td><%# Eval("AdtResults", "{0:#,##0.00}") %></td>
                            <td><%# Eval("Dfr", "{0:#,##0.00}") %></td>
                            <td><%# Eval("VrfAmount", "{0:#,##0.00}") %></td>
                            <td><%# Eval("VrfPercents", "{0:P2}") %></td>
                            <td>
                                <asp:SqlDataSource ID="dtSrcBlnProfitComments" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcNested_Selecting" />
                                <asp:BulletedList ID="blComments" runat="server" DataSourceID="dtSrcBlnProfitComments" DataTextField="Comment" />
                            </td>
                        </tr>
                    </ItemTemplate>
                    <FooterTemplate>
                        <tr>
                            <th colspan="2">Iš viso</th>
                            <td id="tdAcnData" runat="server"></td>
                            <td id="tdAdtResults" runat="server"></td>
                            <td id="tdDfr" runat="server"></td>
                            <td id="tdVrfAmount" runat="server"></td>
                            <td id="tdVrfPercents" runat="server"></td>
                            <td></td>
                        </tr>
                        <tr>
                            <th colspan="2">Patikrinimas</th>
                            <td id="tdVerification" runat="server"></td>
                            <th colspan="2">Komentaras</th>
                            <td runat="server" colspan="3"><lv:Cell ID="fcAdtPrgSmrComment" runat="server" TableId="BlnProfit" ColumnId="AdtPrgSmrComment" MaxLength="500" /></td>
                        </tr>
                    </FooterTemplate>
                </asp:Repeater>
            </table>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
