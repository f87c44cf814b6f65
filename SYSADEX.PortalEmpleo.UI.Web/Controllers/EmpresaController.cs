/*
 * Serves a company's pages: its profile and logo, its published job offers, the state of
 * candidates' applications, its screening tests and a candidate's CV. The constructor builds one
 * UnidadTrabajo from the configured connection string and hands it to an EmpresaServicio. Actions
 * that create their own service or query UnidadTrabajo directly use that same UnidadTrabajo, so
 * all reads and writes in a request go through one data context, which Dispose releases. Every
 * action first reads "MiSesion" from the session. Changes to stored data are applied only when the
 * record's owner id equals the logged-in user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;

namespace SYSADEX.PortalEmpleo.UI.Web.Controllers
{
    public class EmpresaController : Controller
    {
        /// <summary>
        /// Built on unidadTrabajo in the constructor; each action wraps its one use of it in a
        /// using block.
        /// </summary>
        private EmpresaServicio servicioEmpresa;
        /// <summary>
        /// Shared by every service in this controller; some actions also set its context's lazy
        /// loading or query it directly.
        /// </summary>
        private UnidadTrabajo unidadTrabajo;

        private String cadenaConexion = "";
        /// <summary>
        /// Logos are always stored under this extension, whatever file was uploaded: user 42 gets
        /// "42.gif".
        /// </summary>
        private String extension = "gif";

        public EmpresaController()
        {
            cadenaConexion =
                System.Configuration.ConfigurationManager.ConnectionStrings["SYSADEXPortalEmpleoConexion"].
                    ConnectionString;
            // The service receives this same unit of work, so the direct queries below see the
            // same context as the service.
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            servicioEmpresa = new EmpresaServicio(unidadTrabajo);
        }

        [HttpGet]
        public ActionResult ObtenerDatosEmpresa()
        {
            Empresa empresa = new Empresa();
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion == null)
                return RedirectToAction("Index", new { controller = "Home" });
            using (servicioEmpresa)
            {
                // Loads by the session's user id, never by a request value, so a company can only
                // open its own profile.
                empresa = servicioEmpresa.Obtener(miSesion.UsuarioIdLogueado);
            }

            return View("~/Views/Empresa/ViewDatosEmpresa.cshtml", empresa);
        }

        [HttpPost]
        public ActionResult GuardarDatosEmpresa(Empresa empresa, HttpPostedFileBase logoEmpresa)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion == null)
                return RedirectToAction("Index", new { controller = "Home" });
            Empresa empresaRetorno = new Empresa();

            // When the posted UsuarioId is not the logged-in user, nothing is saved and an empty
            // Empresa is rendered.
            if (empresa.UsuarioId == miSesion.UsuarioIdLogueado)
            {
                using (servicioEmpresa)
                {
                    // Reloads the stored record and copies only these five fields, so other posted
                    // fields cannot overwrite stored values.
                    empresaRetorno = servicioEmpresa.Obtener(miSesion.UsuarioIdLogueado);
                    empresaRetorno.CifEmpresa = empresa.CifEmpresa;
                    empresaRetorno.Nombre = empresa.Nombre;
                    empresaRetorno.Descripcion = empresa.Descripcion;
                    empresaRetorno.PersonaContacto = empresa.PersonaContacto;
                    empresaRetorno.TelefonoEmpresa = empresa.TelefonoEmpresa;
                    servicioEmpresa.Actualizar(empresaRetorno);
                    // Data is saved before the logo is written, so a failed file write still
                    // leaves the new profile data stored.
                    servicioEmpresa.GuardarCambios();

                    if (logoEmpresa != null && logoEmpresa.ContentLength > 0)
                    {
                        var path = Server.MapPath("~/Content/files/empresa/fotos");
                        // A new upload overwrites the previous logo because the file name depends
                        // only on the user id.
                        var fullPath = System.IO.Path.Combine(path, empresaRetorno.UsuarioId.ToString() + "." + extension);
                        logoEmpresa.SaveAs(fullPath);
                        ViewBag.NombreFichero = empresaRetorno.UsuarioId.ToString() +"."+ extension;
                    }
                    else
                    {
                        // Without an upload the view still gets the usual file name, so the
                        // existing logo keeps showing.
                        ViewBag.NombreFichero = empresaRetorno.UsuarioId.ToString() + "." + extension;
                    }
                }
            }
            return View("~/Views/Empresa/ViewDatosEmpresa.cshtml", empresaRetorno);
        }

        [HttpGet]
        public ActionResult ObtenerOfertasPublicadas(int page = 1)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion == null)
                return RedirectToAction("Index", new { controller = "Home" });
            List<OfertaTrabajo> listaOfertas = new List<OfertaTrabajo>();
            // Set on the shared context before the query, so the listed offers do not load related
            // entities on demand when the view reads them.
            unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
            using (servicioEmpresa)
            {
                // Fixed page size of 10. The total lets the view size its pager independently of
                // the current page.
                listaOfertas = servicioEmpresa.ListarOfertasPublicadas(miSesion.UsuarioIdLogueado, page, 10);
                ViewBag.TotalRegistros = servicioEmpresa.TotalOfertasPublicadas(miSesion.UsuarioIdLogueado);
            }
            return View("~/Views/Empresa/ViewOfertasPublicadas.cshtml", listaOfertas);
        }

        /// <summary>
        /// Returns no content, and silently does nothing without a company session or with an id of
        /// 0 or below.
        /// </summary>
        [HttpPost]
        public void CancelarOfertaPublicada(int idOferta)
        {
            var miSesion = Session["MiSesion"] as MiSesion;

            if (miSesion!=null && miSesion.TipoUsuario == TipoUsuario.Empresa && idOferta >0 )
            {
                using (servicioEmpresa)
                {
                    var oferta = servicioEmpresa.ObtenerDatosOfertaPublicada(idOferta);
                    // Offers owned by another company are left untouched.
                    if (oferta.EmpresaId != miSesion.UsuarioIdLogueado)
                        return;
                    // Cancelling only deactivates the offer; the record stays stored.
                    oferta.EstaActiva = false;
                    servicioEmpresa.ActualizarOfertaPublicada(oferta);
                    servicioEmpresa.GuardarCambios();
                }
            }
        }

        /// <summary>
        /// For a non-company session it returns null, which MVC answers with an empty response.
        /// </summary>
        [HttpGet]
        public RedirectToRouteResult EditarOfertaTrabajo(int idOferta = 0)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion != null && miSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                return RedirectToAction("ObtenerOferta", "Oferta", new {idOferta = idOferta});
            }
            return null;
        }

        [HttpPost]
        public void DescartarInscripcionCandidato(int idInscripcion, bool Descartar)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion != null && miSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                using (servicioEmpresa)
                {
                    // Checks that the application belongs to an offer of the logged-in company
                    // before changing it.
                    if (!unidadTrabajo.InscripcionesCandidato.Query().Any(p => p.InscripcionId == idInscripcion && p.OfertaTrabajo.EmpresaId == miSesion.UsuarioIdLogueado))
                        return;
                    // Descartar=false sets the application back to EnProcesoRevision, so the same
                    // call can undo a discard.
                    EstadoInscripcionOfertaEnum estadoInscripcion = EstadoInscripcionOfertaEnum.EnProcesoRevision;
                    if (Descartar)
                    {
                        estadoInscripcion = EstadoInscripcionOfertaEnum.Descartada;
                    }
                    servicioEmpresa.CambiarEstadoInscripcionCandidato(idInscripcion, estadoInscripcion);
                    servicioEmpresa.GuardarCambios();
                }
            }
        }
        [HttpGet]
        public ActionResult ListarTests()
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion == null)
                return RedirectToAction("Index", new { controller = "Home" });
            List<TestOferta> tests = new List<TestOferta>();
            int totalRegistros = 0;

            using (var servicioEmpresa = new EmpresaServicio(unidadTrabajo))
            {
                tests = servicioEmpresa.ListarTest(miSesion.UsuarioIdLogueado, null, null);
                totalRegistros = servicioEmpresa.NumeroTotalTest(miSesion.UsuarioIdLogueado);
            }
            ViewBag.TotalRegistros = totalRegistros;
            return View("~/Views/Empresa/ViewTestsEmpresa.cshtml", tests);
        }
        [HttpGet]
        public ViewResult EditarTestOferta(int idTest)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            TestOferta test = new TestOferta();
            // With no company session or an id of 0 or below, an empty TestOferta is rendered
            // instead.
            if (miSesion != null && miSesion.TipoUsuario == TipoUsuario.Empresa && idTest >0)
            {
                unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
                using (var servicioEmpresa = new EmpresaServicio(unidadTrabajo))
                {
                    test = servicioEmpresa.ObtenerTest(idTest);
                }
            }
            return View("~/Views/Empresa/ViewEditarTestOferta.cshtml",test);
        }
        [HttpPost]
        public void GrabarTestOferta(FormCollection form)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            TestOferta test = new TestOferta();
            List<PreguntaTestOferta> preguntasTestOferta = new List<PreguntaTestOferta>();
            // Keys are matched by substring and processed in form order. Any key containing
            // "Descripcion" or "UsuarioId" sets those fields, so key names must not overlap.
            foreach (var key in form.Keys)
            {
                if (key.ToString().Contains("TestOfertaId"))
                {
                    // int.Parse throws on an empty or non-numeric value, failing the request.
                    test.TestOfertaId = int.Parse(form[key.ToString()]);
                }
                if (key.ToString().Contains("Descripcion"))
                {
                    test.Descripcion = form[key.ToString()].ToString();
                }
                if (key.ToString().Contains("UsuarioId"))
                {
                    test.UsuarioId = int.Parse(form[key.ToString()]);
                    // A posted owner id that differs from the session's is replaced by the
                    // session's user.
                    if (miSesion != null && test.UsuarioId != miSesion.UsuarioIdLogueado)
                    {
                        test.UsuarioId = miSesion.UsuarioIdLogueado;
                    }
                }
                if (key.ToString().Contains("preguntaTestM"))
                {
                    var pregunta = new PreguntaTestOferta();
                    pregunta.Texto = form[key.ToString()].ToString();
                    // Uses the TestOfertaId read so far; if that key comes later in the form, the
                    // question gets 0.
                    pregunta.TestOfertaId = test.TestOfertaId;
                    preguntasTestOferta.Add(pregunta);
                }
                if (key.ToString().Contains("preguntaTestA_"))
                {
                    // The existing question's id follows the underscore: "preguntaTestA_15" gives
                    // 15.
                    var idPregunta = int.Parse(key.ToString().Split('_')[1]);
                    var pregunta = new PreguntaTestOferta();
                    pregunta.PreguntaTestOfertaId = idPregunta;
                    pregunta.Texto = form[key.ToString()].ToString();
                    pregunta.TestOfertaId = test.TestOfertaId;
                    preguntasTestOferta.Add(pregunta);
                }

            }
            test.PreguntasTestOferta = preguntasTestOferta;
            if (miSesion != null && miSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
                using (var servicioEmpresa = new EmpresaServicio(unidadTrabajo))
                {
                    // An id of 0 means the form describes a new test.
                    if (test.TestOfertaId == 0)
                    {
                        servicioEmpresa.PublicarNuevoTest(test);
                    }
                    else
                    {
                        var testOfertaUpdate = servicioEmpresa.ObtenerTest(test.TestOfertaId);
                        // Tests of another user are left unsaved.
                        if (testOfertaUpdate.UsuarioId != miSesion.UsuarioIdLogueado)
                            return;
                        foreach (var pregunta in test.PreguntasTestOferta)
                        {
                            // Posted questions whose id matches a stored one update its text; the
                            // rest are appended. Stored questions absent from the form are kept.
                            if (testOfertaUpdate.PreguntasTestOferta.Any(p => p.PreguntaTestOfertaId == pregunta.PreguntaTestOfertaId))
                            {
                                var viejaPregunta =
                                    testOfertaUpdate.PreguntasTestOferta.Where(
                                        a => a.PreguntaTestOfertaId == pregunta.PreguntaTestOfertaId).First();
                                viejaPregunta.Texto = pregunta.Texto;
                            }
                            else
                            {
                                testOfertaUpdate.PreguntasTestOferta.Add(pregunta);
                            }
                        }
                        testOfertaUpdate.Descripcion = test.Descripcion;
                        servicioEmpresa.ActualizaTestOferta(testOfertaUpdate);
                    }
                    // A single save commits either the new test or the update.
                    servicioEmpresa.GuardarCambios();
                }
            }
        }
        [HttpPost]
        public RedirectToRouteResult CancelaTestOferta(int idTest)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            if (miSesion != null && miSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                using (var servicioEmpresa = new EmpresaServicio(unidadTrabajo))
                {
                    var test = servicioEmpresa.ObtenerTest(idTest);
                    if (test.UsuarioId == miSesion.UsuarioIdLogueado)
                    {
                        // Removes the test's links to job offers before the test itself is
                        // deleted.
                        test.OfertasTrabajo.Clear();
                        servicioEmpresa.BorrarTestOferta(test);
                        servicioEmpresa.GuardarCambios();
                    }
                }
            }
            // Redirects to the list in every case, including when nothing was deleted.
            return RedirectToAction("ListarTests", new { controller = "Empresa" });
        }

        [HttpGet]
        public ViewResult VerCVCandidato(int idCandidato)
        {
            var miSesion = Session["MiSesion"] as MiSesion;
            Candidato candidato = new Candidato();
            if (miSesion != null && miSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                using (var servicioCandidato = new CandidatoServicio(unidadTrabajo))
                {
                    // Without a company session, an empty Candidato is rendered.
                    candidato = servicioCandidato.ObtenerCVCompleto(idCandidato);
                }
            }
            Dictionary<int, string> DiccionarioNivelesConocimientoTexto = new Dictionary<int, string>();
            Dictionary<int, string> DiccionarioNivelesExperienciaTexto = new Dictionary<int, string>();

            // Filled by CandidatoController's static helper, so level numbers map to the same
            // texts as on the candidate pages.
            CandidatoController.CargaDiccionarios(DiccionarioNivelesConocimientoTexto, DiccionarioNivelesExperienciaTexto);
            ViewBag.DiccionarioNivelesConocimientoTexto = DiccionarioNivelesConocimientoTexto;
            ViewBag.DiccionarioNivelesExperienciaTexto = DiccionarioNivelesExperienciaTexto;
            return View("~/Views/Empresa/ViewVerCVCandidato.cshtml",candidato);
        }

        protected override void Dispose(bool disposing)
        {
            // The unit of work is released only on explicit disposal, not from a finalizer.
            if (disposing)
                unidadTrabajo.Dispose();
            base.Dispose(disposing);
        }
    }
}
