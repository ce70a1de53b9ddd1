<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Score" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>题型分数</title>
</head>
<body>
    <form id="form1" runat="server">
        题库：<asp:Label ID="lblTKName" runat="server" />
        <asp:GridView ID="grvStyle" runat="server" AutoGenerateColumns="false" OnRowEditing="grvStyle_RowEditing" OnRowUpdating="grvStyle_RowUpdating" OnRowCancelingEdit="grvStyle_RowCancelingEdit">
            <Columns>
                <asp:BoundField DataField="StyleID" HeaderText="编号" ReadOnly="true" />
                <asp:BoundField DataField="Style" HeaderText="题型" />
                <asp:BoundField DataField="Score" HeaderText="分数" />
                <asp:CommandField ShowEditButton="true" EditText="修改" UpdateText="保存" CancelText="取消" ButtonType="Button" />
                <asp:BoundField DataField="Explain" HeaderText="说明" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
