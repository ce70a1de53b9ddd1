<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Statistics_Avg" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>平均成绩统计</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>科室：</td><td><asp:DropDownList ID="ddlOffice" runat="server" /></td>
                <td>用户类别或单位：</td><td><asp:DropDownList ID="ddlUserKind" runat="server" /></td></tr>
            <tr><td>考试类型：</td><td colspan="3"><asp:RadioButtonList ID="rdBtnlExam" runat="server" RepeatDirection="Horizontal">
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
            <tr><td colspan="5" align="center">平均成绩统计</td></tr>
            <tr><td>编号</td><td>科室</td><td>用户类别或单位</td><td>时间</td><td>平均分</td></tr>
        </table>
    </form>
</body>
</html>
