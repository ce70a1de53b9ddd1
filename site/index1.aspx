<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.index1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>自测练习</title>
<script type="text/javascript">
function MyOpenTest(url, name) { window.open(url, name); }
</script>
</head>
<body>
<form id="form1" runat="server">
<div><asp:Image ID="imgLogo" runat="server" /></div>
<ul><li><asp:Literal ID="ltrUserInfo" runat="server" /></li>
<li><asp:HyperLink ID="hplLogin" runat="server" /></li>
<li><a href="index.aspx">返回首页</a></li></ul>
<h2><asp:Label ID="lblName" runat="server" /></h2>
<table><tr>
<td valign="top"><asp:TreeView ID="TreeView1" runat="server" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" /></td>
<td valign="top"><asp:TreeView ID="TreeViewChild" runat="server" OnSelectedNodeChanged="TreeViewChild_SelectedNodeChanged" /></td>
</tr></table>
</form>
</body>
</html>
