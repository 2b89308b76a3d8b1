<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="MngAdtProceduresView.aspx.cs" Inherits="DataManagement_MngAdtProceduresView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtProcedures" runat="server" />
    <p><a href="MngAdtProceduresEdit.aspx">Naujas įrašas</a></p>
    <asp:SqlDataSource ID="dtSrcAdtProceduresGroups" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            Procedūrų grupė <lv:FDropDownList ID="ddlFilter" runat="server" EmptyValue="" DataSourceID="dtSrcAdtProceduresGroups" DataTextField="Text" DataValueField="Value" />
        </FieldsTemplate>
    </uc:Filter>
    <asp:UpdatePanel ID="updGrdAdtProcedures" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Procedūra</th><th>Audito sritis</th><th>Dokumentas</th><th>Atlieka</th><th></th></tr>
        <asp:Repeater ID="rAdtProcedures" runat="server" DataSourceID="dtSrcAdtProcedures">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='MngAdtProceduresEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("RecursiveNumber") %></a></td><td><%# Eval("Description") %></td><td><%# Eval("AuditField") %></td><td><%# Eval("Document") %></td><td><%# Eval("ExcUser") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="7" class="errorMessage"></td></tr>
    </table>
    </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
