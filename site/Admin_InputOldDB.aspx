<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_InputOldDB" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>导入旧用户数据库</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>旧用户数据库（.db）：</td><td><asp:FileUpload ID="FileUpload2" runat="server" />
                <asp:Button ID="btnCover" runat="server" Text="导入并覆盖" OnClick="btnCover_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
