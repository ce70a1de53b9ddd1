<%@ Page Language="C#" AutoEventWireup="true" Inherits="EvviTro.logout" %>
