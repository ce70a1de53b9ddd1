<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_Office" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>添加科室</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <table>
            <tr><td>科室：</td><td><asp:TextBox ID="tbxOffice" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="tbxOffice" ErrorMessage="请填写科室" /></td></tr>
            <tr><td>排序：</td><td><asp:TextBox ID="tbxSortID" runat="server" Text="0" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="tbxSortID" ErrorMessage="请填写排序" />
                <asp:RangeValidator ID="RangeValidator1" runat="server" ControlToValidate="tbxSortID" Type="Integer" MinimumValue="0" MaximumValue="99999" ErrorMessage="排序须为整数" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnOK" runat="server" Text="添加" OnClick="btnOK_Click" /></td></tr>
            <tr><td>从Excel导入：</td><td><input type="file" id="fileup" runat="server" />
                <asp:Button ID="btnExcel_In" runat="server" Text="导入" OnClick="btnExcel_In_Click" CausesValidation="false" /></td></tr>
        </table>
        <p><a href="Admin_Office_Manage.aspx">返回科室管理</a></p>
    </form>
</body>
</html>
