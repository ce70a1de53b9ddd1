<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机命题试卷</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblCaption" runat="server" /></h3>
        <table border="1">
            <tr><td>试卷名称：</td><td><asp:TextBox ID="txbExamName" runat="server" Width="400" /></td></tr>
            <tr><td>开始时间：</td><td><asp:TextBox ID="txbExamStartTime" runat="server" /> （格式：2024-01-01 08:00:00）</td></tr>
            <tr><td>结束时间：</td><td><asp:TextBox ID="txbExamEndTime" runat="server" /></td></tr>
            <tr><td>考试时长：</td><td><asp:TextBox ID="txbExamMinutes" runat="server" /> 分钟</td></tr>
            <tr><td>考试选项：</td><td><asp:CheckBox ID="cbIsOpenScore" runat="server" Text="考生可查看成绩" />
                <asp:CheckBox ID="cbIsViewDetailTest" runat="server" Text="考生可查看答题详情" /></td></tr>
            <tr><td>限定IP：</td><td><asp:CheckBox ID="cbIsExamLimitIP" runat="server" Text="只允许下列IP段参加考试" /><br />
                <asp:TextBox ID="txbExamLimitIP" runat="server" Width="400" /></td></tr>
            <tr><td>考试说明：</td><td><asp:TextBox ID="txbReadMe" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="保存" OnClick="btnOK_Click" />
                <asp:Button ID="btnBack" runat="server" Text="返回" OnClick="btnBack_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
