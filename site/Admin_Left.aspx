<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Admin_Left" %>
<%@ Register Src="RefreshOutTime.ascx" TagName="RefreshOutTime" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>菜单</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tbMenu" runat="server">
            <tr><td><b>用户管理</b></td></tr>
            <tr><td><a href="Admin_User_Manage.aspx" target="main">用户管理</a></td></tr>
            <tr><td><a href="Admin_UserBatchAdd.aspx" target="main">批量添加用户</a></td></tr>
            <tr><td><a href="Admin_UserKind_Manage.aspx" target="main">用户类别或单位</a></td></tr>
            <tr><td><a href="Admin_Office_Manage.aspx" target="main">科室管理</a></td></tr>
            <tr><td><a href="Admin_Duty_Manage.aspx" target="main">职称管理</a></td></tr>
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
            <tr><td><b>系统管理</b></td></tr>
            <tr><td><a href="Admin_UserSetting.aspx" target="main">系统设置</a></td></tr>
            <tr><td><a href="Admin_ExportImg.aspx" target="main">导出题库图片</a></td></tr>
            <tr><td><a href="Admin_DbBackup.aspx" target="main">数据备份与还原</a></td></tr>
            <tr><td><a href="Admin_UserTestDbBackup.aspx" target="main">用户试题备份</a></td></tr>
            <tr><td><a href="Admin_InputOldDB.aspx" target="main">导入旧用户数据</a></td></tr>
            <tr><td><a href="Admin_LoginLog.aspx" target="main">登录日志</a></td></tr>
            <tr><td><a href="UserOnline.aspx" target="main">在线用户</a></td></tr>
            <tr><td><a href="Admin_About.aspx" target="main">关于</a></td></tr>
            <tr><td><asp:Button ID="btnInstallDrive" runat="server" Text="安装驱动" OnClick="btnInstallDrive_Click" /></td></tr>
            <tr><td><asp:LinkButton ID="btnLogOut" runat="server" OnClick="btnLogOut_Click">退出系统</asp:LinkButton></td></tr>
        </table>
        <table id="tbSqlInput" runat="server" style="display:none">
            <tr><td>数据库：<asp:DropDownList ID="ddlName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlName_SelectedIndexChanged" />
                <asp:DropDownList ID="ddlTK" runat="server" /></td></tr>
            <tr><td><asp:TextBox ID="tbxSQL" runat="server" TextMode="MultiLine" Rows="10" Columns="80" /></td></tr>
            <tr><td><asp:Button ID="btnExecution" runat="server" Text="执行" OnClick="btnExecution_Click" /></td></tr>
        </table>
        <uc1:RefreshOutTime ID="RefreshOutTime1" runat="server" />
    </form>
</body>
</html>
