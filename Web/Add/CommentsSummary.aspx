<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Add_CommentsSummary.aspx.cs" Inherits="Add_CommentsSummary" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcUsers" runat="server" />
    <asp:SqlDataSource ID="dtForms" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            Nuo <lv:FDatePicker ID="dtFrom" runat="server" />
            Iki <lv:FDatePicker ID="dtTo" runat="server" />
            Forma <lv:FDropDownList ID="ddlForms" runat="server" EmptyValue="-1" DataSourceID="dtForms" DataTextField="text" DataValueField="value" />
            Vartotojas <lv:FDropDownList ID="ddlVrfUser" runat="server" EmptyValue="" DataSourceID="dtSrcUsers" DataTextField="text" DataValueField="value" />
        </FieldsTemplate>
    </uc:Filter>
    <asp:SqlDataSource ID="dtSrcCommentsSummary" runat="server" />
    <asp:UpdatePanel ID="upCommentsSummaries" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Repeater ID="rDocuments" runat="server" DataSourceID="dtSrcCommentsSummary" OnItemDataBound="rDocuments_ItemDataBound">
                <HeaderTemplate><table class="dataTable"></HeaderTemplate>
                <ItemTemplate>
                    <tr id="trRowSeperator" runat="server" visible="false"><td colspan="4">&nbsp;</td></tr>
                    <tr id="trDocumentHeader" runat="server" visible="false"><th colspan="4"><asp:HyperLink runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("Description") %>' /></th></tr>
                    <tr id="trColumnHeader" runat="server" visible="false"><td colspan="4"><%# Eval("TableId") %>.<%# Eval("ColumnId") %></td></tr>
                    <tr>
                        <td><%# Eval("DtTime", "{0:yyyy-MM-dd HH:mm}") %></td>
                        <td><%# Eval("FllName") %></td>
                        <td><%# Eval("Comment") %></td>
                        <td><asp:ImageButton runat="server" ImageUrl="~/Images/Delete.png" AlternateText="Šalinti" OnClick="DeleteComment" Visible='<%# Eval("EnableDelete").ToString() == "1" %>'
                            CommandArgument='<%# Eval("DtTime", "{0:yyyy-MM-dd HH:mm:ss}") + ";" + Eval("TableId") + ";" + Eval("ColumnId") + ";" + Eval("RowId") %>' /></td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
            <table id="noDataTable" runat="server" visible="false"><tr><td>Komentarų nėra.</td></tr></table>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
