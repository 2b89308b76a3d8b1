<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="BlnOpening.aspx.cs" Inherits="BlnOpening" %>
<script runat="server">
    // A part's lines are bound with its row, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the lines take the page's.
    protected void dtSrcBlnOpeningItems_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcBlnOpening.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcBlnOpening" runat="server" />
    <asp:Repeater ID="rptBlnOpening" runat="server" DataSourceID="dtSrcBlnOpening" OnItemDataBound="rptBlnOpening_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th><uc:HeaderExpander runat="server" /></th><th>Kodas</th><th>Pavadinimas</th><th>Praėjusių metų finansinė atskaitomybė</th><th>Likutis metų pradžioje</th><th>Skirtumas</th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <asp:SqlDataSource ID="dtSrcBlnOpeningItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcBlnOpeningItems_Selecting" />
            <asp:Repeater runat="server" DataSourceID="dtSrcBlnOpeningItems" OnItemDataBound="rptBlnOpeningItems_ItemDataBound">
                <ItemTemplate>
                    <tr>
                        <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                        <td><%# Eval("FllCode") %></td>
                        <td><%# Eval("Name") %></td>
                        <td runat="server"><lv:Cell ID="fcLstYrFnnDtSum" runat="server" ColumnId="LstYrFnnDtSum" RowId='<%# Eval("Id") %>' FormatExpression="{0:#,##0.00}" TableId="BlnProfit" FieldType="Numeric" Editable='<%# !Convert.ToBoolean(Eval("Accumulative")) %>' CallFunction='<%# Convert.ToBoolean(Eval("Accumulative")) ? "ReadData" : "WriteData" %>' Value='<%# Eval("LstYrFnnDtSum") %>' Text='<%# Eval("LstYrFnnDtSum", "{0:#,##0.00}") %>' /></td>
                        <td runat="server"><lv:Cell ID="fcRemainderDiff" runat="server" ColumnId="IntBalance" RowId='<%# Eval("Id") %>' FormatExpression="{0:#,##0.00}" Editable="false" CallFunction="ReadData" Text='<%# Eval("IntBalance", "{0:#,##0.00}") %>' /></td>
                        <td runat="server"><lv:Cell ID="fcDiff" runat="server" ColumnId="Dfr" RowId='<%# Eval("Id") %>' FormatExpression="{0:#,##0.00}" Editable="false" CallFunction="ReadData" Text='<%# Eval("Dfr", "{0:#,##0.00}") %>' /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
            <tr>
                <th colspan="3"><%# Eval("Description") %></th>
                <td runat="server"><lv:Cell ID="fcLstYrFnnDtSum" runat="server" ColumnId="LstYrFnnDtSum" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" CallFunction="ReadFooter" Text='<%# Eval("LstYrFnnDtSum", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell ID="fcRemainderDiff" runat="server" ColumnId="IntBalance" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" CallFunction="ReadFooter" Text='<%# Eval("IntBalance", "{0:#,##0.00}") %>' /></td>
                <td runat="server"><lv:Cell ID="fcDiff" runat="server" ColumnId="Dfr" RowId='<%# Eval("Type") %>' FormatExpression="{0:#,##0.00}" Editable="false" CallFunction="ReadFooter" Text='<%# Eval("Dfr", "{0:#,##0.00}") %>' /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
