<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="SgnDstEvlItemsView.aspx.cs" Inherits="DataManagement_SgnDstEvlItemsView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcSgnDstEvlItems" runat="server" />
    <p><a href="SgnDstEvlItemsEdit.aspx">Naujas įrašas</a></p>
    <asp:SqlDataSource ID="dtSrcSgnDstEvlItemsFilter" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            Vertinimas <lv:FDropDownList ID="ddlFilter" runat="server" EmptyValue="" DataSourceID="dtSrcSgnDstEvlItemsFilter" DataTextField="Text" DataValueField="Value" />
        </FieldsTemplate>
    </uc:Filter>
    <asp:UpdatePanel ID="updSgnDstEvlItems" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Klausimas</th><th>Vertinimas</th><th></th></tr>
        <asp:Repeater ID="rSgnDstEvlItems" runat="server" DataSourceID="dtSrcSgnDstEvlItems">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='SgnDstEvlItemsEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("ReqNo") %></a></td><td><%# Eval("Description") %></td><td><%# Eval("SgnDstEvaluationsName") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="5" class="errorMessage"></td></tr>
    </table>
    </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
