<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="AdtPrograms.aspx.cs" Inherits="AdtPrograms" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtProcedures" runat="server" />
    <asp:Repeater ID="rptAdtProceduresDocument" runat="server" DataSourceID="dtSrcAdtProcedures" OnItemDataBound="rptAdtProceduresDocument_ItemDataBound">
        <HeaderTemplate>
            <table class="dataTable">
                <tr>
                    <th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Procedūra</th><th>Dokumentas</th><th>Teiginys</th><th>Atlieka</th><th>Tikrina</th>
                    <th>Planuota val.</th><th>Planuota data</th><th>Atlikta val.</th><th>Atlikta</th><th></th><th>Patikrinta val.</th><th>Patikrinta</th><th></th>
                    <th>Komentaras</th><th>Suma</th><th>Išvada</th>
                </tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                <td><%# Eval("RecursiveNumber") %><asp:HiddenField ID="hdnIsGroup" runat="server" Value='<%# Convert.ToBoolean(Eval("Group")).ToString() %>' /></td>
                <td id="tdDescription" runat="server"><%# Eval("Description") %></td>
                <td id="tdhplDocument" runat="server"><asp:HyperLink runat="server" NavigateUrl='<%# Eval("WebFrmFlName") %>' Text='<%# Eval("Document") %>' /></td>
                <td id="tdAssertion" runat="server"><%# Eval("Assertion") %></td>
                <td id="tdExcUser" runat="server"><%# Eval("ExcUser") %></td>
                <td id="tdVrfUser" runat="server"><%# Eval("VrfUser") %></td>
                <td id="tdTrgDuration" runat="server"><%# Eval("TrgDuration") %></td>
                <td id="tdTrgDate" runat="server"><%# Eval("TrgDate", "{0:d}") %></td>
                <td id="tdTrgDurationGroup" runat="server" visible="false"><%# Eval("SumTrgDuration") %></td>
                <td id="tdTrgDateGroup" runat="server" visible="false"><%# Eval("MaxTrgDate", "{0:d}") %></td>
                <td id="tdfcExcDuration" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="ExcDuration" RowId='<%# Eval("Id") %>' FieldType="Numeric" Text='<%# Eval("ExcDuration") %>' Value='<%# Eval("ExcDuration") %>' /></td>
                <td id="tdfcExcDate" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="ExcDate" RowId='<%# Eval("Id") %>' FieldType="Date" Text='<%# Eval("ExcDate", "{0:d}") %>' Value='<%# Eval("ExcDate", "{0:d}") %>' /></td>
                <td id="tdSumExcDuration" runat="server" visible="false"><%# Eval("SumExcDuration") %></td>
                <td id="tdMaxExcDate" runat="server" visible="false"><%# Eval("MaxExcDate", "{0:d}") %></td>
                <td id="tdimgExecuted" runat="server"><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("Executed").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                <td id="tdimgGroupExecuted" runat="server" visible="false"><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("MinExecuted").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                <td id="tdfcVrfDuration" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="VrfDuration" RowId='<%# Eval("Id") %>' FieldType="Numeric" Text='<%# Eval("VrfDuration") %>' Value='<%# Eval("VrfDuration") %>' /></td>
                <td id="tdfcVrfDate" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="VrfDate" RowId='<%# Eval("Id") %>' FieldType="Date" Text='<%# Eval("VrfDate", "{0:d}") %>' Value='<%# Eval("VrfDate", "{0:d}") %>' /></td>
                <td id="tdSumVrfDuration" runat="server" visible="false"><%# Eval("SumVrfDuration") %></td>
                <td id="tdMaxVrfDate" runat="server" visible="false"><%# Eval("MaxVrfDate", "{0:d}") %></td>
                <td id="tdimgVerified" runat="server"><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("Verified").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                <td id="tdimgGroupVerified" runat="server" visible="false"><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("MinVerified").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                <td id="tdEmpty" runat="server" colspan="3"></td>
                <td id="tdfcComment" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="Comment" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("Comment") %>' Value='<%# Eval("Comment") %>' /></td>
                <td id="tdfcSum" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="Sum" RowId='<%# Eval("Id") %>' FieldType="Numeric" FormatExpression="{0:#,##0.00}" Text='<%# Eval("Sum") %>' Value='<%# Eval("Sum") %>' /></td>
                <td id="tdfcConclusion" runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="Conclusion" RowId='<%# Eval("Id") %>' MaxLength="500" Text='<%# Eval("Conclusion") %>' Value='<%# Eval("Conclusion") %>' /></td>
            </tr>
        </ItemTemplate>
        <FooterTemplate>
                <tr>
                    <th colspan="7">Iš viso</th>
                    <td runat="server"><lv:Cell ID="fcTotalTrgDuration" runat="server" Editable="false" /></td>
                    <td runat="server"><lv:Cell ID="fcTotalTrgDate" runat="server" FormatExpression="{0:d}" Editable="false" /></td>
                    <td runat="server"><lv:Cell ID="fcTotalExcDuration" runat="server" Editable="false" /></td>
                    <td runat="server"><lv:Cell ID="fcTotalExcDate" runat="server" FormatExpression="{0:d}" Editable="false" /></td>
                    <td><asp:Image ID="TotalExecuted" runat="server" /></td>
                    <td runat="server"><lv:Cell ID="fcTotalVrfDuration" runat="server" Editable="false" /></td>
                    <td runat="server"><lv:Cell ID="fcTotalVrfDate" runat="server" FormatExpression="{0:d}" Editable="false" /></td>
                    <td><asp:Image ID="TotalVerified" runat="server" /></td>
                    <td colspan="3"></td>
                </tr>
            </table>
        </FooterTemplate>
    </asp:Repeater>
</asp:Content>
