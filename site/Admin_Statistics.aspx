<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Statistics" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>考生成绩统计</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>用户编号：</td><td><asp:TextBox ID="tbxUserNo" runat="server" /></td>
                <td>用户姓名：</td><td><asp:TextBox ID="tbxUserName" runat="server" /></td></tr>
            <tr><td>出题人：</td><td><asp:TextBox ID="tbxAddUser" runat="server" /></td>
                <td>科室：</td><td><asp:DropDownList ID="ddlOffice" runat="server" /></td></tr>
            <tr><td>用户类别或单位：</td><td><asp:DropDownList ID="ddlUserKind" runat="server" /></td>
                <td>考试类型：</td><td><asp:RadioButtonList ID="rdBtnlExam" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="1" Selected="True">统一命题考试</asp:ListItem>
                    <asp:ListItem Value="2">随机命题考试</asp:ListItem>
                </asp:RadioButtonList></td></tr>
            <tr><td>开始日期：</td><td><asp:TextBox ID="tbxStartTime" runat="server" /></td>
                <td>结束日期：</td><td><asp:TextBox ID="tbxEndTime" runat="server" /></td></tr>
            <tr><td colspan="4" align="center"><asp:Button ID="btnSearch" runat="server" Text="统计" OnClick="btnSearch_Click" /></td></tr>
        </table>
        <table id="tabbtn" runat="server" visible="false" align="center">
            <tr><td>
                <asp:Button ID="btnexpr" runat="server" Text="导出TXT" OnClick="btnexpr_Click" />
                <asp:Button ID="btnExcel" runat="server" Text="导出Excel" OnClick="btnExcel_Click" />
            </td></tr>
        </table>
        <table id="tblUser" runat="server" align="center" border="1">
            <tr><td colspan="9" align="center">考生成绩统计</td></tr>
            <tr><td>编号</td><td>考生</td><td>试卷名</td><td>考试时间</td><td>交卷时间</td><td>考生人数</td><td>交卷人数</td><td>总分</td><td>成绩</td></tr>
        </table>
    </form>
</body>
</html>
