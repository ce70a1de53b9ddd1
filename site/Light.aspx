<%@ Page Language="C#" AutoEventWireup="true" Inherits="Light" %>
