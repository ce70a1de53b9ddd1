<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>考生登录</title>
    <script type="text/javascript">
        function GetUserName() {
            var no = document.getElementById('tbxUserNo').value;
            if (no == '') return;
            var x = new XMLHttpRequest();
            x.open('GET', 'Admin_GetUserName.aspx?UserNo=' + encodeURIComponent(no), true);
            x.onload = function () { document.getElementById('lbUserName').innerHTML = x.responseText; };
            x.send();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <div><asp:Image ID="imgLogo" runat="server" AlternateText="医学考试系统" /></div>
        <div><asp:Literal ID="Literal2" runat="server" /></div>
        <table style="background-image:url(image/userlogin-background-image.gif)">
            <tr><td>用户编号：</td><td><asp:TextBox ID="tbxUserNo" runat="server" /> <asp:Label ID="lbUserName" runat="server" /></td></tr>
            <tr><td>密码：</td><td><asp:TextBox ID="txbUserPSW" runat="server" TextMode="Password" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></td></tr>
            <tr><td colspan="2"><asp:Label ID="lblErr" runat="server" ForeColor="Red" Visible="false" /></td></tr>
        </table>
        <div><asp:Literal ID="Literal1" runat="server" /></div>
    </form>
</body>
</html>
