<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Exam_Test_Deal" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>交卷</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:Top ID="Top" runat="server" />
        <div align="center">
            <asp:Label ID="lblResultCaption" runat="server" />
            <table id="Table1" runat="server" border="1" cellspacing="0" width="600">
                <tr><td align="center">题型</td><td align="center">题数</td><td align="center">答对题数</td><td align="center">总分</td><td align="center">得分</td><td align="center">得分率</td></tr>
            </table>
            <asp:Button ID="btnReTest" runat="server" Text="退出" OnClick="btnReTest_Click" />
        </div>
    </form>
</body>
</html>
