<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_UserKind_Manage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>用户类别管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnAdd" runat="server" Text="添加用户类别" OnClick="btnAdd_Click" />
        <asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
        <asp:Button ID="btnExcel_Out" runat="server" Text="导出到Excel" OnClick="btnExcel_Out_Click" />
        <asp:Label ID="lblErr" runat="server" ForeColor="Red" />
        <asp:GridView ID="grvUserKind" runat="server" DataSourceID="dsUserKind" DataKeyNames="UserKindID" AutoGenerateColumns="false" OnRowUpdated="grvUserKind_RowUpdated">
            <Columns>
                <asp:BoundField DataField="UserKindID" HeaderText="ID" ReadOnly="true" />
                <asp:BoundField DataField="UserKind" HeaderText="用户类别" />
                <asp:BoundField DataField="SortID" HeaderText="排序" />
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="更新" CancelText="取消" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsUserKind" runat="server" OnInserted="dsUserKind_Inserted"
            SelectCommand="SELECT [UserKindID], [UserKind], [SortID] FROM [UserKind] ORDER BY [SortID], [UserKindID]"
            UpdateCommand="UPDATE [UserKind] SET [UserKind]=@UserKind, [SortID]=@SortID WHERE [UserKindID]=@UserKindID"
            DeleteCommand="DELETE FROM [UserKind] WHERE [UserKindID]=@UserKindID"
            InsertCommand="INSERT INTO [UserKind]([UserKind], [SortID]) VALUES(@UserKind, @SortID)">
            <UpdateParameters>
                <asp:Parameter Name="UserKind" Type="String" />
                <asp:Parameter Name="SortID" Type="Int32" />
                <asp:Parameter Name="UserKindID" Type="Int32" />
            </UpdateParameters>
            <DeleteParameters>
                <asp:Parameter Name="UserKindID" Type="Int32" />
            </DeleteParameters>
            <InsertParameters>
                <asp:Parameter Name="UserKind" Type="String" />
                <asp:Parameter Name="SortID" Type="Int32" DefaultValue="0" />
            </InsertParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
