<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.SourceMenu" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>章节练习：来源</title>
</head>
<body>
<form id="Form1" runat="server">
<uc1:Top ID="Top" runat="server" />
<asp:TextBox ID="tbxTKID" runat="server" Visible="false" />
<asp:TextBox ID="tbxTKName" runat="server" Visible="false" />
<ul>
<asp:Repeater ID="rptSource" runat="server">
<ItemTemplate><li><a href='Train_Subject.aspx?Srcid=<%# Eval("Srcid") %>&Source=<%# Server.UrlEncode(Eval("Source").ToString()) %>&TKID=<%# tbxTKID.Text %>&TKName=<%# Server.UrlEncode(tbxTKName.Text) %>'><%# Eval("Source") %></a></li></ItemTemplate>
</asp:Repeater>
</ul>
<uc1:Bottom ID="Bottom" runat="server" />
</form>
</body>
</html>
