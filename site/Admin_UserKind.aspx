<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_UserKind" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加用户类别</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <table>
            <tr><td>用户类别：</td><td><asp:TextBox ID="tbxUserKind" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbxUserKind" ErrorMessage="请填写用户类别" /></td></tr>
            <tr><td>排序：</td><td><asp:TextBox ID="tbxSortID" runat="server" Text="0" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbxSortID" ErrorMessage="请填写排序" />
                <asp:RangeValidator ID="RangeValidator1" runat="server" ControlToValidate="tbxSortID" Type="Integer" MinimumValue="0" MaximumValue="99999" ErrorMessage="排序须为整数" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="添加" OnClick="btnOK_Click" /></td></tr>
            <tr><td>从Excel导入：</td><td><asp:FileUpload ID="fileup" runat="server" />
                <asp:Button ID="btnExcel_In" runat="server" Text="导入" OnClick="btnExcel_In_Click" CausesValidation="false" /></td></tr>
        </table>
        <p><a href="Admin_UserKind_Manage.aspx">返回用户类别管理</a></p>
    </form>
</body>
</html>
