<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.UserOnline" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>在线用户</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>用户编号：</td><td><asp:TextBox ID="txbUserNO" runat="server" /></td>
                <td>用户名：</td><td><asp:TextBox ID="txbUserName" runat="server" /></td>
                <td>登录IP：</td><td><asp:TextBox ID="txbLoginIP" runat="server" /></td></tr>
            <tr><td>职称：</td><td><asp:DropDownList ID="ddlDuty" runat="server" /></td>
                <td>科室：</td><td><asp:DropDownList ID="ddlOffice" runat="server" /></td>
                <td>用户类别：</td><td><asp:DropDownList ID="ddlUserKind" runat="server" /></td></tr>
            <tr><td colspan="6" align="center">
                <asp:Button ID="btnFind" runat="server" Text="查询" OnClick="btnFind_Click1" />
                <asp:Button ID="btnShowAll" runat="server" Text="全部在线用户" OnClick="btnShowAll_Click" />
                <asp:Button ID="btnCancelOnline" runat="server" Text="注销选中用户" OnClick="btnCancelOnline_Click" />
                <asp:Button ID="btnexpr" runat="server" Text="导出TXT" OnClick="btnexpr_Click" /></td></tr>
        </table>
        <table id="tableUser" runat="server" align="center" border="1">
            <tr><td colspan="11" align="center">在线用户（最近3分钟）</td></tr>
            <tr><td>选择</td><td>序号</td><td>编号</td><td>用户名</td><td>登录IP</td><td>登录时间</td><td>刷新时间</td><td>用户类别</td><td>科室</td><td>职称</td><td>操作</td></tr>
        </table>
        <div align="center"><asp:Literal ID="lt_MultiPage" runat="server" /></div>
    </form>
</body>
</html>
