<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.Admin_Index" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>医学考试系统 - 后台管理</title>
</head>
<asp:Literal ID="ltrFromeSet" runat="server" />
</html>
