<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_UserSetting" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>系统设置</title>
</head>
<body>
    <form id="form1" runat="server">
        <table align="center">
            <tr><td>练习是否需要登录：</td><td><asp:RadioButtonList ID="rblIsTrainTestNeedLogin" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="TRUE">需要登录</asp:ListItem>
                    <asp:ListItem Value="FALSE">不需要登录</asp:ListItem>
                </asp:RadioButtonList></td>
                <td><asp:Button ID="btnOK" runat="server" Text="保存" OnClick="btnOK_Click" /> <asp:Label ID="lblMsg" runat="server" ForeColor="Red" /></td></tr>
            <tr><td>外链答案显示方式：</td><td><asp:RadioButtonList ID="rblShowTestAnser" runat="server" RepeatDirection="Horizontal">
                    <asp:ListItem Value="TRUE">显示答案</asp:ListItem>
                    <asp:ListItem Value="FALSE">不显示答案</asp:ListItem>
                </asp:RadioButtonList></td>
                <td><asp:Button ID="btnAnserOK" runat="server" Text="保存" OnClick="btnAnserOK_Click" /> <asp:Label ID="lblAnserMsg" runat="server" ForeColor="Red" /></td></tr>
            <tr><td>登录背景图片：</td><td><asp:FileUpload ID="FileUpload1" runat="server" /></td>
                <td><asp:Button ID="btnBrowse" runat="server" Text="上传" OnClick="btnBrowse_Click" />
                    <asp:Button ID="btnBackOld" runat="server" Text="恢复默认图片" OnClick="btnBackOld_Click" /></td></tr>
            <tr><td>题库练习开放百分比：</td><td><asp:TextBox ID="tbxEP" runat="server" />%</td>
                <td><asp:Button ID="btnEP" runat="server" Text="设置" OnClick="btnEP_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
