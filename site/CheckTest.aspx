<%@ Page Language="C#" AutoEventWireup="true" Inherits="CheckTest" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>试题校对</title>
</head>
<frameset cols="220,*">
    <frame name="left" src="CheckTest_Left.aspx" />
    <frame name="main" src="about:blank" />
</frameset>
</html>
