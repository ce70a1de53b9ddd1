<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.TestExam" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc2" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>交卷（调试）</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:Top ID="Top" runat="server" />
        <h2><asp:Label ID="lblResultCaption" runat="server" /></h2>
        <table id="Table1" runat="server" border="1">
            <tr><td>题型</td><td>题数</td><td>答对题数</td><td>总分</td><td>得分</td><td>得分率</td></tr>
        </table>
        <asp:Button ID="Button1" runat="server" Text="退出" OnClick="btnReTest_Click" />
        <uc2:Bottom ID="Bottom" runat="server" />
    </form>
</body>
</html>
