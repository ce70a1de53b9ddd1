<%@ Page Language="C#" AutoEventWireup="true" Inherits="CheckTest_Main" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>试题校对</title>
    <script type="text/javascript">
        function ShowKey(o) { o.style.visibility = 'visible'; }
        function HideAllKeys() { location.reload(); }
        function CheckAnswer() {
            var a = document.getElementsByTagName('input');
            for (var i = 0; i < a.length; i++) {
                if (a[i].name.indexOf('Answer_') != 0) continue;
                var id = a[i].name.substring(7), r = document.getElementsByName('Reply_' + id), reply = '';
                for (var j = 0; j < r.length; j++)
                    if ((r[j].type != 'radio' && r[j].type != 'checkbox') || r[j].checked) reply += r[j].value;
                var right = reply != '' && reply.replace(/^\s+|\s+$/g, '') == a[i].value;
                document.getElementById('color_' + id).style.color = right ? '' : 'red';
                var k = document.getElementById('Key' + id + '_Answer');
                if (k && !right) ShowKey(k);
            }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" onsubmit="return false;">
        <asp:Table ID="tblAllTest" runat="server" />
    </form>
</body>
</html>
