<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Left_KSCT" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>菜单</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td><b>题库管理</b></td></tr>
            <tr><td><a href="Admin_TK_Index.aspx?GoUrl=Admin_TK_Source_Manage.aspx" target="_top">来源管理</a></td></tr>
            <tr><td><a href="Admin_TK_Index.aspx?GoUrl=Admin_TK_Subject_Manage.aspx" target="_top">科目管理</a></td></tr>
            <tr><td><a href="Admin_TK_Index.aspx?GoUrl=Admin_TK_Chapter_Manage.aspx" target="_top">章节管理</a></td></tr>
            <tr><td><a href="Admin_TK_Index.aspx?GoUrl=Admin_TK_Style_Manage.aspx" target="_top">题型管理</a></td></tr>
            <tr><td><a href="Admin_TK_Index.aspx?GoUrl=Admin_TK_Test_Manage.aspx" target="_top">试题管理</a></td></tr>
            <tr><td><a href="Admin_SelectTK.aspx?GoUrl=Admin_Score.aspx" target="main">题型分数</a></td></tr>
            <tr><td><a href="Admin_ShowTKTestCount.aspx" target="main">题库试题数</a></td></tr>
            <tr><td><a href="Admin_ShowTKStyleTestCount.aspx" target="main">题型试题数</a></td></tr>
            <tr><td><a href="CheckTest.aspx" target="_blank">试题校对</a></td></tr>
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
