<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog_Test1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机试卷必选题管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblTest" runat="server" border="1">
            <tr><td colspan="8"><asp:Label ID="lblExamName" runat="server" /></td></tr>
            <tr><td colspan="8"><asp:Button ID="btnAdd" runat="server" Text="添加必选题" OnClick="btnAdd_Click" />
                <asp:Button ID="btnDelTest" runat="server" Text="删除选定试题" OnClick="btnDelTest_Click" OnClientClick="return confirm('确定要删除选定的试题吗？');" />
                <asp:Button ID="btnDelAllTest" runat="server" Text="清空必选题" OnClick="btnDelAllTest_Click" OnClientClick="return confirm('确定要清空全部必选题吗？');" />
                <asp:Button ID="btnTestInfo" runat="server" Text="试题信息统计" OnClick="btnTestInfo_Click" />
                <a href="Admin_RandExamLog_Manage.aspx">返回试卷列表</a></td></tr>
            <tr><td colspan="8">每份随机试卷都包含以下必选题</td></tr>
            <tr><td>选择</td><td>编号</td><td>题库</td><td>题型</td><td>题数</td><td>分数</td><td>题干</td><td>操作</td></tr>
        </table>
        <p><asp:Literal ID="lt_MultiPage" runat="server" /></p>
    </form>
</body>
</html>
