<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="IncExpAnalysis.aspx.cs" Inherits="IncExpAnalysis" %>
<script runat="server">
    // The lines, a line's accounts and an account's months are bound before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the nested ones take the page's.
    protected void dtSrc_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcBlnProfit.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcBlnProfit" runat="server" OnSelecting="dtSrc_Selecting" />
    <asp:Repeater ID="rptMain" runat="server" DataSourceID="dtSrcBlnProfit" OnItemDataBound="rptMain_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th>Sąskaita</th><th>Pavadinimas</th><th>1</th><th>2</th><th>3</th><th>4</th><th>5</th><th>6</th><th>7</th><th>8</th><th>9</th><th>10</th><th>11</th><th>12</th><th>Po kliento korekcijų</th><th>%</th><th>Po audito korekcijų</th><th>%</th><th>Komentaras</th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr><th colspan="19"><%# Eval("FllName") %></th></tr>
            <asp:SqlDataSource ID="dtSrcMainItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrc_Selecting" />
            <asp:Repeater runat="server" DataSourceID="dtSrcMainItems" OnItemDataBound="rptMainItems_ItemDataBound">
                <HeaderTemplate>
                    <asp:HiddenField ID="hfBlnProfitId" runat="server" Value='<%# DataBinder.Eval(((RepeaterItem)Container.NamingContainer.NamingContainer).DataItem, "Id") %>' />
                    <asp:HiddenField ID="hfDebit" runat="server" Value='<%# DataBinder.Eval(((RepeaterItem)Container.NamingContainer.NamingContainer).DataItem, "Debit") %>' />
                </HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><%# Eval("No") %></td><td><%# Eval("Name") %></td>
                        <asp:SqlDataSource ID="dtSrcMainItemsMonths" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrc_Selecting" />
                        <asp:Repeater runat="server" DataSourceID="dtSrcMainItemsMonths">
                            <ItemTemplate><td><%# Eval("Total", "{0:#,##0.00}") %> <%# Eval("SalesPercent", "{0:P2}") %></td></ItemTemplate>
                        </asp:Repeater>
                        <td><%# Eval("RmnAftClient", "{0:#,##0.00}") %></td><td><%# Eval("RmnAftClientPercent", "{0:P2}") %></td>
                        <td><%# Eval("RmnAftCorections", "{0:#,##0.00}") %></td><td><%# Eval("RmnAftCorectionsPercent", "{0:P2}") %></td>
                        <td><%# Eval("TrnComment") %></td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate>
                    <tr><th colspan="2">Iš viso</th><td><asp:Label ID="lblM1" runat="server" /> <asp:Label ID="lblP1" runat="server" /></td><td><asp:Label ID="lblM2" runat="server" /> <asp:Label ID="lblP2" runat="server" /></td><td><asp:Label ID="lblM3" runat="server" /> <asp:Label ID="lblP3" runat="server" /></td><td><asp:Label ID="lblM4" runat="server" /> <asp:Label ID="lblP4" runat="server" /></td><td><asp:Label ID="lblM5" runat="server" /> <asp:Label ID="lblP5" runat="server" /></td><td><asp:Label ID="lblM6" runat="server" /> <asp:Label ID="lblP6" runat="server" /></td><td><asp:Label ID="lblM7" runat="server" /> <asp:Label ID="lblP7" runat="server" /></td><td><asp:Label ID="lblM8" runat="server" /> <asp:Label ID="lblP8" runat="server" /></td><td><asp:Label ID="lblM9" runat="server" /> <asp:Label ID="lblP9" runat="server" /></td><td><asp:Label ID="lblM10" runat="server" /> <asp:Label ID="lblP10" runat="server" /></td><td><asp:Label ID="lblM11" runat="server" /> <asp:Label ID="lblP11" runat="server" /></td><td><asp:Label ID="lblM12" runat="server" /> <asp:Label ID="lblP12" runat="server" /></td><td><asp:Label ID="lblRmnAftClient" runat="server" /></td><td><asp:Label ID="lblRmnAftClientPercent" runat="server" /></td><td><asp:Label ID="lblRmnAftCorrections" runat="server" /></td><td><asp:Label ID="lblRmnAftCorrectionsPercent" runat="server" /></td><td></td></tr>
                </FooterTemplate>
            </asp:Repeater>
        </ItemTemplate>
        <FooterTemplate>
                <tr><th colspan="2">Pardavimo sąnaudos</th><td><asp:Label ID="lblM1" runat="server" /> <asp:Label ID="lblP1" runat="server" /></td><td><asp:Label ID="lblM2" runat="server" /> <asp:Label ID="lblP2" runat="server" /></td><td><asp:Label ID="lblM3" runat="server" /> <asp:Label ID="lblP3" runat="server" /></td><td><asp:Label ID="lblM4" runat="server" /> <asp:Label ID="lblP4" runat="server" /></td><td><asp:Label ID="lblM5" runat="server" /> <asp:Label ID="lblP5" runat="server" /></td><td><asp:Label ID="lblM6" runat="server" /> <asp:Label ID="lblP6" runat="server" /></td><td><asp:Label ID="lblM7" runat="server" /> <asp:Label ID="lblP7" runat="server" /></td><td><asp:Label ID="lblM8" runat="server" /> <asp:Label ID="lblP8" runat="server" /></td><td><asp:Label ID="lblM9" runat="server" /> <asp:Label ID="lblP9" runat="server" /></td><td><asp:Label ID="lblM10" runat="server" /> <asp:Label ID="lblP10" runat="server" /></td><td><asp:Label ID="lblM11" runat="server" /> <asp:Label ID="lblP11" runat="server" /></td><td><asp:Label ID="lblM12" runat="server" /> <asp:Label ID="lblP12" runat="server" /></td><td><asp:Label ID="lblRmnAftClient" runat="server" /></td><td><asp:Label ID="lblRmnAftClientPercent" runat="server" /></td><td><asp:Label ID="lblRmnAftCorrections" runat="server" /></td><td><asp:Label ID="lblRmnAftCorrectionsPercent" runat="server" /></td><td></td></tr>
                <tr><th colspan="2">Pardavimo rezultatas</th><td><asp:Label ID="lM1" runat="server" /> <asp:Label ID="lP1" runat="server" /></td><td><asp:Label ID="lM2" runat="server" /> <asp:Label ID="lP2" runat="server" /></td><td><asp:Label ID="lM3" runat="server" /> <asp:Label ID="lP3" runat="server" /></td><td><asp:Label ID="lM4" runat="server" /> <asp:Label ID="lP4" runat="server" /></td><td><asp:Label ID="lM5" runat="server" /> <asp:Label ID="lP5" runat="server" /></td><td><asp:Label ID="lM6" runat="server" /> <asp:Label ID="lP6" runat="server" /></td><td><asp:Label ID="lM7" runat="server" /> <asp:Label ID="lP7" runat="server" /></td><td><asp:Label ID="lM8" runat="server" /> <asp:Label ID="lP8" runat="server" /></td><td><asp:Label ID="lM9" runat="server" /> <asp:Label ID="lP9" runat="server" /></td><td><asp:Label ID="lM10" runat="server" /> <asp:Label ID="lP10" runat="server" /></td><td><asp:Label ID="lM11" runat="server" /> <asp:Label ID="lP11" runat="server" /></td><td><asp:Label ID="lM12" runat="server" /> <asp:Label ID="lP12" runat="server" /></td><td><asp:Label ID="lRmnAftClient" runat="server" /></td><td><asp:Label ID="lRmnAftClientPercent" runat="server" /></td><td><asp:Label ID="lRmnAftCorrections" runat="server" /></td><td><asp:Label ID="lRmnAftCorrectionsPercent" runat="server" /></td><td></td></tr>
            </table>
        </FooterTemplate>
    </asp:Repeater>
    <table class="dataTable">
        <tr><th colspan="19"><%# _OtherActivities.Name %></th></tr>
        <tr><th>Sąskaita</th><th>Pavadinimas</th><th>1</th><th>2</th><th>3</th><th>4</th><th>5</th><th>6</th><th>7</th><th>8</th><th>9</th><th>10</th><th>11</th><th>12</th><th>Po kliento korekcijų</th><th>%</th><th>Po audito korekcijų</th><th>%</th><th>Komentaras</th></tr>
        <asp:Repeater ID="RptVI" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# ((Account)Container.DataItem).Number %></td><td><%# ((Account)Container.DataItem).Name %></td>
                    <asp:Repeater runat="server" DataSource='<%# ((Account)Container.DataItem).Results %>'><ItemTemplate><td><%# string.Format("{0:#,##0.00}", ((MonthResult)Container.DataItem).Total) %> <%# string.Format("{0:P2}", ((MonthResult)Container.DataItem).Percent) %></td></ItemTemplate></asp:Repeater>
                    <td><%# string.Format("{0:#,##0.00}", ((Account)Container.DataItem).RmnAftClient) %></td><td><%# string.Format("{0:P2}", ((Account)Container.DataItem).RmnAftClientPercent) %></td><td><%# string.Format("{0:#,##0.00}", ((Account)Container.DataItem).RmnAftCorrections) %></td><td><%# string.Format("{0:P2}", ((Account)Container.DataItem).RmnAftCorrectionsPercent) %></td>
                    <td><%# ((Account)Container.DataItem).TrnComment %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><th colspan="2">Veiklos pelnas (nuostoliai)</th><asp:Repeater runat="server" DataSource='<%# _EBIT.Results %>'><ItemTemplate><td><%# string.Format("{0:#,##0.00}", ((MonthResult)Container.DataItem).Total) %> <%# string.Format("{0:P2}", ((MonthResult)Container.DataItem).Percent) %></td></ItemTemplate></asp:Repeater><td><%# string.Format("{0:#,##0.00}", _EBIT.RmnAftClient) %></td><td><%# string.Format("{0:P2}", _EBIT.RmnAftClientPercent) %></td><td><%# string.Format("{0:#,##0.00}", _EBIT.RmnAftCorrections) %></td><td><%# string.Format("{0:P2}", _EBIT.RmnAftCorrectionsPercent) %></td><td></td></tr>
    </table>
    <table class="dataTable">
        <tr><th colspan="19"><%# _FIActivities.Name %></th></tr>
        <tr><th>Sąskaita</th><th>Pavadinimas</th><th>1</th><th>2</th><th>3</th><th>4</th><th>5</th><th>6</th><th>7</th><th>8</th><th>9</th><th>10</th><th>11</th><th>12</th><th>Po kliento korekcijų</th><th>%</th><th>Po audito korekcijų</th><th>%</th><th>Komentaras</th></tr>
        <asp:Repeater ID="RptVII" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# ((Account)Container.DataItem).Number %></td><td><%# ((Account)Container.DataItem).Name %></td>
                    <asp:Repeater runat="server" DataSource='<%# ((Account)Container.DataItem).Results %>'><ItemTemplate><td><%# string.Format("{0:#,##0.00}", ((MonthResult)Container.DataItem).Total) %> <%# string.Format("{0:P2}", ((MonthResult)Container.DataItem).Percent) %></td></ItemTemplate></asp:Repeater>
                    <td><%# string.Format("{0:#,##0.00}", ((Account)Container.DataItem).RmnAftClient) %></td><td><%# string.Format("{0:P2}", ((Account)Container.DataItem).RmnAftClientPercent) %></td><td><%# string.Format("{0:#,##0.00}", ((Account)Container.DataItem).RmnAftCorrections) %></td><td><%# string.Format("{0:P2}", ((Account)Container.DataItem).RmnAftCorrectionsPercent) %></td>
                    <td><%# ((Account)Container.DataItem).TrnComment %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><th colspan="2">Įprastinės veiklos pelnas (nuostoliai)</th><asp:Repeater runat="server" DataSource='<%# _NrmActPrfLss.Results %>'><ItemTemplate><td><%# string.Format("{0:#,##0.00}", ((MonthResult)Container.DataItem).Total) %> <%# string.Format("{0:P2}", ((MonthResult)Container.DataItem).Percent) %></td></ItemTemplate></asp:Repeater><td><%# string.Format("{0:#,##0.00}", _NrmActPrfLss.RmnAftClient) %></td><td><%# string.Format("{0:P2}", _NrmActPrfLss.RmnAftClientPercent) %></td><td><%# string.Format("{0:#,##0.00}", _NrmActPrfLss.RmnAftCorrections) %></td><td><%# string.Format("{0:P2}", _NrmActPrfLss.RmnAftCorrectionsPercent) %></td><td></td></tr>
    </table>
</asp:Content>
