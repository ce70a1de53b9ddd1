<%@ Application Inherits="ASP.global_asax" Language="C#" ClassName="Global_App" %>
