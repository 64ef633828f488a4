<%@ Application Codebehind="Global.asax.cs" Inherits="Nyx.MvcApplication" Language="C#" %>
