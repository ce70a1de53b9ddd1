<%@ Page Language="C#" AutoEventWireup="true" Inherits="Admin_ExamLog_ShowTest" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>考生试卷</title>
    <script type="text/javascript">
        function ShowTest(n) { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tbSelect" runat="server" align="center">
            <tr><td>选项显示方式：
                <asp:RadioButtonList ID="rdBtnLines" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                    <asp:ListItem Value="0">选项在同一行</asp:ListItem>
                    <asp:ListItem Value="1" Selected="True">每个选项一行</asp:ListItem>
                </asp:RadioButtonList>
                <asp:Button ID="btnLine" runat="server" Text="预览试卷" OnClick="btnLine_Click" />
            </td></tr>
        </table>
        <div id="divButton" runat="server" style="display:none">
            <asp:Button ID="btnExport2Word" runat="server" Text="导出到Word" OnClick="btnExport2Word_Click" />
            <asp:Literal ID="ltlBack" runat="server" />
        </div>
        <table id="tblTest" runat="server" width="100%" style="display:none">
            <tr><td colspan="2" align="center"><h2><asp:Label ID="lblCaption" runat="server" /></h2></td></tr>
            <tr>
                <td style="width: 15%; vertical-align: top;"><asp:Literal ID="ltName" runat="server" /></td>
                <td style="border-left: 1px dashed #000000; padding:20px;"><asp:Literal ID="ltTest" runat="server" /></td>
            </tr>
        </table>
    </form>
</body>
</html>
