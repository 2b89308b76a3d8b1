<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="Add_Memorandum.aspx.cs" Inherits="Add_Memorandum" %>
<%-- Its code file is a whole class declaring its own controls, so the page compiles it as its base (Src), not as a partial class. --%>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:UpdatePanel ID="upFirstRepeater" runat="server">
        <ContentTemplate>
            <h3><asp:Label ID="LblOne" runat="server" /></h3>
            <asp:SqlDataSource ID="dtSrcIntCstData" runat="server" />
            <asp:Repeater ID="rptIntCstData" runat="server" DataSourceID="dtSrcIntCstData">
                <HeaderTemplate><table class="dataTable"><tr><th><uc:HeaderExpanderIndex runat="server" Index="0" /></th><th>Nr.</th><th>Klausimas</th><th>Komentaras</th></tr></HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><uc:ItemExpanderIndex runat="server" Index="0" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                        <td><%# Eval("No") %></td><td><%# Eval("Description") %></td><td><%# Eval("Data") %></td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="upSecondRepeater" runat="server">
        <ContentTemplate>
            <h3><asp:Label ID="LblTwo" runat="server" /></h3>
            <asp:SqlDataSource ID="dtSrcPsbDoAdtEstimations" runat="server" />
            <asp:Repeater ID="rptPsbDoAdtEstimations" runat="server" DataSourceID="dtSrcPsbDoAdtEstimations">
                <HeaderTemplate><table class="dataTable"><tr><th><uc:HeaderExpanderIndex runat="server" Index="1" /></th><th>Nr.</th><th>Klausimas</th><th>Komentaras</th></tr></HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><uc:ItemExpanderIndex runat="server" Index="1" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                        <td><%# Eval("No") %></td><td><%# Eval("Description") %></td><td><%# Eval("Data") %></td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdatePanel ID="upThirdRepeater" runat="server">
        <ContentTemplate>
            <h3><asp:Label ID="LblThird" runat="server" /></h3>
            <asp:SqlDataSource ID="dtSrcBsnCstInfo" runat="server" />
            <asp:Repeater ID="rptBsnCstInfo" runat="server" DataSourceID="dtSrcBsnCstInfo">
                <HeaderTemplate><table class="dataTable"><tr><th><uc:HeaderExpanderIndex runat="server" Index="2" /></th><th>Nr.</th><th>Klausimas</th><th>Komentaras</th></tr></HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><uc:ItemExpanderIndex runat="server" Index="2" NodeId='<%# Eval("Id") %>' ParentId='<%# Eval("ParentId") as int? %>' Group='<%# Convert.ToBoolean(Eval("Group")) %>' /></td>
                        <td><%# Eval("No") %></td><td><%# Eval("Description") %></td><td><%# Eval("Data") %></td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </ContentTemplate>
    </asp:UpdatePanel>
    <table id="noDataTable" runat="server"><tr><td>Memorandumui pažymėtų klausimų nėra.</td></tr></table>
</asp:Content>
