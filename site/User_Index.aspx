<%@ Page Language="C#" AutoEventWireup="true" Inherits="User_Index" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>医学考试系统 - 考生</title>
</head>
<frameset cols="200,*" frameborder="no" border="0" framespacing="0">
    <frame name="leftFrame" src="User_Left.aspx" noresize="noresize" />
    <frame name="main" src="AllExam.aspx" />
</frameset>
</html>
