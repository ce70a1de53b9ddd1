<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_UserGrade" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>手工阅卷</title>
</head>
<body>
    <form id="form1" runat="server">
        <p align="center"><asp:Label ID="lblUserName" runat="server" /></p>
        <p>
            <asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
            <asp:Button ID="btnGoBack" runat="server" Text="返回" OnClick="btnGoBack_Click" />
        </p>
        <asp:GridView ID="grvTest" runat="server" AutoGenerateColumns="False" Width="100%"
            OnRowEditing="grvTest_RowEditing" OnRowUpdating="grvTest_RowUpdating"
            OnRowCancelingEdit="grvTest_RowCancelingEdit" OnRowDataBound="grvTest_RowDataBound">
            <Columns>
                <asp:BoundField DataField="AllTestid" HeaderText="试题ID" ReadOnly="True" />
                <asp:BoundField DataField="Style" HeaderText="题型" ReadOnly="True" />
                <asp:BoundField DataField="MainTitle" HeaderText="题干" ReadOnly="True" />
                <asp:BoundField DataField="Answer" HeaderText="标准答案" ReadOnly="True" />
                <asp:BoundField DataField="Reply" HeaderText="考生答案" ReadOnly="True" />
                <asp:BoundField DataField="Score" HeaderText="分值" ReadOnly="True" />
                <asp:BoundField DataField="UserScore" HeaderText="得分" />
                <asp:BoundField DataField="ExamReplyDetailLogID" HeaderText="ID" ReadOnly="True" />
                <asp:CommandField ShowEditButton="True" HeaderText="阅卷" EditText="阅卷" UpdateText="确定" CancelText="取消" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
