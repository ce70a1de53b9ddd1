<%@ Control Language="C#" AutoEventWireup="true" Inherits="EvviTro.Bottom" %>
<div class="bottom">
    <asp:Label ID="lblUserCount" runat="server" />&nbsp;&nbsp;<asp:HyperLink ID="hplLogin" runat="server" />
</div>
