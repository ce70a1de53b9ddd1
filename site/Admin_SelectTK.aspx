<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_SelectTK" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择题库</title>
</head>
<body>
    <form id="form1" runat="server">
        病种：<asp:RadioButtonList ID="rblFilter" runat="server" AutoPostBack="true" RepeatDirection="Horizontal" DataTextField="Class" DataValueField="TKClassID" />
        题库：<asp:RadioButtonList ID="rblTK" runat="server" AutoPostBack="true" DataTextField="TKName" DataValueField="TKID" />
    </form>
</body>
</html>
