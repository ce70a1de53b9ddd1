<%@ Page Language="C#" AutoEventWireup="true" Inherits="RefreshOutTime_Page" %>
