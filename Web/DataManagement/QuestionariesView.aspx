<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="QuestionariesView.aspx.cs" Inherits="DataManagement_QuestionariesView" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcQuestionaries" runat="server" />
    <p><a href="QuestionariesEdit.aspx">Naujas įrašas</a></p>
    <asp:SqlDataSource ID="dtSrcQuestionariesFilter" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            Klausimynas <lv:FDropDownList ID="ddlFilter" runat="server" EmptyValue="" DataSourceID="dtSrcQuestionariesFilter" DataTextField="Text" DataValueField="Value" />
        </FieldsTemplate>
    </uc:Filter>
    <asp:UpdatePanel ID="updQuestionaries" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
    <table class="dataTable">
        <tr><th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Klausimas</th><th>Metodinė nuoroda</th><th></th></tr>
        <asp:Repeater ID="rQuestionaries" runat="server" DataSourceID="dtSrcQuestionaries">
            <ItemTemplate>
                <tr>
                    <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td><td><a href='QuestionariesEdit.aspx?id=<%# Eval("Id") %>'><%# Eval("RecursiveNo") %></a></td><td><%# Eval("Question") %></td><td><%# Eval("MtdReference") %></td>
                    <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" ToolTip="Ištrinti" CommandArgument='<%# Eval("Id") %>' OnClick="DeleteClicked" /></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
        <tr><td id="tdError" runat="server" colspan="5" class="errorMessage"></td></tr>
    </table>
    </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
