<%@ Page Language="C#" AutoEventWireup="true" Inherits="User_ExamLog_UserReply" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的答题情况</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblTest" runat="server" border="1" cellspacing="0" width="100%">
            <tr><td colspan="7" align="center"><asp:Label ID="lblUserName" runat="server" /></td></tr>
            <tr><td colspan="7"><asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" /></td></tr>
            <tr><td colspan="7"><asp:Literal ID="lt_MultiPage" runat="server" /></td></tr>
            <tr><td>试题ID</td><td>题型</td><td>分值</td><td>标准答案</td><td>我的答案</td><td>题干</td><td>显示</td></tr>
        </table>
    </form>
</body>
</html>
