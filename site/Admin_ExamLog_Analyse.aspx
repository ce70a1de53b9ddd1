<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_Analyse" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>成绩分析</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>
            及格线：<asp:TextBox ID="txbJGX" runat="server" Width="50" Text="60" />
            <asp:Button ID="btnAnalyse" runat="server" Text="分析" OnClick="btnAnalyse_Click" />
            <asp:Button ID="btnExportToWord" runat="server" Text="导出到Word" Enabled="False" OnClick="btnExportToWord_Click" />
        </p>
        <table id="tblTest" runat="server" border="1" cellspacing="0" width="100%">
            <tr><td colspan="9" align="center"><asp:Label ID="lblCption" runat="server" /></td></tr>
            <tr><td>科室</td><td>参考人数</td><td>不及格人数</td><td>不及格率</td><td>及格人数</td><td>及格率</td><td>最高分</td><td>最低分</td><td>平均分</td></tr>
        </table>
    </form>
</body>
</html>
