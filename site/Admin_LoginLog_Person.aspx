<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_LoginLog_Person" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>个人登录记录</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="gvList" runat="server" AutoGenerateColumns="false" HorizontalAlign="Center">
            <Columns>
                <asp:BoundField DataField="AdminLoginID" HeaderText="编号" />
                <asp:BoundField DataField="LoginTime" HeaderText="登录时间" />
                <asp:BoundField DataField="OnTime" HeaderText="在线时间(分钟)" />
            </Columns>
        </asp:GridView>
        <div align="center"><a href="Admin_LoginLog.aspx">返回</a></div>
    </form>
</body>
</html>
