/*
 * Serves the public job-offer home page and the lookup data its search form needs. Index reads a
 * page number from the query string and a search filter from session state, then asks
 * OfertasServicio for one page of ten offers plus the total match count. The POST actions take a
 * new filter and return only the rendered list, and POST Index also saves that filter in session
 * so later GET pages reuse it. The GET actions return JSON lists of countries, provinces,
 * categories, subcategories and companies. Every query opens its own UnidadTrabajo from the
 * connection string read in the constructor and disposes it when done.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.UI.Web.Models;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using System.Web.Security;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using SYSADEX.PortalEmpleo.UI.Web.Models.Json;

namespace SYSADEX.PortalEmpleo.UI.Web.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Only the JSON lookup actions use this field. Each one assigns a new instance in a using
        /// block, so the field holds a disposed unit once that action returns.
        /// </summary>
        private UnidadTrabajo unidadTrabajo;
        private string cadenaConexion;
        /// <summary>
        /// The only use is in ListaProvincias, which compares it with each country's Codigo.
        /// </summary>
        private string paisDominio; //Esto será dinámico cuando la plataforma esté desplegada en más países


        public HomeController()
        {
            // If this named entry is absent from configuration, the indexer yields null and
            // creating the controller throws.
            this.cadenaConexion = ConfigurationManager.ConnectionStrings["SYSADEXPortalEmpleoConexion"].ConnectionString;
            this.paisDominio = "ES";
        }
        
        public ActionResult Index()
        {
            //Relleno el controlador para las llamadas a la API de la home
            ViewBag.RutaController = RouteData.Values["controller"];

            int numeroPagina = 1;
            // A request with ?page=3 gives numeroPagina 3. A value that is not an integer makes
            // int.Parse throw a FormatException.
            if (Request["page"] != null)
            {
                numeroPagina = int.Parse(Request["page"]);
            }
          
            
            JsonParametrosBusquedaOfertas filtro = new JsonParametrosBusquedaOfertas();
            // Reusing the filter saved by POST Index keeps paging links on the last search. With
            // nothing saved, a blank filter is used.
            if (Session["parametrosBusqueda"] != null)
            {
                filtro = Session["parametrosBusqueda"] as JsonParametrosBusquedaOfertas;
            }

            IList<OfertaTrabajo> lstOfertas = new List<OfertaTrabajo>();
            lstOfertas = this.FiltrajeOfertasTrabajo(filtro, numeroPagina, 10);

            ViewBag.OfertasTrabajo = lstOfertas;
            // The count uses the same filter without paging, so the view can relate this page of
            // ten to the full match set. It opens a second unit of work, separate from the one
            // used for the page.
            ViewBag.TotalRegistros = this.TotalOfertasFiltraje(filtro);
            if (Session["MiSesion"] != null)
            {
                // The user type is only exposed when a MiSesion object is stored in session.
                ViewBag.TipoUsuario = (Session["MiSesion"] as MiSesion).TipoUsuario;
            }

            return View("/Views/Home/Home.cshtml");
        }


        /// <summary>
        /// Handles a search form post and returns only the offer list partial, not the whole page.
        /// </summary>
        [HttpPost]
        public PartialViewResult Index(JsonParametrosBusquedaOfertas parametrosBusqueda)
        {
            JsonParametrosBusquedaOfertas filtro = parametrosBusqueda;
            IList<OfertaTrabajo> lstOfertas = new List<OfertaTrabajo>();

            // The filter is stored before querying so that later GET requests to Index with a page
            // parameter page through this same search.
            Session["parametrosBusqueda"] = parametrosBusqueda;

            int numeroPagina = 1;
            if (Request["page"] != null)
            {
                numeroPagina = int.Parse(Request["page"]);
            }

            lstOfertas = FiltrajeOfertasTrabajo(parametrosBusqueda, numeroPagina, 10);
            ViewBag.OfertasTrabajo = lstOfertas;
            ViewBag.TotalRegistros = this.TotalOfertasFiltraje(parametrosBusqueda);

            return PartialView("~/Views/Home/Controles/vucListadoOfertas.cshtml", lstOfertas);
        }

        /// <summary>
        /// Results are sorted by FechaAlta descending. The third filter argument is always passed
        /// as null.
        /// </summary>
        private List<OfertaTrabajo> FiltrajeOfertasTrabajo(JsonParametrosBusquedaOfertas filtro, int numeroPagina, int numeroResultados)
        {
            List<OfertaTrabajo> lstRes = new List<OfertaTrabajo>();
            using (OfertasServicio srvOfertas = new OfertasServicio(new UnidadTrabajo(this.cadenaConexion)))
            {
                lstRes = srvOfertas.ObtenerOfertasTrabajoFiltraje(numeroPagina, numeroResultados, "FechaAlta", "DESC", filtro.PalabrasClave, filtro.EmpresaId, null, filtro.ProvinciaId, filtro.CategoriaOfertaId, filtro.SubcategoriaOfertaId, filtro.RangoSalarialMin, filtro.RangoSalarialMax);
            }
            return lstRes;

        }

        /// <summary>
        /// Takes the same filter arguments as FiltrajeOfertasTrabajo but without page, size or
        /// sort, and returns the total number of matches.
        /// </summary>
        private int TotalOfertasFiltraje(JsonParametrosBusquedaOfertas filtro)
        {
            int Res = 0;
            using (OfertasServicio srvOfertas = new OfertasServicio(new UnidadTrabajo(this.cadenaConexion)))
            {
                Res = srvOfertas.NumeroOfertasTrabajoFiltraje(filtro.PalabrasClave, filtro.EmpresaId, null, filtro.ProvinciaId, filtro.CategoriaOfertaId, filtro.SubcategoriaOfertaId, filtro.RangoSalarialMin, filtro.RangoSalarialMax);
            }
            return Res;

        }

        /// <summary>
        /// Returns the list markup as a string instead of a view result. Unlike POST Index, it does
        /// not save the filter in session, so a later GET to Index still shows the previous search.
        /// </summary>
        [HttpPost]
        public string ListarOfertas(JsonParametrosBusquedaOfertas parametrosBusqueda)
        {

            JsonParametrosBusquedaOfertas filtro = parametrosBusqueda;
            IList<OfertaTrabajo> lstOfertas = new List<OfertaTrabajo>();

            int numeroPagina = 1;
            if (Request["page"] != null)
            {
                numeroPagina = int.Parse(Request["page"]);
            }

            using (OfertasServicio srvOfertas = new OfertasServicio(new UnidadTrabajo(this.cadenaConexion)))
            {
                lstOfertas = srvOfertas.ObtenerOfertasTrabajoFiltraje(numeroPagina, 10,  "FechaAlta", "DESC", filtro.PalabrasClave, filtro.EmpresaId, null, filtro.ProvinciaId, filtro.CategoriaOfertaId, filtro.SubcategoriaOfertaId, filtro.RangoSalarialMin, filtro.RangoSalarialMax);
                // Both the page and the count come from a single service instance, and
                // TotalRegistros is set before the partial is rendered.
                ViewBag.TotalRegistros = srvOfertas.NumeroOfertasTrabajoFiltraje(filtro.PalabrasClave, filtro.EmpresaId, null, filtro.ProvinciaId, filtro.CategoriaOfertaId, filtro.SubcategoriaOfertaId, filtro.RangoSalarialMin, filtro.RangoSalarialMax);
            }
            // The offer list is passed as the model of the Controles/vucListadoOfertas partial.
            return this.RenderPartialViewToString("Controles/vucListadoOfertas", lstOfertas);
        }

        private IList<OfertaTrabajo> ListaOfertas()
        {
            //Obtengo el número de página de la URL. Si es nulo es que será la página por defecto
            int numeroPagina = 1;
            if (Request["page"] != null)
            {
                numeroPagina = int.Parse(Request["page"]);
            }

            IList<OfertaTrabajo> lstOfertas = null;
            using (OfertasServicio srvOfertas = new OfertasServicio(new UnidadTrabajo(this.cadenaConexion)))
            {
                // This unfiltered query passes an empty string for the keywords, while the count
                // on the next line passes null.
                lstOfertas = srvOfertas.ObtenerOfertasTrabajoFiltraje(numeroPagina, 10,  "FechaAlta", "DESC", "", null, null, null, null, null, null, null);
                ViewBag.TotalRegistros = srvOfertas.NumeroOfertasTrabajoFiltraje(null, null, null, null, null, null, null, null);
            }
            return lstOfertas;
        }

        /// <summary>
        /// The JSON response is cached for 50 seconds, so changes to countries can take up to that
        /// long to appear.
        /// </summary>
        [OutputCache(Duration = 50)]
        [HttpGet]
        public JsonResult ListarPaises()
        {
            List<JsonPais> lstPaises;
            using (this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion))
            {
                lstPaises = (from p in this.unidadTrabajo.Paises.Query()
                             select new JsonPais()
                             {
                                 Id = p.PaisId,
                                 Nombre = p.Texto
                             }).OrderBy(p => p.Nombre).ToList();
                // ToList has already loaded the results, so disposing the unit after return does
                // not affect the data being serialized.
                return this.Json(lstPaises, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        public JsonResult ListaProvinciasPorPais(int idPais)
        {
            List<JsonProvincia> lstProvincias;
            using (this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion))
            {
                // The join matches on the same PaisId that the where clause tests. It only drops
                // provinces whose country row does not exist.
                lstProvincias = (from p in this.unidadTrabajo.Provincias.Query()
                                 join a in this.unidadTrabajo.Paises.Query() on p.PaisId equals a.PaisId
                                 where a.PaisId == idPais
                                 select new JsonProvincia()
                                 {
                                     Id = p.ProvinciaId,
                                     Nombre = p.Texto
                                 }).OrderBy(p => p.Nombre).ToList();
                return this.Json(lstProvincias, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        public JsonResult ListaProvincias()
        {
            List<JsonProvincia> lstProvincias;
            using (this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion))
            {
                // Returns the provinces of the country whose code equals paisDominio, which is
                // always ES as set in the constructor.
                lstProvincias = (from p in this.unidadTrabajo.Provincias.Query()
                                 join a in this.unidadTrabajo.Paises.Query() on p.PaisId equals a.PaisId
                                 where a.Codigo == this.paisDominio
                                 select new JsonProvincia()
                                 {
                                     Id = p.ProvinciaId,
                                     Nombre = p.Texto
                                 }).OrderBy(p => p.Nombre).ToList();
                return this.Json(lstProvincias, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        public JsonResult ListaCategoriasOfertas()
        {
            List<JsonCategoriaOferta> lstCategorias;
            using (this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion))
            {
                // From AsParallel onward the projection runs as PLINQ in memory. There is no
                // OrderBy or AsOrdered, so the list order can change from call to call.
                lstCategorias = (from p in this.unidadTrabajo.CategoriasOfertas.Query().AsParallel()
                                 select new JsonCategoriaOferta()
                                 {
                                     Id = p.CategoriaOfertaId,
                                     Nombre = p.Titulo
                                 }).ToList();
                return this.Json(lstCategorias, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        public JsonResult ListaSubcategoriasOfertas(int CategoriaId)
        {
            List<JsonSubcategoriaOferta> lstSubcategorias;
            using (this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion))
            {
                // The CategoriaId filter comes after AsParallel, so it is applied in memory to the
                // subcategories already fetched. Each item echoes the requested CategoriaId back
                // to the caller.
                lstSubcategorias = (from p in this.unidadTrabajo.SubcategoriasOfertas.Query().AsParallel()
                                    where p.CategoriaOfertaId == CategoriaId
                                    select new JsonSubcategoriaOferta()
                                    {
                                        Id = p.SubcategoriaOfertaId,
                                        Nombre = p.Titulo,
                                        CategoriaId = CategoriaId
                                    }).ToList();
                return this.Json(lstSubcategorias, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        public JsonResult ListaEmpresas()
        {
            List<JsonEmpresa> lstEmpresas;
            using (this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion))
            {
                // OfType keeps only users that are Empresa instances, and their UsuarioId is sent
                // as the Id. As with categories, the order of the list is not fixed.
                lstEmpresas = (from p in this.unidadTrabajo.Usuarios.Query().OfType<Empresa>().AsParallel()
                               select new JsonEmpresa()
                               {
                                   Id = p.UsuarioId,
                                   Nombre = p.Nombre
                               }).ToList();
                return this.Json(lstEmpresas, JsonRequestBehavior.AllowGet);
            }
        }

    }
}
