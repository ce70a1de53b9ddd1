<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_TK_Left" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>题库</title>
</head>
<body>
    <asp:Literal ID="ltMenu" runat="server" />
</body>
</html>
