<%@ Application Codebehind="UI.Web/Global.asax.cs" Inherits="SYSADEX.PortalEmpleo.UI.Web.MvcApplication" Language="C#" %>
