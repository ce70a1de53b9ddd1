<%@ Control Language="C#" AutoEventWireup="true" Inherits="RefreshOutTime" %>
<script type="text/javascript">
    // 每分钟向 RefreshOutTime.aspx 报告在线
    setInterval(function () {
        var x = new XMLHttpRequest();
        x.open('GET', 'RefreshOutTime.aspx?t=' + new Date().getTime(), true);
        x.send();
    }, 60000);
</script>
