<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Menu" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>主菜单</title>
</head>
<body>
<form id="Form1" runat="server">
<uc1:Top ID="Top" runat="server" />
<table>
<tr><td><asp:HyperLink ID="imgTrain_SourceMenu" runat="server" Text="[练]" /></td><td><asp:HyperLink ID="lnkTrain_SourceMenu" runat="server" Text="章节练习" /></td></tr>
<tr><td><asp:HyperLink ID="imgRandTest" runat="server" Text="[模]" /></td><td><asp:HyperLink ID="lnkRandTest" runat="server" Text="模拟考场" /></td></tr>
<tr><td><asp:HyperLink ID="imgExam" runat="server" Text="[考]" /></td><td><asp:HyperLink ID="lnkExam" runat="server" Text="正式考试" /></td></tr>
</table>
<uc1:Bottom ID="Bottom" runat="server" />
</form>
</body>
</html>
