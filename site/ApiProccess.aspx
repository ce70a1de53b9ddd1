<%@ Page Language="C#" AutoEventWireup="false" Inherits="ApiProccess" %>
