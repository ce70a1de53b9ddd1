<%@ Page Language="C#" AutoEventWireup="true" Inherits="SoftExpired" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>软件已过期</title>
</head>
<body>
    <p align="center">软件试用期已过，请与软件开发单位联系。</p>
</body>
</html>
