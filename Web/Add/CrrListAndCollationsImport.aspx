<%@ Page Language="C#" MasterPageFile="~/Master/MasterPage.master" AutoEventWireup="true" CodeFile="CrrListAndCollationsImport.aspx.cs" Inherits="Add_CrrListAndCollationsImport" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Message ID="errorMessage" runat="server" Type="Error" />
    <p>
        <asp:FileUpload ID="fuCrrAndCllImport" runat="server" />
        <asp:Button ID="btnAttach" runat="server" Text="Nuskaityti" OnClick="btnAttach_Click" />
        <asp:Button ID="btnImport" runat="server" Text="Importuoti" OnClick="btnImport_Click" />
    </p>
    <asp:Repeater ID="rptAccDebitCredit" runat="server">
        <HeaderTemplate>
            <table class="dataTable">
                <tr>
                    <th>Sąskaitos Nr.</th><th>Kliento sąskaitos Nr.</th><th>Pavadinimas</th>
                    <asp:Repeater ID="rptDebitCreditHeader" runat="server">
                        <ItemTemplate><th colspan="2"><%# Container.ItemIndex == 0 ? "Likutis" : Container.ItemIndex + " mėn." %></th></ItemTemplate>
                    </asp:Repeater>
                </tr>
        </HeaderTemplate>
        <ItemTemplate>
            <tr>
                <td class='<%# Eval("CssAccount") %>' title='<%# Eval("ToolTipAccount") %>'><%# Eval("LocalAccNum") %></td>
                <td><%# Eval("CustomerAccNum") %></td>
                <td><%# Eval("AccName") %></td>
                <asp:Repeater ID="rptDebitCredits" runat="server">
                    <ItemTemplate>
                        <td class='<%# ((Turnover)Container.DataItem).Debit.CssClass %>' title='<%# ((Turnover)Container.DataItem).Debit.ToolTip %>'><%# ((Turnover)Container.DataItem).Debit.Text %><asp:CheckBox ID="cbDebitOverride" runat="server" Visible='<%# ((Turnover)Container.DataItem).Debit.Status == SumStatus.NumberAlreadyExist %>' /></td>
                        <td class='<%# ((Turnover)Container.DataItem).Credit.CssClass %>' title='<%# ((Turnover)Container.DataItem).Credit.ToolTip %>'><%# ((Turnover)Container.DataItem).Credit.Text %><asp:CheckBox ID="cbCreditOverride" runat="server" Visible='<%# ((Turnover)Container.DataItem).Credit.Status == SumStatus.NumberAlreadyExist %>' /></td>
                    </ItemTemplate>
                </asp:Repeater>
            </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
</asp:Content>
