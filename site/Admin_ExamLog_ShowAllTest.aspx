<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_ShowAllTest" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>试题打印</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblCaption" runat="server" /></h3>
        <input type="button" value="打印" onclick="window.print();" />
        <asp:Button ID="btnExport2Word" runat="server" Text="导出到Word" OnClick="btnExport2Word_Click" />
        <table id="tblTest" runat="server" width="100%">
        </table>
    </form>
</body>
</html>
