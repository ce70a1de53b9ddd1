<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ShowTKTestCount" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>题库试题统计</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnOK" runat="server" Text="统计" OnClick="btnOK_Click" />
        <table id="tableTestCount" runat="server" border="1">
            <tr><td colspan="7">题库试题统计</td></tr>
            <tr><td>题库分类</td><td>题库</td><td>试题数</td></tr>
        </table>
        <asp:Label ID="lblAllTestCount" runat="server" />
    </form>
</body>
</html>
