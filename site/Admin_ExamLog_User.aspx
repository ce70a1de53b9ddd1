<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_User" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>参考人员</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblTest" runat="server" border="1" cellspacing="0" width="100%">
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
                <asp:Button ID="btnAdd" runat="server" Text="添加考生" OnClick="btnAdd_Click" />
                <asp:RadioButtonList ID="rblAction" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                    <asp:ListItem Value="0" Selected="True">删除</asp:ListItem>
                    <asp:ListItem Value="1">重新考试</asp:ListItem>
                </asp:RadioButtonList>
                <asp:Button ID="btnDelUser" runat="server" Text="执行选中" OnClick="btnDelUser_Click" OnClientClick="return confirm('确定要对选中的考生执行此操作吗？');" />
                <asp:Button ID="btnDelAllUser" runat="server" Text="删除全部考生" OnClick="btnDelAllUser_Click" OnClientClick="return confirm('确定要删除全部考生吗？');" />
                <asp:Button ID="btnReTestAll" runat="server" Text="全部重新考试" OnClick="btnReTestAll_Click" OnClientClick="return confirm('确定要让全部考生重新考试吗？');" />
                <asp:Button ID="btnExportAll" runat="server" Text="导出全部试卷" OnClick="btnExportAll_Click" />
                <asp:Literal ID="lt_MultiPage" runat="server" />
            </td></tr>
            <tr><td>选择</td><td>编号</td><td>姓名</td><td>交卷IP</td><td>开始时间</td><td>交卷时间</td><td>得分</td><td>已交卷</td><td>原因</td><td>操作</td></tr>
        </table>
    </form>
</body>
</html>
