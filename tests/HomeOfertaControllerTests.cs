/*
 * Drives HomeController and OfertaController as a request would, with Mvc.Preparar supplying an
 * optional session and request values. It then checks the views and ViewBag entries they produce
 * against rows saved beforehand through ServiciosTests.CreaEmpresa and CreaCandidato. The store is
 * shared with other test classes, so expectations are either narrowed by company id or computed
 * from a service count instead of fixed in advance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.UI.Web.Controllers;
using SYSADEX.PortalEmpleo.UI.Web.Models.Json;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    /// <summary>
    /// Being in the Portal collection, like the other classes that use Entorno, keeps xUnit from
    /// running these tests in parallel with them over the same store.
    /// </summary>
    [Collection("Portal")]
    public class HomeOfertaControllerTests
    {
        /// <summary>
        /// Builds a logged-in session for a user that is already saved; the caller chooses which
        /// user type it claims.
        /// </summary>
        public static MiSesion Sesion(Usuario usuario, string tipo)
        {
            return new MiSesion { Logueado = true, TipoUsuario = tipo, UsuarioIdLogueado = usuario.UsuarioId, NombreUsuario = usuario.NombreUsuario };
        }

        [Fact]
        public void Index_ListaDiezOfertasActivasPorPaginaConElTotal()
        {
            ServiciosTests.CreaEmpresa("home1", Enumerable.Range(1, 11).Select(i => new OfertaTrabajo { Titulo = "Home " + i }).ToArray());
            int total;
            using (var servicio = new OfertasServicio(Entorno.NuevaUnidad()))
            {
                // The total is read back with no filter instead of being assumed to be eleven,
                // because offers saved by other tests in the shared store count too.
                total = servicio.NumeroOfertasTrabajoFiltraje(null, null, null, null, null, null, null, null);
            }

            // Index with no arguments renders the full home page; the session here only checks
            // that its user type reaches the ViewBag.
            var primera = (ViewResult)Mvc.Preparar(new HomeController(), new MiSesion { TipoUsuario = TipoUsuario.Empresa }).Index();
            Assert.Equal("/Views/Home/Home.cshtml", primera.ViewName);
            Assert.Equal(total, (int)primera.ViewBag.TotalRegistros);
            Assert.Equal(10, ((IList<OfertaTrabajo>)primera.ViewBag.OfertasTrabajo).Count);
            Assert.Equal(TipoUsuario.Empresa, (string)primera.ViewBag.TipoUsuario);

            // The last page number is the total divided by ten, rounded up: with 23 offers, (23 +
            // 9) / 10 = 3.
            var ultima = (ViewResult)Mvc.Preparar(new HomeController(), null, "page", ((total + 9) / 10).ToString()).Index();
            // The last page holds what is left after the full pages, from 1 to 10: 23 gives 23 -
            // 22 / 10 * 10 = 3, while 20 gives 20 - 19 / 10 * 10 = 10 rather than 0.
            Assert.Equal(total - (total - 1) / 10 * 10, ((IList<OfertaTrabajo>)ultima.ViewBag.OfertasTrabajo).Count);
        }

        [Fact]
        public void Busqueda_DevuelveLasOfertasQueCumplenYGuardaElFiltroEnLaSesion()
        {
            // Only Pintor has a minimum salary of at least 1000, so the filter drops Soldador at
            // 900; the company id keeps other tests' offers out.
            var empresa = ServiciosTests.CreaEmpresa("home2", new OfertaTrabajo { Descripcion = "Soldador", SueldoMin = 900 }, new OfertaTrabajo { Descripcion = "Pintor", SueldoMin = 2000 });
            var filtro = new JsonParametrosBusquedaOfertas { EmpresaId = empresa.UsuarioId, RangoSalarialMin = 1000 };

            var home = Mvc.Preparar(new HomeController());
            // With a filter, Index answers with the listing partial only and stores the filter in
            // the session under parametrosBusqueda.
            var parcial = home.Index(filtro);
            Assert.Equal("~/Views/Home/Controles/vucListadoOfertas.cshtml", parcial.ViewName);
            Assert.Equal(new[] { "Pintor" }, ((IList<OfertaTrabajo>)parcial.Model).Select(o => o.Descripcion));
            Assert.Equal(1, (int)parcial.ViewBag.TotalRegistros);

            var siguiente = Mvc.Preparar(new HomeController());
            // Copying that session value into a fresh controller acts as a later request from the
            // same visitor: the plain Index then applies the stored filter instead of listing
            // every offer.
            siguiente.Session["parametrosBusqueda"] = home.Session["parametrosBusqueda"];
            var pagina = (ViewResult)siguiente.Index();
            Assert.Equal(new[] { "Pintor" }, ((IList<OfertaTrabajo>)pagina.ViewBag.OfertasTrabajo).Select(o => o.Descripcion));

            var listar = Mvc.Preparar(new HomeController());
            // ListarOfertas returns the partial's path as a string and leaves the matching offers
            // in ViewData.Model.
            Assert.Equal("Controles/vucListadoOfertas", listar.ListarOfertas(new JsonParametrosBusquedaOfertas { PalabrasClave = "Soldador", EmpresaId = empresa.UsuarioId }));
            Assert.Equal(new[] { "Soldador" }, ((IList<OfertaTrabajo>)listar.ViewData.Model).Select(o => o.Descripcion));
        }

        [Fact]
        public void Listas_DevuelvenPaisesProvinciasCategoriasSubcategoriasYEmpresas()
        {
            var empresa = ServiciosTests.CreaEmpresa("home3");
            var paises = (List<JsonPais>)Mvc.Preparar(new HomeController()).ListarPaises().Data;
            var espanya = paises.Single(p => p.Nombre == "España");
            var provincias = (List<JsonProvincia>)Mvc.Preparar(new HomeController()).ListaProvinciasPorPais(espanya.Id).Data;
            Assert.Equal(52, provincias.Count);
            // Sequences are compared item by item, so ListaProvincias must return the same ids in
            // the same order as the list for Spain.
            Assert.Equal(provincias.Select(p => p.Id), ((List<JsonProvincia>)Mvc.Preparar(new HomeController()).ListaProvincias().Data).Select(p => p.Id));

            var categoria = ((List<JsonCategoriaOferta>)Mvc.Preparar(new HomeController()).ListaCategoriasOfertas().Data).Single(c => c.Nombre == "Educación y formación");
            var subcategorias = (List<JsonSubcategoriaOferta>)Mvc.Preparar(new HomeController()).ListaSubcategoriasOfertas(categoria.Id).Data;
            Assert.Equal(new[] { "Formación para el empleo", "Profesorado" }, subcategorias.Select(s => s.Nombre).OrderBy(n => n));
            Assert.Contains((List<JsonEmpresa>)Mvc.Preparar(new HomeController()).ListaEmpresas().Data, e => e.Id == empresa.UsuarioId && e.Nombre == "home3");
        }

        [Fact]
        public void ObtenerOferta_MuestraLaOfertaYSiElCandidatoEstaInscrito()
        {
            var oferta = new OfertaTrabajo { Titulo = "Oferta para ver" };
            ServiciosTests.CreaEmpresa("home4", oferta);
            var candidato = ServiciosTests.CreaCandidato("home5");

            // With no session, CandidatoInscrito is false and the offer comes back with its
            // company loaded.
            var anonimo = Mvc.Preparar(new OfertaController()).ObtenerOferta(oferta.OfertaTrabajoId);
            Assert.Equal("~/Views/Oferta/ViewOfertaTrabajo.cshtml", anonimo.ViewName);
            Assert.Equal("home4", ((OfertaTrabajo)anonimo.Model).Empresa.Nombre);
            Assert.False((bool)anonimo.ViewBag.CandidatoInscrito);

            var sesion = Sesion(candidato, TipoUsuario.Candidato);
            Assert.False((bool)Mvc.Preparar(new OfertaController(), sesion).ObtenerOferta(oferta.OfertaTrabajoId).ViewBag.CandidatoInscrito);
            // The inscription goes through CandidatoController with the same session, so the next
            // ObtenerOferta sees it.
            Mvc.Preparar(new CandidatoController(), sesion).InscribirseAOferta(oferta.OfertaTrabajoId);
            var inscrito = Mvc.Preparar(new OfertaController(), sesion).ObtenerOferta(oferta.OfertaTrabajoId);
            Assert.Equal("~/Views/Oferta/ViewOfertaTrabajo.cshtml", inscrito.ViewName);
            Assert.True((bool)inscrito.ViewBag.CandidatoInscrito);
        }
    }
}
