<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog_User" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机试卷考生管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblExamName" runat="server" /></h3>
        <div>
            编号：<asp:TextBox ID="txbUserNO" runat="server" />
            姓名：<asp:TextBox ID="txbUserName" runat="server" />
            职务：<asp:DropDownList ID="ddlDuty" runat="server" />
            科室：<asp:DropDownList ID="ddlOffice" runat="server" />
            用户类别：<asp:DropDownList ID="ddlUserKind" runat="server" />
            <asp:Button ID="btnFind" runat="server" Text="查找" OnClick="btnFind_Click" />
            <asp:Button ID="btnShowAll" runat="server" Text="显示全部" OnClick="btnShowAll_Click" />
        </div>
        <table id="tblTest" runat="server" border="1">
            <tr><td colspan="12">考生列表</td></tr>
            <tr><td colspan="12"></td></tr>
            <tr><td colspan="12"></td></tr>
            <tr>
                <td>选择</td><td>编号</td><td>姓名</td><td>登录IP</td><td>开始时间</td><td>交卷时间</td>
                <td>得分</td><td>总分</td><td>题数</td><td>已交卷</td><td>缺考原因</td><td>操作</td>
            </tr>
        </table>
        <asp:Literal ID="lt_MultiPage" runat="server" />
        <div>
            <asp:RadioButtonList ID="rblAction" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                <asp:ListItem Value="del" Selected="True">删除所选考生</asp:ListItem>
                <asp:ListItem Value="retest">所选考生重新考试</asp:ListItem>
            </asp:RadioButtonList>
            <asp:Button ID="btnDelUser" runat="server" Text="执行" OnClick="btnDelUser_Click" OnClientClick="return confirm('确定要执行此操作吗？');" />
            <asp:Button ID="btnDelAllUser" runat="server" Text="删除全部考生" OnClick="btnDelAllUser_Click" OnClientClick="return confirm('确定要删除全部考生吗？');" />
            <asp:Button ID="btnReTestAll" runat="server" Text="全部重新考试" OnClick="btnReTestAll_Click" OnClientClick="return confirm('确定要让全部考生重新考试吗？');" />
            <asp:Button ID="btnAdd" runat="server" Text="添加考生" OnClick="btnAdd_Click" />
            <asp:Button ID="btnExportAll" runat="server" Text="导出全部试卷" OnClick="btnExportAll_Click" />
            <a href="Admin_RandExamLog_Manage.aspx">返回</a>
        </div>
    </form>
</body>
</html>
