<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Admin_Main" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>后台管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tableExamLog" runat="server">
            <tr><td>欢迎使用医学考试系统后台管理。</td></tr>
        </table>
    </form>
</body>
</html>
