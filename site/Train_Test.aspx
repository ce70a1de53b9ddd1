<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Train_Test" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>章节练习</title>
<script type="text/javascript">
function ShowKey(o) { o.style.visibility = 'visible'; o.style.display = ''; }
function SetTestIcon(c, w, i) { var on = w.style.visibility != 'visible'; w.style.visibility = on ? 'visible' : 'hidden'; c.style.color = on ? '#00CC66' : '#000000'; }
function SetTestIcon1(c, w, i) { }
</script>
</head>
<body>
<uc1:Top ID="Top" runat="server" />
<h2><asp:Label ID="lbTKName" runat="server" /></h2>
<div><asp:HyperLink ID="HLPrev" runat="server" Text="上一章" /> <asp:HyperLink ID="hlNext" runat="server" Text="下一章" /></div>
<form id="form1" name="form1" method="post" action="Test_Deal.aspx">
<asp:Table ID="tblAllTest" runat="server" />
</form>
<uc1:Bottom ID="Bottom" runat="server" />
</body>
</html>
