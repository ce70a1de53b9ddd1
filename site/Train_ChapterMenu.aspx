<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Train_ChapterMenu" %>
<%@ Register Src="Top.ascx" TagName="Top" TagPrefix="uc1" %>
<%@ Register Src="Bottom.ascx" TagName="Bottom" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>章节目录</title>
</head>
<body>
<uc1:Top ID="Top" runat="server" />
<asp:Table ID="tblChapter" runat="server" />
<uc1:Bottom ID="Bottom" runat="server" />
</body>
</html>
