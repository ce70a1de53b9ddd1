<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_Test" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>试卷试题管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblTest" runat="server" border="1">
            <tr><td colspan="8"><asp:Label ID="lblExamName" runat="server" /></td></tr>
            <tr><td colspan="8"><asp:Button ID="btnAdd" runat="server" Text="添加试题" OnClick="btnAdd_Click" />
                <asp:Button ID="btnDelTest" runat="server" Text="删除选定的试题" OnClick="btnDelTest_Click" />
                <asp:Button ID="btnDelAllTest" runat="server" Text="清空试卷" OnClick="btnDelAllTest_Click" OnClientClick="return confirm('确定要删除全部试题吗？');" />
                <asp:Button ID="btnTestInfo" runat="server" Text="试卷属性" OnClick="btnTestInfo_Click" />
                <a href="Admin_ExamLog_Manage.aspx">返回试卷管理</a></td></tr>
            <tr><td colspan="8"><asp:Literal ID="lt_MultiPage" runat="server" /></td></tr>
            <tr><td>选择</td><td>编号</td><td>题库</td><td>题型</td><td>小题数</td><td>分数</td><td>题干</td><td>操作</td></tr>
        </table>
    </form>
</body>
</html>
