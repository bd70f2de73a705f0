<%@ Page Language="C#" MasterPageFile="~/Site.master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Landeria.WebExample.DefaultPage" Title="菜单一览" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <lw:LanderiaDataGrid ID="grid" runat="server" AllowPaging="true" PageSize="10" AutoGenerateColumns="false" MultiPageShowMode="DropListMode">
        <Columns>
            <asp:BoundColumn DataField="fID" HeaderText="编号" />
            <asp:BoundColumn DataField="fName" HeaderText="名称" />
            <asp:BoundColumn DataField="fURL" HeaderText="地址" />
            <asp:BoundColumn DataField="fRightCode" HeaderText="权限码" />
        </Columns>
    </lw:LanderiaDataGrid>
</asp:Content>
