<%@ Page Language="C#" MasterPageFile="~/Master/DataManagement.master" AutoEventWireup="true" CodeFile="AdtData.aspx.cs" Inherits="DataManagement_AdtData" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtData" runat="server" />
    <asp:Repeater runat="server" DataSourceID="dtSrcAdtData">
        <ItemTemplate>
            <table class="dataTable">
                    <tr><td>Audito įmonė</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="AdtCmpName" RowId='<%# Eval("Id") %>' MaxLength="100" CallFunction="getCmpName" RefreshAll="true" Text='<%# Eval("AdtCmpName") %>' Value='<%# Eval("AdtCmpName") %>' /></td></tr>
                    <tr><td>Klientas</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="ClnCmpName" RowId='<%# Eval("Id") %>' MaxLength="100" CallFunction="getClnCmpName" RefreshAll="true" Text='<%# Eval("ClnCmpName") %>' Value='<%# Eval("ClnCmpName") %>' /></td></tr>
                    <tr><td>Užduotis</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="Task" RowId='<%# Eval("Id") %>' MaxLength="300" CallFunction="getTask" RefreshAll="true" Text='<%# Eval("Task") %>' Value='<%# Eval("Task") %>' /></td></tr>
                    <tr><td>Metai</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="Year" RowId='<%# Eval("Id") %>' FieldType="Numeric" CallFunction="getYear" RefreshAll="true" Text='<%# Eval("Year") %>' Value='<%# Eval("Year") %>' /></td></tr>
                    <tr><td>Bylos Nr.</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="FileNo" RowId='<%# Eval("Id") %>' MaxLength="300" CallFunction="getFileNo" RefreshAll="true" Text='<%# Eval("FileNo") %>' Value='<%# Eval("FileNo") %>' /></td></tr>
                    <tr><td>Būsena</td><td runat="server"><lv:Cell runat="server" TableId="Settings" ColumnId="Status" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="Settings" CallFunction="getStatus" RefreshAll="true" Text='<%# Eval("StatusText") %>' Value='<%# Eval("Status") %>' /></td></tr>
            </table>
        </ItemTemplate>
    </asp:Repeater>
    <h3>Licencija</h3>
    <p><textarea id="licence" rows="4" cols="80"></textarea></p>
    <p><input type="button" id="saveLicence" value="Įrašyti licenciją" /> <span id="licenceMessage"></span></p>
</asp:Content>
