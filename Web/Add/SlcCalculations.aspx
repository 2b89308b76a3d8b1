<%@ Page Language="C#" MasterPageFile="~/Master/AccountsMaster.master" AutoEventWireup="true" CodeFile="_Store_Reports_SlcCalculations.aspx.cs" Inherits="SlcCalculations" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Message ID="ErrMsg" runat="server" Type="Error" />
    <div id="divSlcCalculations" runat="server">
        <asp:FormView ID="frmSlcCalculations" runat="server">
            <ItemTemplate>
                <table class="dataTable">
                    <tr><th colspan="2"><%# ((SelectionDTO)Container.DataItem).No %> - <%# ((SelectionDTO)Container.DataItem).Name %></th></tr>
                    <tr><td>Rizikos faktorius</td><td><%# ((SelectionDTO)Container.DataItem).RFactor %></td></tr>
                    <tr><td>Toleruojama klaida</td><td><%# string.Format("{0:#,##0.00}", ((SelectionDTO)Container.DataItem).TlrMistake) %></td></tr>
                    <tr><td>Visuma</td><td><%# string.Format("{0:#,##0.00}", ((SelectionDTO)Container.DataItem).Totality) %></td></tr>
                    <tr><td>Individualiai tikrinamos pozicijos</td><td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="IndChcPositions" RowId='<%# ((SelectionDTO)Container.DataItem).Id %>' FieldType="Numeric" RefreshAll="true" FormatExpression="{0:#,##0.00}" Text='<%# string.Format("{0:#,##0.00}", ((SelectionDTO)Container.DataItem).IndChcPositions) %>' Value='<%# ((SelectionDTO)Container.DataItem).IndChcPositions %>' /></td></tr>
                    <tr><td>Patikrinta vienetų</td><td><%# ((SelectionDTO)Container.DataItem).FctChcUntCount %></td></tr>
                    <tr><td>Atrankos dydis</td><td runat="server"><lv:Cell runat="server" RowId='<%# ((SelectionDTO)Container.DataItem).Id %>' Editable="false" CallFunction="CalculateSelectionSize" Text='<%# ((SelectionDTO)Container.DataItem).SelectionSize %>' /></td></tr>
                    <tr><td>Komentaras</td><td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="SlcClcComment" RowId='<%# ((SelectionDTO)Container.DataItem).Id %>' MaxLength="500" Text='<%# ((SelectionDTO)Container.DataItem).SlcClcComment %>' Value='<%# ((SelectionDTO)Container.DataItem).SlcClcComment %>' /></td></tr>
                    <tr><td>Išvada</td><td runat="server"><lv:Cell runat="server" TableId="Accounts" ColumnId="SlcClcConclusion" RowId='<%# ((SelectionDTO)Container.DataItem).Id %>' MaxLength="500" Text='<%# ((SelectionDTO)Container.DataItem).SlcClcConclusion %>' Value='<%# ((SelectionDTO)Container.DataItem).SlcClcConclusion %>' /></td></tr>
                </table>
            </ItemTemplate>
        </asp:FormView>
    </div>
</asp:Content>
