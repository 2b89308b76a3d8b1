<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="IntAdtPlan.aspx.cs" Inherits="IntAdtPlan" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:SqlDataSource ID="dtSrcAdtProcedures" runat="server" />
    <asp:SqlDataSource ID="dtSrcUsers" runat="server" />
    <uc:Filter ID="filter" runat="server">
        <FieldsTemplate>
            <table>
                <tr id="adtProcedureRow" runat="server"><td class="label">Procedūrų grupė</td><td class="input"><lv:FDropDownList ID="ddlAdtProcedures" runat="server" EmptyValue="" DataSourceID="dtSrcAdtProcedures" DataTextField="text" DataValueField="value" /></td></tr>
                <tr id="excUseRow" runat="server"><td class="label">Atlieka</td><td class="input"><lv:FDropDownList ID="ddlExcUser" runat="server" EmptyValue="" DataSourceID="dtSrcUsers" DataTextField="text" DataValueField="value" /></td></tr>
                <tr id="vrfUseRow" runat="server"><td class="label lastCell">Tikrina</td><td class="input lastCell"><lv:FDropDownList ID="ddlVrfUser" runat="server" EmptyValue="" DataSourceID="dtSrcUsers" DataTextField="text" DataValueField="value" /></td></tr>
            </table>
        </FieldsTemplate>
    </uc:Filter>
    <p><asp:HyperLink ID="hlHoursWorked" runat="server" NavigateUrl="~/Add/IntAdtPlnHoursWorkedSummaryDownload.aspx" Text="Dirbtų valandų suvestinė (CSV)" /></p>
    <asp:SqlDataSource ID="dtSrcIntAdtPlan" runat="server" />
    <asp:UpdatePanel ID="updAdtProcedures" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:Repeater ID="rptIntAdtPlan" runat="server" DataSourceID="dtSrcIntAdtPlan" OnItemDataBound="rptIntAdtPlan_ItemDataBound">
                <HeaderTemplate>
                    <table class="dataTable">
                        <tr>
                            <th><uc:HeaderExpander runat="server" /></th><th>Nr.</th><th>Procedūra</th><th>Atlieka</th><th>Tikrina</th>
                            <th>Planuota val.</th><th>Planuota data</th><th>Atlikta val.</th><th>Atlikta</th><th></th><th>Patikrinta val.</th><th>Patikrinta</th><th></th>
                        </tr>
                </HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><uc:ItemExpander runat="server" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                        <td><%# Eval("RecursiveNumber") %></td>
                        <td><%# Eval("Description") %></td>
                        <td runat="server"><lv:Cell ID="fcExcUserId" runat="server" TableId="AdtProcedures" ColumnId="ExcUserId" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="users" Value='<%# Eval("ExcUserId") %>' /></td>
                        <td runat="server"><lv:Cell ID="fcVrfUserId" runat="server" TableId="AdtProcedures" ColumnId="VrfUserId" RowId='<%# Eval("Id") %>' FieldType="Select" DataName="users" Value='<%# Eval("VrfUserId") %>' /></td>
                        <asp:PlaceHolder ID="adtProcedureBody" runat="server">
                            <td runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="TrgDuration" RowId='<%# Eval("Id") %>' FieldType="Numeric" Text='<%# Eval("TrgDuration") %>' Value='<%# Eval("TrgDuration") %>' /></td>
                            <td runat="server"><lv:Cell runat="server" TableId="AdtProcedures" ColumnId="TrgDate" RowId='<%# Eval("Id") %>' FieldType="Date" Text='<%# Eval("TrgDate", "{0:d}") %>' Value='<%# Eval("TrgDate", "{0:d}") %>' /></td>
                            <td><%# Eval("ExcDuration") %></td>
                            <td><%# Eval("ExcDate", "{0:d}") %></td>
                            <td><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("Executed").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                            <td><%# Eval("VrfDuration") %></td>
                            <td><%# Eval("VrfDate", "{0:d}") %></td>
                            <td><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("Verified").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="adtProcedureSumBody" runat="server">
                            <td><%# Eval("SumTrgDuration") %></td>
                            <td><%# Eval("MaxTrgDate", "{0:d}") %></td>
                            <td><%# Eval("SumExcDuration") %></td>
                            <td><%# Eval("MaxExcDate", "{0:d}") %></td>
                            <td><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("MinExecuted").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                            <td><%# Eval("SumVrfDuration") %></td>
                            <td><%# Eval("MaxVrfDate", "{0:d}") %></td>
                            <td><asp:Image runat="server" ImageUrl='<%# "~/Images/CheckMark" + (Eval("MinVerified").ToString() == "1" ? "1" : "0") + ".png" %>' /></td>
                        </asp:PlaceHolder>
                        <asp:PlaceHolder ID="adtProcedureSumEmpty" runat="server"><td colspan="8"></td></asp:PlaceHolder>
                        <asp:PlaceHolder ID="adtProcedureBodyEmpty" runat="server"><td id="adtPrcStatusMessage" runat="server" colspan="8"></td></asp:PlaceHolder>
                    </tr>
                </ItemTemplate>
                <FooterTemplate>
                        <tr>
                            <th colspan="5">Iš viso</th>
                            <td runat="server"><lv:Cell ID="fcTotalTrgDuration" runat="server" Editable="false" /></td>
                            <td runat="server"><lv:Cell ID="fcTotalTrgDate" runat="server" FormatExpression="{0:d}" Editable="false" /></td>
                            <td runat="server"><lv:Cell ID="fcTotalExcDuration" runat="server" Editable="false" /></td>
                            <td runat="server"><lv:Cell ID="fcTotalExcDate" runat="server" FormatExpression="{0:d}" Editable="false" /></td>
                            <td><asp:Image ID="TotalExecuted" runat="server" /></td>
                            <td runat="server"><lv:Cell ID="fcTotalVrfDuration" runat="server" Editable="false" /></td>
                            <td runat="server"><lv:Cell ID="fcTotalVrfDate" runat="server" FormatExpression="{0:d}" Editable="false" /></td>
                            <td><asp:Image ID="TotalVerified" runat="server" /></td>
                        </tr>
                    </table>
                </FooterTemplate>
            </asp:Repeater>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
