<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_DbBackup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>数据备份与还原</title>
    <script type="text/javascript">
        function showConfirm() {
            return confirm('还原将覆盖现有的全部数据，确定要还原吗？');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>数据备份：</td><td><asp:Button ID="btnAll" runat="server" Text="备份并下载" OnClick="btnAll_Click" /></td></tr>
            <tr><td>数据还原：</td><td><asp:FileUpload ID="fileAll" runat="server" />
                <asp:Button ID="btnReAll" runat="server" Text="还原" OnClick="btnReAll_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
