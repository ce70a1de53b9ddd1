<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.RandTest" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>模拟考场</title>
<script type="text/javascript">
function CheckInput(o) { if (isNaN(parseInt(o.value)) || parseInt(o.value) < 0) { alert('请输入题数！'); o.value = '0'; } }
</script>
</head>
<body>
<uc1:Top ID="Top" runat="server" />
<h2><asp:Label ID="lbTKName" runat="server" /></h2>
<asp:Literal ID="ltrFromBegin" runat="server" />
<p>选择科目：</p>
<ul><asp:Literal ID="ltlSubject" runat="server" /></ul>
<table>
<tr><td>题型</td><td>题数</td></tr>
<asp:Literal ID="ltlStyle" runat="server" />
</table>
<input type="submit" name="btnStart" value="开始测试" />
<asp:Literal ID="ltrFromEnd" runat="server" />
<uc1:Bottom ID="Bottom" runat="server" />
</body>
</html>
