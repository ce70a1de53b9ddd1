<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ShowOneTest" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>显示试题</title>
</head>
<body>
    <asp:Literal ID="lt_Test" runat="server" />
</body>
</html>
