<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_UserTestDbBackup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户添加试题的备份与还原</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>试题备份：</td><td><asp:Button ID="btnAll" runat="server" Text="备份并下载" OnClick="btnAll_Click1" /></td></tr>
            <tr><td>试题还原：</td><td><asp:FileUpload ID="fileAll" runat="server" />
                <asp:Button ID="btnReAll" runat="server" Text="还原" OnClick="btnReAll_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
