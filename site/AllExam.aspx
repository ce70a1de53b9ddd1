<%@ Page Language="C#" AutoEventWireup="true" Inherits="AllExam" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的考试</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:Top ID="Top" runat="server" />
        <table id="tblTest" runat="server" border="1" cellspacing="0" width="800" align="center">
            <tr><td align="center">序号</td><td align="center">试卷名称</td><td align="center">命题方式</td><td align="center">考试说明</td></tr>
        </table>
        <div align="center">
            <asp:Literal ID="ltMsg" runat="server" Visible="False" />
            <asp:Button ID="btnBack" runat="server" Text="退出" Visible="False" OnClick="btnBack_Click" />
        </div>
    </form>
</body>
</html>
