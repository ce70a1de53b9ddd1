<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExportImg" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>图片解压</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnUnZip" runat="server" Text="图片解压" OnClick="btnUnZip_Click" />
        <asp:Button ID="btnPrg" runat="server" Text="查看进度" OnClick="btnPrg_Click" />
        <br />
        <asp:Literal ID="ltPrg" runat="server" />
    </form>
</body>
</html>
