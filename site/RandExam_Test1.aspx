<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.RandExam_Test1" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc2" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>随机考试（调试）</title>
    <script type="text/javascript">
        <asp:Literal ID="ltSeconds" runat="server" />
        function ShowConfirmClose(b) { }
        function ShowConfirm() { return confirm('确定要交卷吗？'); }
        function SetTestIcon(c, w, i) { }
        function SetTestIcon1(c, w, i) { }
    </script>
</head>
<body>
    <uc1:Top ID="Top" runat="server" />
    <h2><asp:Literal ID="ltlTestName" runat="server" /></h2>
    <div>考试时间：<asp:Label ID="lblTime" runat="server" />分钟　总分：<asp:Label ID="lblScore" runat="server" />分</div>
    <asp:Literal ID="ltForm" runat="server" />
    <asp:Literal ID="ltAllTestIDs" runat="server" />
    <asp:Table ID="tblAllTest" runat="server" />
    <asp:Literal ID="ltFormEnd" runat="server" />
    <uc2:Bottom ID="Bottom" runat="server" />
</body>
</html>
