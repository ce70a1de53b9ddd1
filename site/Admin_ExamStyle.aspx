<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamStyle" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>试卷题型管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>试卷题型管理</h3>
        <asp:GridView ID="grvStyle" runat="server" AutoGenerateColumns="False"
            OnRowEditing="grvStyle_RowEditing" OnRowUpdating="grvStyle_RowUpdating"
            OnRowCancelingEdit="grvStyle_RowCancelingEdit" OnRowDataBound="grvStyle_RowDataBound">
            <Columns>
                <asp:BoundField DataField="StyleID" HeaderText="编号" ReadOnly="True" />
                <asp:BoundField DataField="Style" HeaderText="题型名称" />
                <asp:BoundField DataField="Score" HeaderText="每题分值" />
                <asp:BoundField DataField="Sortid" HeaderText="排序" />
                <asp:CommandField ShowEditButton="True" EditText="编辑" UpdateText="更新" CancelText="取消" />
                <asp:BoundField DataField="Explain" HeaderText="说明" />
            </Columns>
        </asp:GridView>
        <a href="Admin_ExamLog_Manage.aspx">返回试卷管理</a>
    </form>
</body>
</html>
