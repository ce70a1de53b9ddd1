<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.index" %>
<%@ Register Src="RefreshOutTime.ascx" TagName="RefreshOutTime" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医学考试系统</title>
</head>
<body>
    <form id="Form1" runat="server">
        <div><asp:Image ID="imgLogo" runat="server" AlternateText="医学考试系统" /></div>
        <table>
            <tr>
                <td valign="top">
                    <ul>
                        <li><a href="index1.aspx?TestType=1">章节练习</a></li>
                        <li><a href="index1.aspx?TestType=2">模拟考场</a></li>
                        <li><a href="index1.aspx?TestType=3">考试实测</a></li>
                        <li><a href="AllExam.aspx">指定考试</a></li>
                        <li><asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="Admin_Login.aspx">用户登录</asp:HyperLink></li>
                    </ul>
                </td>
                <td valign="top"><iframe src="Admin_Login.aspx" name="login" width="360" height="200" frameborder="0"></iframe></td>
            </tr>
        </table>
        <div><asp:Literal ID="Literal1" runat="server" /></div>
        <uc1:RefreshOutTime ID="RefreshOutTime1" runat="server" />
    </form>
</body>
</html>
