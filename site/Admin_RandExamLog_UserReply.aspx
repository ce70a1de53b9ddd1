<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog_UserReply" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>考生答题情况</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblUserName" runat="server" /></h3>
        <table id="tblTest" runat="server" border="1">
            <tr><td colspan="7">答题情况</td></tr>
            <tr><td colspan="7"></td></tr>
            <tr><td colspan="7"></td></tr>
            <tr><td>序号</td><td>题型</td><td>分数</td><td>答案</td><td>考生回答</td><td>试题内容</td><td>显示</td></tr>
        </table>
        <asp:Literal ID="lt_MultiPage" runat="server" />
        <div>
            <asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
            <asp:Button ID="btnGoBack" runat="server" Text="返回" OnClick="btnGoBack_Click" />
        </div>
    </form>
</body>
</html>
