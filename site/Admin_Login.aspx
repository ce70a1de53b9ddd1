<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Admin_Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户登录</title>
    <script type="text/javascript">
        function GetUserName() {
            var no = document.getElementById('tbxUserNo').value;
            if (no == '') return;
            var x = new XMLHttpRequest();
            x.open('GET', 'Admin_GetUserName.aspx?UserNo=' + encodeURIComponent(no), true);
            x.onload = function () { document.getElementById('spanUserName').innerHTML = x.responseText; };
            x.send();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center" style="background-image:url(image/userlogin-background-image.gif)">
            <tr><td>用户编号：</td><td><asp:TextBox ID="tbxUserNo" runat="server" /> <span id="spanUserName"></span></td></tr>
            <tr><td>密码：</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="登录" /></td></tr>
            <tr><td colspan="2"><asp:Label ID="lblErrMsg" runat="server" ForeColor="Red" /></td></tr>
        </table>
    </form>
</body>
</html>
