<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.TK" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>题库</title>
</head>
<body>
<form id="Form1" runat="server">
<uc1:Top ID="Top" runat="server" />
<table><tr>
<asp:Repeater ID="rptTK" runat="server">
<ItemTemplate><td><a href='Menu.aspx?TKID=<%# Eval("TKID") %>&TKName=<%# Server.UrlEncode(Eval("TKName").ToString()) %>'><%# Eval("TKName") %></a></td></ItemTemplate>
</asp:Repeater>
</tr></table>
<uc1:Bottom ID="Bottom" runat="server" />
</form>
</body>
</html>
