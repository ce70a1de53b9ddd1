<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Exam_Test" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>考试</title>
    <script type="text/javascript">
        <asp:Literal ID="ltSeconds" runat="server" />
        var bConfirmClose = true;
        function ShowConfirmClose(b) { bConfirmClose = b; }
        function ShowConfirm() { return confirm('确定要交卷吗？'); }
        function SetTestIcon(c, w, i) { }
        function SetTestIcon1(c, w, i) { }
        function ShowKey(k) { }
        window.onbeforeunload = function () { if (bConfirmClose) return '考试尚未交卷，确定离开吗？'; };
        function Tick() {
            if (typeof Seconds == 'undefined') return;
            var s = document.getElementById('spanTime');
            if (Seconds <= 0) {
                ShowConfirmClose(false);
                document.forms['form1'].submit();
                return;
            }
            s.innerHTML = Math.floor(Seconds / 60) + '分' + (Seconds % 60) + '秒';
            Seconds--;
            setTimeout(Tick, 1000);
        }
        window.onload = Tick;
        // 答题期间定时访问 IamOnline，保持登录（交卷按登录的考生记成绩）
        setInterval(function () { new Image().src = 'IamOnline.aspx?' + new Date().getTime(); }, 600000);
    </script>
</head>
<body>
    <uc1:Top ID="Top" runat="server" />
    <asp:Literal ID="ltForm" runat="server" />
    <div align="center">
        <h2><asp:Literal ID="ltlTestName" runat="server" /></h2>
        考试时间：<asp:Label ID="lblTime" runat="server" />分钟　总分：<asp:Label ID="lblScore" runat="server" />分　剩余时间：<span id="spanTime"></span>
    </div>
    <asp:Table ID="tblAllTest" runat="server" HorizontalAlign="Center" />
    <asp:Literal ID="ltFormEnd" runat="server" />
</body>
</html>
