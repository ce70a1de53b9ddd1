<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog_Score" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机试卷成绩管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            及格线：<asp:TextBox ID="txbJGX" runat="server" Text="60" />
            排序：<asp:DropDownList ID="ddlOrderBy" runat="server">
                <asp:ListItem Value="成绩">成绩</asp:ListItem>
                <asp:ListItem Value="编号">编号</asp:ListItem>
                <asp:ListItem Value="姓名">姓名</asp:ListItem>
                <asp:ListItem Value="科室">科室</asp:ListItem>
                <asp:ListItem Value="用户类别">用户类别</asp:ListItem>
            </asp:DropDownList>
            <asp:RadioButton ID="rdAsc" runat="server" GroupName="order" Text="升序" />
            <asp:RadioButton ID="rdDesc" runat="server" GroupName="order" Text="降序" Checked="true" />
            <asp:Button ID="btnAnalyse" runat="server" Text="查看成绩" OnClick="btnAnalyse_Click" />
            <asp:Button ID="btnExportToWord" runat="server" Text="导出到Word" OnClick="btnExportToWord_Click" />
        </div>
        <table id="tblTest" runat="server" border="1">
            <tr><td colspan="7"><asp:Label ID="lblCption" runat="server" /></td></tr>
            <tr><td>编号</td><td>姓名</td><td>成绩</td><td>是否及格</td><td>科室</td><td>用户类别</td><td>身份证号</td></tr>
        </table>
        <asp:Literal ID="lt_MultiPage" runat="server" />
    </form>
</body>
</html>
