<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="PrgRprCmpFctData.aspx.cs" Inherits="PrgRprCmpFctData" %>
<script runat="server">
    // A part's lines are bound with its row, before their SQL is set: until then they stay empty.
    // Mono keeps the connection a data source first opened with, so the lines take the page's.
    protected void dtSrcMainItems_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        if (string.IsNullOrEmpty(e.Command.CommandText)) e.Cancel = true;
        else e.Command.Connection.ConnectionString = dtSrcMain.ConnectionString;
    }
</script>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcMain" runat="server" />
    <asp:Repeater ID="rMain" runat="server" DataSourceID="dtSrcMain" OnItemDataBound="rMain_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr>
                    <th><uc:HeaderExpander runat="server" /></th><th>Kodas</th><th>Pavadinimas</th><th>Įmonės duomenys</th>
                    <th>Prieš audito korekcijas</th><th>Audito korekcijos</th><th>Po audito korekcijų</th><th>Skirtumas</th><th>Dokumentas</th>
                </tr>
        </HeaderTemplate>
        <ItemTemplate>
            <asp:SqlDataSource ID="dtSrcMainItems" runat="server" ConnectionString="Data Source=." OnSelecting="dtSrcMainItems_Selecting" />
            <asp:Repeater ID="rMainItems" runat="server" DataSourceID="dtSrcMainItems" OnItemDataBound="rMainItems_ItemDataBound">
                <ItemTemplate>
                    <tr>
                        <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                        <td><%# Eval("FllCode") %></td>
                        <td><%# Eval("Name") %></td>
                        <td runat="server"><lv:Cell runat="server" TableId="BlnProfit" ColumnId="ClnBlnBfrAdtSum" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:N2}" WriteNegative='<%# !Convert.ToBoolean(Eval("Debit")) %>' Editable='<%# !Convert.ToBoolean(Eval("Accumulative")) %>' Text='<%# Eval("ClnBlnBfrAdtSum", "{0:N2}") %>' Value='<%# Eval("ClnBlnBfrAdtSum") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftClnCrrAdtTime" RowId='<%# Eval("Id") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("RmnAftClnCrrAdtTime", "{0:N2}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="CrrDfr" RowId='<%# Eval("Id") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("CrrDfr", "{0:N2}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftCrrAdtTime" RowId='<%# Eval("Id") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("RmnAftCrrAdtTime", "{0:N2}") %>' /></td>
                        <td runat="server"><lv:Cell runat="server" ColumnId="Dfr" RowId='<%# Eval("Id") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("Dfr", "{0:N2}") %>' /></td>
                        <td><asp:HyperLink runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("Description") %>' /></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
            <tr>
                <th colspan="3"><%# Eval("Description") %></th>
                <td runat="server"><lv:Cell runat="server" ColumnId="ClnBlnBfrAdtSum" RowId='<%# Eval("Type") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("ClnBlnBfrAdtSum", "{0:N2}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftClnCrrAdtTime" RowId='<%# Eval("Type") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("RmnAftClnCrrAdtTime", "{0:N2}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="CrrDfr" RowId='<%# Eval("Type") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("CrrDfr", "{0:N2}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="RmnAftCrrAdtTime" RowId='<%# Eval("Type") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("RmnAftCrrAdtTime", "{0:N2}") %>' /></td>
                <td runat="server"><lv:Cell runat="server" ColumnId="Dfr" RowId='<%# Eval("Type") %>' FormatExpression="{0:N2}" Editable="false" Text='<%# Eval("Dfr", "{0:N2}") %>' /></td>
                <td></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
