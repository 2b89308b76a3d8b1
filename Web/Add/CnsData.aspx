<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="CnsData.aspx.cs" Inherits="CnsData" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcCnsDtLines" runat="server" />
    <table class="dataTable">
        <tr><th>Eil.</th><th>Data</th><th>Nr., pavadinimas</th><th>Komentaras</th><th>Pastabos</th><th></th></tr>
        <asp:Repeater ID="grdCnsDtLines" runat="server" DataSourceID="dtSrcCnsDtLines">
            <ItemTemplate>
                <tr>
                    <td><%# Container.ItemIndex + 1 %></td>
                    <td runat="server"><lv:Cell runat="server" TableId="CnsDtLines" ColumnId="Date" RowId='<%# Eval("Id") %>' FieldType="Date" FormatExpression="{0}" Text='<%# Eval("Date", "{0:d}") %>' Value='<%# Eval("Date", "{0:d}") %>' /></td>
                    <td runat="server"><lv:Cell runat="server" TableId="CnsDtLines" ColumnId="NoTitle" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("NoTitle") %>' Value='<%# Eval("NoTitle") %>' /></td>
                    <td runat="server"><lv:Cell runat="server" TableId="CnsDtLines" ColumnId="Comment" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("Comment") %>' Value='<%# Eval("Comment") %>' /></td>
                    <td runat="server"><lv:Cell runat="server" TableId="CnsDtLines" ColumnId="Note" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("Note") %>' Value='<%# Eval("Note") %>' /></td>
                    <td><asp:LinkButton runat="server" CommandName="Delete" CommandArgument='<%# Eval("Id") %>' Text="Šalinti" CausesValidation="false" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <asp:Button ID="newLine" runat="server" Text="Nauja eilutė" OnClick="newLine_Click" />
    <asp:Label ID="myErrMsg" runat="server" CssClass="error" />
</asp:Content>
