<%@ Page Language="C#" AutoEventWireup="true" Inherits="CheckTest_Main" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>试题校对</title>
    <script type="text/javascript">
        function ShowKey(o) { o.style.visibility = 'visible'; }
        function HideAllKeys() { location.reload(); }
        function CheckAnswer() { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Table ID="tblAllTest" runat="server" />
    </form>
</body>
</html>
