<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Duty_Manage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>职称管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnAdd" runat="server" Text="添加职称" OnClick="btnAdd_Click" />
        <asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
        <asp:Button ID="btnExcel_Out" runat="server" Text="导出到Excel" OnClick="btnExcel_Out_Click" />
        <asp:Label ID="lblErr" runat="server" ForeColor="Red" />
        <asp:GridView ID="grvDuty" runat="server" DataSourceID="dsDuty" DataKeyNames="DutyID" AutoGenerateColumns="false" OnRowUpdated="grvDuty_RowUpdated">
            <Columns>
                <asp:BoundField DataField="DutyID" HeaderText="ID" ReadOnly="true" />
                <asp:BoundField DataField="Duty" HeaderText="职称" />
                <asp:BoundField DataField="SortID" HeaderText="排序" />
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="更新" CancelText="取消" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsDuty" runat="server"
            SelectCommand="SELECT [DutyID], [Duty], [SortID] FROM [Duty] ORDER BY [SortID], [DutyID]"
            UpdateCommand="UPDATE [Duty] SET [Duty]=@Duty, [SortID]=@SortID WHERE [DutyID]=@DutyID"
            DeleteCommand="DELETE FROM [Duty] WHERE [DutyID]=@DutyID"
            InsertCommand="INSERT INTO [Duty]([Duty], [SortID]) VALUES(@Duty, @SortID)">
            <UpdateParameters>
                <asp:Parameter Name="Duty" Type="String" />
                <asp:Parameter Name="SortID" Type="Int32" />
                <asp:Parameter Name="DutyID" Type="Int32" />
            </UpdateParameters>
            <DeleteParameters>
                <asp:Parameter Name="DutyID" Type="Int32" />
            </DeleteParameters>
            <InsertParameters>
                <asp:Parameter Name="Duty" Type="String" />
                <asp:Parameter Name="SortID" Type="Int32" DefaultValue="0" />
            </InsertParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
