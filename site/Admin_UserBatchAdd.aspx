<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_UserBatchAdd" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>批量添加用户</title>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <p>每行一个用户，各项以逗号分隔：编号,用户名,密码,权限,性别,出生日期,锁定,电话,住址,用户类别,科室,职称（前四项必填）</p>
        <asp:TextBox ID="tbxData" runat="server" TextMode="MultiLine" Rows="10" Columns="80" /><br />
        <asp:Button ID="btnOK" runat="server" Text="批量添加" OnClick="btnOK_Click" />
        <p>从Excel导入：<asp:FileUpload ID="fileup" runat="server" />
        <asp:Button ID="btnAdd" runat="server" Text="导入" OnClick="btnAdd_Click" /></p>
        <p>录入成功：</p>
        <asp:TextBox ID="tbxOK" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
        <p>录入失败：</p>
        <asp:TextBox ID="tbxBad" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
        <p><a href="Admin_User_Manage.aspx">返回用户管理</a></p>
    </form>
</body>
</html>
