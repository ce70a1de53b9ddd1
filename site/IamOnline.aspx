<%@ Page Language="C#" AutoEventWireup="true" Inherits="IamOnline" %>
