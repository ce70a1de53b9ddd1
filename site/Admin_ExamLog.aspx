<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>统一命题试卷</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblCaption" runat="server" /></h3>
        <table>
            <tr><td>试卷名称：</td><td><asp:TextBox ID="txbExamName" runat="server" Columns="50" /></td></tr>
            <tr><td>考试开始时间：</td><td><asp:TextBox ID="txbExamStartTime" runat="server" />（格式：2024-01-01 08:00:00）</td></tr>
            <tr><td>考试结束时间：</td><td><asp:TextBox ID="txbExamEndTime" runat="server" /></td></tr>
            <tr><td>考试时长：</td><td><asp:TextBox ID="txbExamMinutes" runat="server" Columns="6" />分钟</td></tr>
            <tr><td>限制考试IP：</td><td><asp:CheckBox ID="cbIsExamLimitIP" runat="server" Text="只允许以下IP段参加考试" />
                <asp:TextBox ID="txbExamLimitIP" runat="server" Columns="60" />（如 192.168.1.1-192.168.1.255，多段以逗号分隔）</td></tr>
            <tr><td>考试选项：</td><td><asp:CheckBox ID="cbIsOpenScore" runat="server" Text="交卷后公开成绩" />
                <asp:CheckBox ID="cbIsConfuse" runat="server" Text="打乱试题顺序" />
                <asp:CheckBox ID="cbIsViewDetailTest" runat="server" Text="允许考生查看答题详情" /></td></tr>
            <tr><td>考试说明：</td><td><asp:TextBox ID="txbReadMe" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="保存" OnClick="btnOK_Click" />
                <asp:Button ID="btnBack" runat="server" Text="返回" OnClick="btnBack_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
