<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_RandExamStyle" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>随机试卷题型管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>随机试卷题型管理</h3>
        <asp:GridView ID="grvStyle" runat="server" AutoGenerateColumns="false"
            OnRowEditing="grvStyle_RowEditing" OnRowUpdating="grvStyle_RowUpdating" OnRowCancelingEdit="grvStyle_RowCancelingEdit"
            OnRowCreated="grvStyle_RowCreated" OnRowDataBound="grvStyle_RowDataBound">
            <Columns>
                <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
                <asp:BoundField DataField="Style" HeaderText="题型名称" />
                <asp:BoundField DataField="Score" HeaderText="每题分值" />
                <asp:BoundField DataField="Sortid" HeaderText="排序" />
                <asp:BoundField DataField="RandExamRangeID" HeaderText="编号" ReadOnly="true" />
                <asp:BoundField DataField="Explain" HeaderText="题型说明" />
                <asp:BoundField DataField="Type" HeaderText="类型" ReadOnly="true" />
            </Columns>
        </asp:GridView>
        <p><a href="Admin_RandExamLog_Manage.aspx">返回试卷列表</a></p>
    </form>
</body>
</html>
