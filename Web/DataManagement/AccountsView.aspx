<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AccountsView.aspx.cs" Inherits="AccountsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAccounts" runat="server" />
    <p><a href="AccountsEdit.aspx">Naujas įrašas</a></p>
    <uc:Message ID="InfoMsg" runat="server" Type="Info" />
    <asp:SqlDataSource ID="dtSrcYes" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            Tik sąskaitos be apyvartų <lv:FDropDownList ID="ddlYes" runat="server" EmptyValue="-1" DataSourceID="dtSrcYes" DataTextField="text" DataValueField="value" />
        </FieldsTemplate>
    </uc:Filter>
    <p>
        <asp:Button runat="server" Text="Panaikinti apyvartas" OnClick="TurnoverCleanup" />
        <asp:Button runat="server" Text="Panaikinti apyvartų komentarus" OnClick="TurnoverCommentsCleanup" />
        <asp:Button runat="server" Text="Panaikinti sąskaitas be apyvartų" OnClick="EmptyAccountDelete" />
    </p>
    <asp:UpdatePanel ID="updGrdAccounts" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Kodas</th><th>Nr.</th><th>Pavadinimas</th><th>Audito sritis</th><th>Balanso ar pelno eilutė</th><th></th></tr>
        <asp:Repeater ID="rAccounts" runat="server" DataSourceID="dtSrcAccounts">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='AccountsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("FllCode") %></a></td><td><%# Eval("No") %></td><td><%# Eval("Name") %></td><td><%# Eval("AdtField") %></td><td><%# Eval("BlnProfit") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="7" class="errorMessage"></td></tr>
    </table>
    </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
