<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_TK_Index" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><asp:Literal ID="ltlTitle" runat="server" /></title>
</head>
<frameset id="frame" runat="server" cols="220,*" frameborder="no" border="0"></frameset>
</html>
