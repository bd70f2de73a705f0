<%@ Page Language="C#" MasterPageFile="~/Site.master" AutoEventWireup="true" CodeBehind="Tree.aspx.cs" Inherits="Landeria.WebExample.TreePage" Title="用户与菜单树" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <lu:GridView ID="users" runat="server" AllowPaging="true" PageSize="1" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="fID" HeaderText="编号" />
            <asp:BoundField DataField="fLoginName" HeaderText="登录名" />
            <asp:BoundField DataField="fNickName" HeaderText="昵称" />
        </Columns>
    </lu:GridView>
    <lw:LanderiaTreeView ID="tree" runat="server" ShowCheckBoxes="All" ShowLines="true" />
    <asp:Button ID="btnShow" runat="server" Text="显示选中" OnClick="btnShow_Click" />
</asp:Content>
