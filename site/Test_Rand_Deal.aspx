<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Test_Rand_Deal" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>模拟考试成绩</title>
</head>
<body>
<uc1:Top ID="Top" runat="server" />
<table id="Table1" runat="server" border="1">
<tr><td>题型</td><td>题数</td><td>答对题数</td><td>总分</td><td>得分</td><td>得分率</td></tr>
</table>
<form id="form1" name="form1" method="post" action="RandReTest.aspx">
<asp:Label ID="lbRetest" runat="server" />
<asp:Table ID="tblAllTest" runat="server" />
</form>
<uc1:Bottom ID="Bottom" runat="server" />
</body>
</html>
