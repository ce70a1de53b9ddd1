<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Left_LD" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>菜单</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td><b>考试管理</b></td></tr>
            <tr><td><a href="Admin_ExamLog_Manage.aspx" target="main">统一命题考试</a></td></tr>
            <tr><td><a href="Admin_RandExamLog_Manage.aspx" target="main">随机命题考试</a></td></tr>
            <tr><td><b>统计</b></td></tr>
            <tr><td><a href="Admin_Statistics.aspx" target="main">成绩统计</a></td></tr>
            <tr><td><a href="Admin_Statistics_Avg.aspx" target="main">平均分统计</a></td></tr>
            <tr><td><asp:LinkButton ID="btnLogOut" runat="server" OnClick="btnLogOut_Click">退出系统</asp:LinkButton></td></tr>
        </table>
    </form>
</body>
</html>
