<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamLog_UserGrade" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>手工阅卷</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lblUserName" runat="server" /></h3>
        <asp:GridView ID="grvTest" runat="server" AutoGenerateColumns="false"
            OnRowEditing="grvTest_RowEditing" OnRowUpdating="grvTest_RowUpdating" OnRowCancelingEdit="grvTest_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="AllTestid" HeaderText="序号" ReadOnly="true" />
                <asp:BoundField DataField="Style" HeaderText="题型" ReadOnly="true" />
                <asp:BoundField DataField="MainTitle" HeaderText="试题内容" ReadOnly="true" />
                <asp:BoundField DataField="Answer" HeaderText="答案" ReadOnly="true" />
                <asp:BoundField DataField="Reply" HeaderText="考生回答" ReadOnly="true" />
                <asp:BoundField DataField="Score" HeaderText="分值" ReadOnly="true" />
                <asp:BoundField DataField="UserScore" HeaderText="得分" />
                <asp:CommandField ShowEditButton="true" EditText="阅卷" UpdateText="确定" CancelText="取消" />
            </Columns>
        </asp:GridView>
        <div>
            <asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
            <asp:Button ID="btnGoBack" runat="server" Text="返回" OnClick="btnGoBack_Click" />
        </div>
    </form>
</body>
</html>
