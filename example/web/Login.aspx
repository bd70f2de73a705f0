<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Landeria.WebExample.LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登录</title>
    <link rel="stylesheet" type="text/css" href="/Landeria/Resource/css/Common.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="header"><span class="company">登录</span></div>
        <div class="main" style="margin-left:0">
            <p>用户名 <asp:TextBox ID="txtLogin" runat="server" /></p>
            <p>密码 <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
            <p><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></p>
        </div>
    </form>
</body>
</html>
