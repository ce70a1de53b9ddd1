<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Office_Manage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>科室管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnAdd" runat="server" Text="添加科室" OnClick="btnAdd_Click" />
        <asp:Button ID="btnRefresh" runat="server" Text="刷新" OnClick="btnRefresh_Click" />
        <asp:Button ID="btnExcel_Out" runat="server" Text="导出到Excel" OnClick="btnExcel_Out_Click" />
        <asp:Label ID="lblErr" runat="server" ForeColor="Red" />
        <asp:GridView ID="grvOffice" runat="server" DataSourceID="dsOffice" DataKeyNames="OfficeID" AutoGenerateColumns="false" OnRowUpdated="grvOffice_RowUpdated">
            <Columns>
                <asp:BoundField DataField="OfficeID" HeaderText="ID" ReadOnly="true" />
                <asp:BoundField DataField="Office" HeaderText="科室" />
                <asp:BoundField DataField="SortID" HeaderText="排序" />
                <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="更新" CancelText="取消" />
            </Columns>
        </asp:GridView>
        <asp:SqlDataSource ID="dsOffice" runat="server"
            SelectCommand="SELECT [OfficeID], [Office], [SortID] FROM [Office] ORDER BY [SortID], [OfficeID]"
            UpdateCommand="UPDATE [Office] SET [Office]=@Office, [SortID]=@SortID WHERE [OfficeID]=@OfficeID"
            DeleteCommand="DELETE FROM [Office] WHERE [OfficeID]=@OfficeID"
            InsertCommand="INSERT INTO [Office]([Office], [SortID]) VALUES(@Office, @SortID)">
            <UpdateParameters>
                <asp:Parameter Name="Office" Type="String" />
                <asp:Parameter Name="SortID" Type="Int32" />
                <asp:Parameter Name="OfficeID" Type="Int32" />
            </UpdateParameters>
            <DeleteParameters>
                <asp:Parameter Name="OfficeID" Type="Int32" />
            </DeleteParameters>
            <InsertParameters>
                <asp:Parameter Name="Office" Type="String" />
                <asp:Parameter Name="SortID" Type="Int32" DefaultValue="0" />
            </InsertParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
