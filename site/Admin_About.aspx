<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_About" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>关于</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>软件名称：</td><td><asp:Label ID="lblAppName" runat="server" /></td></tr>
            <tr><td>开发单位：</td><td><asp:Label ID="lblCompany" runat="server" /></td></tr>
            <tr><td>联系电话：</td><td><asp:Label ID="lblTel" runat="server" /></td></tr>
            <tr><td>QQ：</td><td><asp:Label ID="lblQQ" runat="server" /></td></tr>
            <tr><td>电子信箱：</td><td><asp:Literal ID="ltEmail" runat="server" /></td></tr>
            <tr><td>主页：</td><td><asp:Literal ID="ltHomePage" runat="server" /></td></tr>
        </table>
    </form>
</body>
</html>
