<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_User_Manage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tableUser" runat="server" border="1" cellspacing="0">
            <tr>
                <td colspan="10">
                    编号：<asp:TextBox ID="txbUserNO" runat="server" />
                    姓名：<asp:TextBox ID="txbUserName" runat="server" />
                    职称：<asp:DropDownList ID="ddlDuty" runat="server" />
                    科室：<asp:DropDownList ID="ddlOffice" runat="server" />
                    用户类别：<asp:DropDownList ID="ddlUserKind" runat="server" />
                    <asp:Button ID="btnFind" runat="server" Text="查询" OnClick="btnFind_Click" />
                    <asp:Button ID="btnShowAll" runat="server" Text="显示全部" OnClick="btnShowAll_Click" />
                </td>
            </tr>
            <tr>
                <td colspan="10">
                    <asp:Button ID="btnAddUser" runat="server" Text="添加用户" OnClick="btnAddUser_Click" />
                    <a href="Admin_UserBatchAdd.aspx">批量添加用户</a>
                    <asp:Button ID="btnExcel" runat="server" Text="导出到Excel" OnClick="btnExcel_Click" />
                    按科室删除：<asp:DropDownList ID="ddlOfficeDel" runat="server" />
                    <asp:Button ID="btnBatchDel" runat="server" Text="删除该科室用户" OnClick="btnBatchDel_Click" OnClientClick="return confirm('确定要删除该科室的所有用户吗？');" />
                </td>
            </tr>
            <tr>
                <td colspan="10">
                    <asp:Literal ID="lt_MultiPage" runat="server" />
                    对选中的用户：<asp:RadioButtonList ID="rblOprate" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                        <asp:ListItem Value="删除">删除</asp:ListItem>
                        <asp:ListItem Value="锁定" Selected="True">锁定</asp:ListItem>
                        <asp:ListItem Value="解锁">解锁</asp:ListItem>
                    </asp:RadioButtonList>
                    <asp:Button ID="btnOK" runat="server" Text="执行" OnClick="btnOK_Click" />
                </td>
            </tr>
            <tr>
                <td>选择</td><td>ID</td><td>编号</td><td>姓名</td><td>权限</td><td>职称</td><td>用户类别</td><td>科室</td><td>锁定</td><td>操作</td>
            </tr>
        </table>
    </form>
</body>
</html>
