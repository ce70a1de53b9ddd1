<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_LoginLog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登录日志</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tableUser" runat="server" align="center">
            <tr><td>用户编号：</td><td><asp:TextBox ID="txbUserNO" runat="server" /></td>
                <td>用户名：</td><td><asp:TextBox ID="txbUserName" runat="server" /></td></tr>
            <tr><td>职称：</td><td><asp:DropDownList ID="ddlDuty" runat="server" /></td>
                <td>科室：</td><td><asp:DropDownList ID="ddlOffice" runat="server" /></td></tr>
            <tr><td>用户类别：</td><td><asp:DropDownList ID="ddlUserKind" runat="server" /></td><td></td><td></td></tr>
            <tr><td>开始日期：</td><td><asp:TextBox ID="tbxBeginTime" runat="server" /></td>
                <td>结束日期：</td><td><asp:TextBox ID="tbxEndTime" runat="server" /></td></tr>
            <tr><td colspan="4" align="center"><asp:Button ID="btnSearch" runat="server" Text="查询" OnClick="btnSearch_Click" />
                <asp:Button ID="btnexpr" runat="server" Text="导出TXT" OnClick="btnexpr_Click" /></td></tr>
            <tr><td>删除此日期前的记录：</td><td><asp:TextBox ID="tbxTimeDel" runat="server" /></td>
                <td colspan="2"><asp:Button ID="btnBatchDel" runat="server" Text="删除" OnClick="btnBatchDel_Click" /></td></tr>
        </table>
        <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false" HorizontalAlign="Center" OnRowCreated="gvList_RowCreated">
            <Columns>
                <asp:TemplateField HeaderText="序号"></asp:TemplateField>
                <asp:BoundField DataField="UserNO" HeaderText="编号" />
                <asp:BoundField DataField="UserName" HeaderText="用户名" />
                <asp:BoundField DataField="UserPower" HeaderText="权限" />
                <asp:BoundField DataField="Duty" HeaderText="职称" />
                <asp:BoundField DataField="UserKind" HeaderText="用户类型" />
                <asp:BoundField DataField="Office" HeaderText="科室" />
                <asp:BoundField DataField="Minutes" HeaderText="在线时间(分钟)" />
                <asp:BoundField DataField="nums" HeaderText="登录次数" />
                <asp:TemplateField HeaderText="登录记录">
                    <ItemTemplate>
                        <asp:LinkButton ID="LinkButton1" runat="server" CommandArgument='<%# Eval("UserID") %>' OnCommand="LinkButton1_Command">查看</asp:LinkButton>
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <div align="center"><asp:Literal ID="lt_MultiPage" runat="server" /></div>
    </form>
</body>
</html>
