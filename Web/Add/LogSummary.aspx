<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="LogSummary.aspx.cs" Inherits="LogSummary" %>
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
    <asp:SqlDataSource ID="dtSrcLogSummary" runat="server" />
    <asp:UpdatePanel ID="upCommentsSummaries" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Repeater ID="rDocuments" runat="server" DataSourceID="dtSrcLogSummary" OnItemDataBound="rDocuments_ItemDataBound">
                <HeaderTemplate><table class="dataTable"></HeaderTemplate>
                <ItemTemplate>
                    <tr id="trRowSeperator" runat="server" visible="false"><td colspan="3">&nbsp;</td></tr>
                    <tr id="trDocumentHeader" runat="server" visible="false"><th colspan="3"><asp:HyperLink runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("Description") %>' /></th></tr>
                    <tr id="trColumnHeader" runat="server" visible="false"><td colspan="3"><%# Eval("TableId") %>.<%# Eval("ColumnId") %></td></tr>
                    <tr><td><%# Eval("DtTime", "{0:yyyy-MM-dd HH:mm}") %></td><td><%# Eval("FllName") %></td><td><%# Eval("Value") %></td></tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
            <table id="noDataTable" runat="server" visible="false"><tr><td>Pakeitimų nėra.</td></tr></table>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
