<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="WrkAdtPlanReports.aspx.cs" Inherits="WrkAdtPlan" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcWrkAdtPlan" runat="server" />
    <asp:Repeater ID="grdWrkAdtPlan" runat="server" DataSourceID="dtSrcWrkAdtPlan" OnItemCommand="grdWrkAdtPlan_ItemCommand" OnItemDataBound="grdWrkAdtPlan_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr><th>Nr.</th><th>Darbas</th><th>Atlieka</th><th>Data</th><th>Dokumentas</th><th></th></tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td runat="server"><lv:Cell runat="server" TableId="WrkAdtPlan" ColumnId="No" RowId='<%# Eval("Id") %>' FieldType="Numeric" Text='<%# Eval("No") %>' Value='<%# Eval("No") %>' /></td>
                <td runat="server"><lv:Cell runat="server" TableId="WrkAdtPlan" ColumnId="WrkDescription" RowId='<%# Eval("Id") %>' MaxLength="300" Text='<%# Eval("WrkDescription") %>' Value='<%# Eval("WrkDescription") %>' /></td>
                <td runat="server"><lv:Cell ID="fldUserId" runat="server" TableId="WrkAdtPlan" ColumnId="ExcUserId" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="users" Value='<%# Eval("ExcUserId") %>' /></td>
                <td runat="server"><lv:Cell runat="server" TableId="WrkAdtPlan" ColumnId="ExcDate" RowId='<%# Eval("Id") %>' FieldType="Date" Text='<%# Eval("ExcDate", "{0:d}") %>' Value='<%# Eval("ExcDate", "{0:d}") %>' /></td>
                <td runat="server"><lv:Cell ID="fldDocumentId" runat="server" TableId="WrkAdtPlan" ColumnId="DocumentId" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="documents" Value='<%# Eval("DocumentId") %>' /></td>
                <td><asp:LinkButton runat="server" CommandName="Delete" CommandArgument='<%# Eval("Id") %>' Text="Šalinti" CausesValidation="false" /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <asp:Button ID="btnInsert" runat="server" Text="Nauja eilutė" OnClick="btnInsert_Click" />
    <asp:Label ID="myErrMsgAdtPlan" runat="server" CssClass="error" />
</asp:Content>
