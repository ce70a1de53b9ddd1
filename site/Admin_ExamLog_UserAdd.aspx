<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_UserAdd" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加考生</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tableUser" runat="server" border="1" cellspacing="0" width="100%">
            <tr><td colspan="10" align="center"><asp:Label ID="lblExamName" runat="server" /></td></tr>
            <tr><td colspan="10">
                编号：<asp:TextBox ID="txbUserNO" runat="server" Width="80" />
                姓名：<asp:TextBox ID="txbUserName" runat="server" Width="80" />
                职务：<asp:DropDownList ID="ddlDuty" runat="server" />
                科室：<asp:DropDownList ID="ddlOffice" runat="server" />
                用户类别：<asp:DropDownList ID="ddlUserKind" runat="server" />
                <asp:Button ID="btnFind" runat="server" Text="查询" OnClick="btnFind_Click" />
                <asp:Button ID="btnShowAll" runat="server" Text="显示全部" OnClick="btnShowAll_Click" />
            </td></tr>
            <tr><td colspan="10">
                <asp:Button ID="btnAddSelectUser" runat="server" Text="添加选中考生" OnClick="btnAddSelectUser_Click" />
                <asp:Button ID="btnAddAllUser" runat="server" Text="添加全部考生" OnClick="btnAddAllUser_Click" OnClientClick="return confirm('确定要添加全部考生吗？');" />
                <asp:Button ID="btnGoBack" runat="server" Text="返回" OnClick="btnGoBack_Click" />
                <asp:Literal ID="lt_MultiPage" runat="server" />
            </td></tr>
            <tr><td>选择</td><td>ID</td><td>编号</td><td>姓名</td><td>出生日期</td><td>职务</td><td>身份证号</td><td>用户类别</td><td>科室</td><td>锁定</td></tr>
        </table>
    </form>
</body>
</html>
