<%@ Page Language="C#" AutoEventWireup="true" Inherits="PasswordRestoration" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>修改密码</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblCaption" runat="server" /></h3>
        <asp:Label ID="lbOK" runat="server" Text="本页不可直接使用。" Visible="false" />
        <table>
            <tr id="trShow1" runat="server"><td>用户编号：</td><td><asp:TextBox ID="tbxUserName" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbxUserName" ErrorMessage="请填写用户编号" /></td></tr>
            <tr id="trShow2" runat="server"><td>新密码：</td><td><asp:TextBox ID="tbxPSW1" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbxPSW1" ErrorMessage="请填写新密码" /></td></tr>
            <tr id="trShow3" runat="server"><td>确认密码：</td><td><asp:TextBox ID="tbxPSW2" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="tbxPSW2" ErrorMessage="请确认密码" /></td></tr>
            <tr id="trShow4" runat="server"><td></td><td><asp:Button ID="btnOK" runat="server" Text="确定" OnClick="btnOK_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="取消" OnClick="btnCancel_Click" CausesValidation="false" /></td></tr>
        </table>
    </form>
</body>
</html>
