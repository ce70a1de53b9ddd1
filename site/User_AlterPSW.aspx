<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.User_AlterPSW" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>修改密码及个人资料</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>编号：</td><td><asp:TextBox ID="txbUserNO" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>姓名：</td><td><asp:TextBox ID="txbUserName" runat="server" ReadOnly="true" /></td></tr>
            <tr><td>原密码：</td><td><asp:TextBox ID="txbOldPSW" runat="server" TextMode="Password" /></td></tr>
            <tr><td>新密码：</td><td><asp:TextBox ID="txbPSW" runat="server" TextMode="Password" /></td></tr>
            <tr><td>确认新密码：</td><td><asp:TextBox ID="txbPSW2" runat="server" TextMode="Password" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="修改密码" OnClick="btnOK_Click" />
                <asp:Label ID="lblErr" runat="server" ForeColor="Red" Visible="false" /></td></tr>
            <tr><td>权限：</td><td><asp:RadioButtonList ID="rblUserPower" runat="server" RepeatDirection="Horizontal" Enabled="false">
                <asp:ListItem Value="1">超级用户</asp:ListItem>
                <asp:ListItem Value="2">普通用户</asp:ListItem>
                <asp:ListItem Value="3">出题用户</asp:ListItem>
                <asp:ListItem Value="4">科室出题用户</asp:ListItem>
                <asp:ListItem Value="5">领导用户</asp:ListItem>
                <asp:ListItem Value="6">公用帐户</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><td>性别：</td><td><asp:RadioButtonList ID="rblUserSex" runat="server" RepeatDirection="Horizontal">
                <asp:ListItem Value="男">男</asp:ListItem>
                <asp:ListItem Value="女">女</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><td>锁定：</td><td><asp:RadioButtonList ID="rblIsLock" runat="server" RepeatDirection="Horizontal" Enabled="false">
                <asp:ListItem Value="TRUE">是</asp:ListItem>
                <asp:ListItem Value="FALSE">否</asp:ListItem>
            </asp:RadioButtonList></td></tr>
            <tr><td>出生日期：</td><td><asp:TextBox ID="txbBirthday" runat="server" /></td></tr>
            <tr><td>电话：</td><td><asp:TextBox ID="txbUserTel" runat="server" /></td></tr>
            <tr><td>住址：</td><td><asp:TextBox ID="txbUserAddress" runat="server" /></td></tr>
            <tr><td>科室：</td><td><asp:TextBox ID="txbOffice" runat="server" ReadOnly="true" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnModify" runat="server" Text="修改个人资料" OnClick="btnModify_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
