<%@ Application Codebehind="Global.asax.cs" Inherits="SYSADEX.PortalEmpleo.UI.Web.MvcApplication" Language="C#" %>
