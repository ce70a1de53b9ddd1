<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_TestInfo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>试卷属性</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblTest" runat="server" border="1">
            <tr><td colspan="5"><asp:Label ID="lblExamName" runat="server" /></td></tr>
            <tr><td colspan="5"><asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
                <asp:Button ID="btnBack" runat="server" Text="返回" OnClick="btnBack_Click" /></td></tr>
            <tr><td colspan="5">按题型统计</td></tr>
            <tr><td>题型</td><td>题数</td><td>小题数</td><td>每题分值</td><td>总分</td></tr>
        </table>
    </form>
</body>
</html>
