<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Test_Deal" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>练习成绩</title>
</head>
<body>
<form id="form1" runat="server">
<uc1:Top ID="Top" runat="server" />
<table id="Table1" runat="server" border="1">
<tr><td>题型</td><td>题数</td><td>答对题数</td><td>总分</td><td>得分</td><td>得分率</td></tr>
</table>
<asp:Button ID="btnReTest" runat="server" Text="重新练习" OnClick="btnReTest_Click" />
<asp:Table ID="tblAllTest" runat="server" />
<uc1:Bottom ID="Bottom" runat="server" />
</form>
</body>
</html>
