<%@ Control Language="C#" AutoEventWireup="true" CodeFile="Filter.ascx.cs" Inherits="Filter_Filter" %>
<asp:UpdatePanel ID="updFilter" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <table class="filter">
            <tr>
                <td><asp:ImageButton ID="imgFilter" runat="server" ImageUrl="~/Images/plus.png" OnClick="imgFilter_Click" /> Filtras</td>
            </tr>
            <tr id="filterRow" runat="server">
                <td>
                    <asp:PlaceHolder ID="FieldsHolder" runat="server" />
                    <asp:Button ID="btnFilter" runat="server" Text="Filtruoti" OnClick="btnFilter_Click" />
                    <asp:Button ID="btnFilterClear" runat="server" Text="Išvalyti" OnClick="btnFilterClear_Click" />
                </td>
            </tr>
        </table>
    </ContentTemplate>
</asp:UpdatePanel>
