<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ConfirmDialog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>确认</title>
    <script type="text/javascript">
        function Confirm(ok) {
            window.returnValue = ok ? document.getElementById('tbxUrl').value : '';
            if (ok && window.opener) window.opener.location = document.getElementById('tbxUrl').value;
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>确定要删除吗？</p>
        <asp:TextBox ID="tbxUrl" runat="server" style="display:none" />
        <input type="button" value="确定" onclick="Confirm(true)" /> <input type="button" value="取消" onclick="Confirm(false)" />
    </form>
</body>
</html>
