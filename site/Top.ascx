<%@ Control Language="C#" AutoEventWireup="true" Inherits="EvviTro.Top" %>
<%@ Register Src="RefreshOutTime.ascx" TagName="RefreshOutTime" TagPrefix="uc1" %>
<div id="divv" runat="server" class="head">
    <div><asp:Literal ID="ltrUserInfo" runat="server" /><asp:HyperLink ID="hplLogin" runat="server" /></div>
    <div>
        <asp:HyperLink ID="hplTK" runat="server" Visible="false" />
        <asp:Label ID="lblTrain" runat="server" Visible="false" Text=" &gt; " /><asp:HyperLink ID="hplTrain" runat="server" Visible="false" />
        <asp:Label ID="lblSource" runat="server" Visible="false" Text=" &gt; " /><asp:HyperLink ID="hplSource" runat="server" Visible="false" />
        <asp:Label ID="lblSubject" runat="server" Visible="false" Text=" &gt; " /><asp:HyperLink ID="hplSubject" runat="server" Visible="false" />
        <asp:Label ID="lblChapter" runat="server" Visible="false" Text=" &gt; " /><asp:HyperLink ID="hplChapter" runat="server" Visible="false" />
        <asp:Label ID="lblSource1" runat="server" Visible="false" /><asp:Label ID="lblTest" runat="server" Visible="false" /><asp:HyperLink ID="hplTest" runat="server" Visible="false" />
    </div>
    <uc1:RefreshOutTime ID="RefreshOutTime1" runat="server" />
</div>
