<%@ Page Language="C#" AutoEventWireup="true" Inherits="User_Left" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>菜单</title>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td><a href="AllExam.aspx" target="main">参加考试</a></td></tr>
            <tr id="trReply" runat="server"><td><a id="aReply" runat="server" target="main">查看答卷</a></td></tr>
            <tr><td><a href="index1.aspx?TestType=1" target="_top">章节练习</a></td></tr>
            <tr><td><a href="index1.aspx?TestType=2" target="_top">模拟考场</a></td></tr>
            <tr><td><a href="User_AlterPSW.aspx" target="main">修改密码</a></td></tr>
            <tr><td><asp:LinkButton ID="btnLogOut" runat="server" OnClick="btnLogOut_Click">退出系统</asp:LinkButton></td></tr>
        </table>
    </form>
</body>
</html>
