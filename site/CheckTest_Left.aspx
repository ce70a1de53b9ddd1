<%@ Page Language="C#" AutoEventWireup="true" Inherits="CheckTest_Left" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>试题校对</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="TreeView1" runat="server" Target="main" />
    </form>
</body>
</html>
