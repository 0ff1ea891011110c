<%@ Application Codebehind="Global.asax.cs" Inherits="tormeRia.MvcApplication" Language="C#" %>
