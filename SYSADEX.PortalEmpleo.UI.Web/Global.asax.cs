using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace SYSADEX.PortalEmpleo.UI.Web
{
    public class MvcApplication : System.Web.HttpApplication
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // Unhandled exceptions show the shared Error view when customErrors is enabled.
            filters.Add(new HandleErrorAttribute());
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handlers skip MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // MapRoute takes the following parameters, in order:
            // (1) Route name
            // (2) URL with parameters
            // (3) Parameter defaults
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // Parameter defaults
            );

        }

        protected void Application_Start()
        {
            // Area routes are registered before Default, so they are tried first.
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
        }
        protected void Application_OnEnd()
        {
            // Al terminar la aplicación no hay petición ni sesión: la propiedad Session lanzaría una excepción
            if (Context != null && Context.Session != null)
                Context.Session.RemoveAll();
        }
    }
}
