<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.RandExam_Test" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>随机考试</title>
    <script type="text/javascript">
        <asp:Literal ID="ltSeconds" runat="server" />
        var bConfirmClose = true;
        function ShowConfirmClose(b) { bConfirmClose = b; }
        function ShowConfirm() { return confirm('确定要交卷吗？'); }
        function SetTestIcon(c, w, i) { w.style.visibility = (w.style.visibility == 'hidden') ? 'visible' : 'hidden'; }
        function SetTestIcon1(c, w, i) { w.style.visibility = 'hidden'; }
        window.onbeforeunload = function () { if (bConfirmClose) return '考试尚未交卷，确定要离开吗？'; };
        function CountDown() {
            if (typeof Seconds == 'undefined') return;
            var el = document.getElementById('spanLeft');
            if (el) el.innerHTML = Math.floor(Seconds / 60) + '分' + (Seconds % 60) + '秒';
            if (Seconds <= 0) { ShowConfirmClose(false); document.form1.submit(); return; }
            Seconds--;
            setTimeout(CountDown, 1000);
        }
        window.onload = CountDown;
        // 答题期间定时访问 IamOnline，保持登录（交卷按登录的考生记成绩）
        setInterval(function () { new Image().src = 'IamOnline.aspx?' + new Date().getTime(); }, 600000);
    </script>
</head>
<body>
    <uc1:Top ID="Top" runat="server" />
    <h2><asp:Literal ID="ltlTestName" runat="server" /></h2>
    <div>考试时间：<asp:Label ID="lblTime" runat="server" />分钟　总分：<asp:Label ID="lblScore" runat="server" />分　剩余时间：<span id="spanLeft"></span></div>
    <asp:Literal ID="ltForm" runat="server" />
    <asp:Literal ID="ltAllTestIDs" runat="server" />
    <asp:Table ID="tblAllTest" runat="server" />
    <asp:Literal ID="ltFormEnd" runat="server" />
</body>
</html>
