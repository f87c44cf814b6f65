/*
 * Serves a logged-in candidate's own profile pages: personal data and photo, work experiences,
 * studies, language and general knowledge, the CV and the list of job offers signed up for. Most
 * actions first read the MiSesion object from session and take UsuarioIdLogueado from it as the
 * candidate's identity, so posted owner ids are never trusted; without a session they redirect to
 * Home/Index, return an empty string or render a blank model. Data goes through one
 * CandidatoServicio built over a UnidadTrabajo, which the actions wrap in using blocks; the
 * ownership checks query the unit of work's repositories directly. Ajax actions return partial
 * views rendered to strings, while the other actions return full Candidato views.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Ofertas;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;

namespace SYSADEX.PortalEmpleo.UI.Web.Controllers
{
    public class CandidatoController : Controller
    {
        private CandidatoServicio servicioCandidato;
        /// <summary>
        /// Shared by the service and by the direct Query() ownership checks in the actions below;
        /// released in Dispose(bool).
        /// </summary>
        private UnidadTrabajo unidadTrabajo;
        /// <summary>
        /// Appended to the photo name: for UsuarioId 42 the photo is stored and shown as 42.gif,
        /// whatever format was uploaded.
        /// </summary>
        private string extension = "gif";
        private string cadenaConexion = "";
       
        public CandidatoController()
        {
            // ConnectionStrings returns null for an unknown name, so a missing entry makes this
            // line throw and the controller cannot be built.
            this.cadenaConexion = ConfigurationManager.ConnectionStrings["SYSADEXPortalEmpleoConexion"].ConnectionString;
            this.unidadTrabajo = new UnidadTrabajo(this.cadenaConexion);
            // The unit of work is created first because the service is constructed over it.
            this.servicioCandidato = new CandidatoServicio(this.unidadTrabajo);
        }

        /// <summary>
        /// Obtiene el controller de los datos de la persona
        /// </summary>
        /// <returns></returns>
        public ViewResult DatosPersonales()
        {

            // The as cast yields null when the session has no MiSesion; the blank Candidato is
            // then kept and no ViewBag value is set.
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            Candidato candidato = new Candidato();
            if (usuarioLogueado != null)
            {
                // The service is disposed when this block ends, so everything the view needs is
                // copied into ViewBag inside it.
                using (this.servicioCandidato)
                {
                    candidato = this.servicioCandidato.Obtener(usuarioLogueado.UsuarioIdLogueado);
                    this.ViewBag.DatosPersonales = candidato.DatosPersonales;
                    this.ViewBag.ProvinciaId = candidato.ProvinciaId;
                    this.ViewBag.PaisId = candidato.PaisId;
                    this.ViewBag.CandidatoId = candidato.UsuarioId;
                    // The name is built the same way as when the photo is saved, so the view gets
                    // it even if no photo was ever uploaded.
                    this.ViewBag.NombreFichero = candidato.UsuarioId.ToString() + "." + this.extension;
                }
            }
            return View("~/Views/Candidato/ViewDatosPersonalesCandidato.cshtml", candidato.DatosPersonales);
        }

        /// <summary>
        /// Guarda los datos personales del candidato
        /// </summary>
        /// <param name="datos"></param>
        /// <returns></returns>
        [HttpPost]
        public ViewResult GuardaDatosPersonales(DatosPersonales datos, HttpPostedFileBase ficheroFotoCandidato)
        {

            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            Candidato candidato = new Candidato();
            if (usuarioLogueado != null)
            {
                using (this.servicioCandidato)
                {
                    candidato = this.servicioCandidato.Obtener(usuarioLogueado.UsuarioIdLogueado);
                    // The posted DatosPersonales replaces the stored one as a whole, not field by
                    // field.
                    candidato.DatosPersonales = datos;
                    // Country and province come from hidden form fields; empty or non-positive
                    // values keep the stored ids, and a non-numeric value makes int.Parse throw a
                    // FormatException.
                    if (!string.IsNullOrEmpty(Request["hiddenIdPais"]) && int.Parse(Request["hiddenIdPais"]) > 0)
                        candidato.PaisId = int.Parse(Request["hiddenIdPais"]);
                    if (!string.IsNullOrEmpty(Request["hiddenIdProvincia"]) && int.Parse(Request["hiddenIdProvincia"]) > 0)
                        candidato.ProvinciaId = int.Parse(Request["hiddenIdProvincia"]);
                    // Only a non-empty upload is written; the fixed name means a new photo
                    // overwrites the candidate's previous one.
                    if (ficheroFotoCandidato != null && ficheroFotoCandidato.ContentLength > 0)
                    {

                        //Guardar imagen
                        var ruta = Server.MapPath("~/Content/files/candidato/fotos");
                        var path = System.IO.Path.Combine(ruta, candidato.UsuarioId.ToString()+"."+ extension);
                        ficheroFotoCandidato.SaveAs(path);
                        this.ViewBag.NombreFichero = candidato.UsuarioId.ToString() + "." + this.extension;

                    }
                    else
                        this.ViewBag.NombreFichero = candidato.UsuarioId.ToString() + "."+this.extension;
                    // Runs after every field is assigned; the photo has already been written to
                    // disk by this point, before the changes are saved.
                    this.servicioCandidato.GuardarCambios();
                    this.ViewBag.ProvinciaId = candidato.ProvinciaId;
                    this.ViewBag.PaisId = candidato.PaisId;
                    this.ViewBag.CandidatoId = candidato.UsuarioId;
                  


                }
            }
            // Without a session nothing is saved and the posted data is discarded; the view gets
            // the blank Candidato's DatosPersonales.
            return View("~/Views/Candidato/ViewDatosPersonalesCandidato.cshtml", candidato.DatosPersonales);
        }

        /// <summary>
        /// Vista principal, carga la pantalla con sus contenidos
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ObtenerExperienciasLaborales()
        {

            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado != null)
            {
                List<ExperienciaLaboral> experienciasLaborales;
                using (this.servicioCandidato)
                {
                    // ListarExperienciasLaborales returns a List, so the data is already in memory
                    // when the view renders after the service is disposed.
                    experienciasLaborales = this.servicioCandidato.ListarExperienciasLaborales(usuarioLogueado.UsuarioIdLogueado);
                    return View("~/Views/Candidato/ViewExperienciasLaboralesCandidato.cshtml", experienciasLaborales);
                }
            }
            else
            {
                // Anonymous visitors are sent to the home page rather than shown an empty list.
                return this.RedirectToAction("Index", "Home", new { Controller = "Home" });
            }
        }

        /// <summary>
        /// Refrescar los datos de las experiencias porfesionales por ajax
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string AjaxObtenerExperienciasLaborales()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado != null)
            {
                List<ExperienciaLaboral> experienciasLaborales;
                using (this.servicioCandidato)
                {
                    experienciasLaborales = this.servicioCandidato.ListarExperienciasLaborales(usuarioLogueado.UsuarioIdLogueado);
                    // Returns HTML for the page's list to be refreshed by ajax; an empty string
                    // when there is no session.
                    return ControllerExtension.RenderPartialViewToString(this, "Controles/vucListaExperienciasLaboralesCandidato", experienciasLaborales);
                }
            }
            else
                return "";
        }

        [HttpPost]
        public string CargaExperienciaLaboral(int idExperiencia)
        {
            // Stays blank for idExperiencia 0 or below, so the partial renders an empty form for
            // creating a new experience.
            ExperienciaLaboral experiencia = new ExperienciaLaboral();
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return "";
            if (idExperiencia > 0)
            {
                using (this.servicioCandidato)
                {
                    experiencia = this.servicioCandidato.ObtenerExperienciaLaboralPorId(idExperiencia);

                }
            }
            // The partial receives the session user's id through ViewBag.
            this.ViewBag.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            return ControllerExtension.RenderPartialViewToString(this, "Controles/vucExperienciaLaboralCandidato", experiencia);
        }

        [HttpPost]
        public void GrabaExperienciaLaboral(ExperienciaLaboral experiencia)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return;
            // The owner is always taken from the session, overwriting any UsuarioId posted by the
            // form.
            experiencia.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            // Id 0 marks a new record, which is inserted without further checks.
            if (experiencia.ExperienciaLaboralId == 0)
            {
                using (this.servicioCandidato)
                {
                    this.servicioCandidato.NuevaExperienciaLaboral(experiencia);
                    this.servicioCandidato.GuardarCambios();
                }
            }
            else if (this.unidadTrabajo.ExperienciasLaboralesCandidatos.Query().Any(p => p.ExperienciaLaboralId == experiencia.ExperienciaLaboralId && p.UsuarioId == experiencia.UsuarioId))
            {
                // Reached only when a stored experience with this id belongs to the session user;
                // an id owned by someone else or not found is ignored and nothing is saved.
                using (this.servicioCandidato)
                {
                    this.servicioCandidato.ActualizaExperienciaLaboral(experiencia);
                    this.servicioCandidato.GuardarCambios();
                }
            }
        }

        [HttpPost]
        public void BorrarExperienciaLaboral(int idExperiencia)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            using (this.servicioCandidato)
            {
                // A missing session or an id not owned by the session user both return without any
                // change.
                if (usuarioLogueado == null || !this.unidadTrabajo.ExperienciasLaboralesCandidatos.Query().Any(p => p.ExperienciaLaboralId == idExperiencia && p.UsuarioId == usuarioLogueado.UsuarioIdLogueado))
                    return;
                // A stub carrying only the id is enough to identify the row to remove.
                this.servicioCandidato.EliminaExperienciaLaboral(new ExperienciaLaboral { ExperienciaLaboralId = idExperiencia });
                this.servicioCandidato.GuardarCambios();
            }
        }

        [HttpGet]
        public ActionResult GetMiCV()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return this.RedirectToAction("Index", "Home", new { Controller = "Home" });
            Candidato miCandidato = new Candidato();
            using (this.servicioCandidato)
            {
                 // The loaded Candidato is passed to the view whole, including the
                 // CartaPresentacion edited on this page.
                 miCandidato = this.servicioCandidato.Obtener(usuarioLogueado.UsuarioIdLogueado);
                
               }
            return View("~/Views/Candidato/ViewMiCVCandidato.cshtml", miCandidato);
        }
        [HttpPost]
        public ActionResult EditMiCV(Candidato candidato,HttpPostedFileBase fileCV)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return this.RedirectToAction("Index", "Home", new { Controller = "Home" });
            Candidato miCandidato = new Candidato();
            using (this.servicioCandidato)
            {
                miCandidato = this.servicioCandidato.Obtener(usuarioLogueado.UsuarioIdLogueado);
                
                // The posted UsuarioId must match the session user's; otherwise nothing changes
                // and the stored candidate is shown again.
                if (candidato.UsuarioId == miCandidato.UsuarioId)
                {
                    // Only the cover letter is copied; every other posted Candidato field is
                    // ignored.
                    miCandidato.CartaPresentacion = candidato.CartaPresentacion;
                    this.servicioCandidato.GuardarCambios();
                    // The CV is written after GuardarCambios, so a failing save throws before any
                    // file is stored; user 42's CV becomes 42.pdf, replacing any earlier one.
                    if (fileCV != null && fileCV.ContentLength > 0)
                    {
                        var ruta = Server.MapPath("~/Content/files/candidato/CV");
                        var path = System.IO.Path.Combine(ruta, miCandidato.UsuarioId.ToString() + ".pdf");
                        fileCV.SaveAs(path);
                    }
                }
                   
               }
            // The view receives the stored candidate, not the posted one, so it reflects what was
            // actually saved.
            return View("~/Views/Candidato/ViewMiCVCandidato.cshtml", miCandidato);
        }

        /// <summary>
        /// Vista principal, carga la pantalla con sus contenidos
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ObtenerEstudios()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado != null)
            {
                List<Estudio> estudios;
                using (this.servicioCandidato)
                {
                    // Same pattern as the experiences page: a materialized list for the session
                    // user, rendered after the service is disposed.
                    estudios = this.servicioCandidato.ListarEstudios(usuarioLogueado.UsuarioIdLogueado);
                    return View("~/Views/Candidato/ViewEstudiosCandidato.cshtml",estudios);
                }
            }
            else
            {
                return this.RedirectToAction("Index", "Home", new { Controller = "Home" });
            }
        }

        /// <summary>
        /// Refrescar los datos de los estudios por ajax
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string AjaxObtenerEstudios()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado != null)
            {
                List<Estudio> estudios;
                using (this.servicioCandidato)
                {
                    estudios = this.servicioCandidato.ListarEstudios(usuarioLogueado.UsuarioIdLogueado);
                    // Returns the studies list as HTML for the ajax refresh, or an empty string
                    // when there is no session.
                    return ControllerExtension.RenderPartialViewToString(this, "Controles/vucListaEstudiosCandidato", estudios);
                }
            }
            else
                return "";
        }
        [HttpPost]
        public void GrabaEstudio(Estudio estudio)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return;
            // The owner comes from the session, whatever the form posted.
            estudio.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            // Id 0 inserts a new study.
            if (estudio.EstudioId == 0)
            {
                using (this.servicioCandidato)
                {
                    this.servicioCandidato.NuevoEstudio(estudio);
                    this.servicioCandidato.GuardarCambios();
                }
            }
            else if (this.unidadTrabajo.EstudiosCandidatos.Query().Any(p => p.EstudioId == estudio.EstudioId && p.UsuarioId == estudio.UsuarioId))
            {
                // Only reached when the study id belongs to the session user; any other id is
                // ignored.
                using (this.servicioCandidato)
                {
                    this.servicioCandidato.ActualizaEstudio(estudio);
                    this.servicioCandidato.GuardarCambios();
                }
            }
        }
        [HttpPost]
        public string CargaEstudio(int idEstudio)
        {
            // Stays blank for idEstudio 0 or below, giving an empty form for a new study.
            Estudio estudio = new Estudio();
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return "";
            if (idEstudio > 0)
            {
                using (this.servicioCandidato)
                {
                    estudio = this.servicioCandidato.ObtenerEstudioPorId(idEstudio);

                }
            }
            // The partial receives the session user's id through ViewBag.
            this.ViewBag.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            return ControllerExtension.RenderPartialViewToString(this, "Controles/vucEstudioCandidato", estudio);
        }

        [HttpPost]
        public void BorrarEstudio(int idEstudio)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            using (this.servicioCandidato)
            {
                // Deletion only proceeds for a study owned by the session user.
                if (usuarioLogueado == null || !this.unidadTrabajo.EstudiosCandidatos.Query().Any(p => p.EstudioId == idEstudio && p.UsuarioId == usuarioLogueado.UsuarioIdLogueado))
                    return;
                // The stub holds only the id of the study to remove.
                this.servicioCandidato.EliminaEstudio(new Estudio { EstudioId = idEstudio });
                this.servicioCandidato.GuardarCambios();
            }
        }
        [HttpPost]
        public void GrabaConocimientoIdioma(Idioma idioma)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return;
            idioma.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            // Stamped with server local time on every save, whether creating or updating.
            idioma.UltimaActualizacion = DateTime.Now;
            using (this.servicioCandidato)
            {
                // Id 0 inserts; a non-zero id updates only when owned by the session user;
                // otherwise neither branch runs.
                if (idioma.ConocimientoId == 0) this.servicioCandidato.NuevoConocimiento(idioma); else if (this.unidadTrabajo.ConocimientosCandidatos.Query().Any(p => p.ConocimientoId == idioma.ConocimientoId && p.UsuarioId == idioma.UsuarioId)) this.servicioCandidato.ActualizaConocimiento(idioma);
                // Called in every case, including when neither branch ran and this method queued
                // no change.
                this.servicioCandidato.GuardarCambios();
            }
        }

        [HttpPost]
        public void GrabaConocimientoGeneral(General general)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            if (usuarioLogueado == null)
                return;
            general.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            // Stamped with server local time on every save, as for languages.
            general.UltimaActualizacion = DateTime.Now;
            using (this.servicioCandidato)
            {
                // Same create-or-update rule as for languages, with the ownership check on
                // ConocimientosCandidatos.
                if (general.ConocimientoId == 0) this.servicioCandidato.NuevoConocimiento(general); else if (this.unidadTrabajo.ConocimientosCandidatos.Query().Any(p => p.ConocimientoId == general.ConocimientoId && p.UsuarioId == general.UsuarioId)) this.servicioCandidato.ActualizaConocimiento(general);
                this.servicioCandidato.GuardarCambios();
            }
        }

        [HttpPost]
        public string CargaIdioma(int? idIdioma)
        {
            // A request without an id is sent back to the knowledge page instead of rendering a
            // form.
            if (!idIdioma.HasValue)
            {
                string urlBase = Request.Url.Authority;
                Response.Redirect("http://" + urlBase + "/Candidato/ObtenConocimientos");
                return "";
            }
            else
            {
                MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
                if (usuarioLogueado == null)
                    return "";
                Idioma conocimiento = new Idioma();

                Dictionary<int, string> diccionarioNivelesConocimiento = new Dictionary<int, string>();
                Dictionary<int, string> diccionarioNivelesExperiencia = new Dictionary<int, string>();

                // Cargamos el diccionario
                CargaDiccionarios(diccionarioNivelesConocimiento, diccionarioNivelesExperiencia);
                // The language form needs only the knowledge-level labels.
                this.ViewBag.DiccionarioNivelesConocimientoTexto = diccionarioNivelesConocimiento;

                if (idIdioma.HasValue && idIdioma > 0)
                {
                    using (this.servicioCandidato)
                    {
                        // The as cast gives null when the record found for this id is not an
                        // Idioma.
                        conocimiento = this.servicioCandidato.ObtenerConocimientoPorId(idIdioma.Value) as Idioma;
                    }
                }
                // The partial receives the session user's id through ViewBag.
                this.ViewBag.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
                return ControllerExtension.RenderPartialViewToString(this, "Controles/vucConocimientoIdioma", conocimiento);
            }
        }

        [HttpPost]
        public string CargaConocimientoGeneral(int? idConocimiento)
        {
            if (!idConocimiento.HasValue)
            {
                // Same absolute http redirect as in CargaIdioma when no id is given.
                string urlBase = Request.Url.Authority;
                Response.Redirect("http://" + urlBase+"/Candidato/ObtenConocimientos");
                return "";
            }
            else
            {
                MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
                if (usuarioLogueado == null)
                    return "";
                General conocimiento = new General();

                Dictionary<int, string> diccionarioNivelesConocimiento = new Dictionary<int, string>();
                Dictionary<int, string> diccionarioNivelesExperiencia = new Dictionary<int, string>();

                // Cargamos el diccionario
                CargaDiccionarios(diccionarioNivelesConocimiento, diccionarioNivelesExperiencia);
                // The general-knowledge form needs only the experience-level labels.
                this.ViewBag.DiccionarioNivelesExperienciaTexto = diccionarioNivelesExperiencia;

                if (idConocimiento.HasValue && idConocimiento > 0)
                {
                    using (this.servicioCandidato)
                    {
                        // The as cast gives null when the record found for this id is not a
                        // General.
                        conocimiento = this.servicioCandidato.ObtenerConocimientoPorId(idConocimiento.Value) as General;
                    }
                }
                this.ViewBag.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
                return ControllerExtension.RenderPartialViewToString(this, "Controles/vucConocimientoGeneral", conocimiento);
            }
        }

        [HttpPost]
        public void BorrarConocimiento(int idConocimiento)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            using (this.servicioCandidato)
            {
                if (usuarioLogueado == null || !this.unidadTrabajo.ConocimientosCandidatos.Query().Any(p => p.ConocimientoId == idConocimiento && p.UsuarioId == usuarioLogueado.UsuarioIdLogueado))
                    return;
                // The stub is a base Conocimiento, so the same action removes both language and
                // general entries.
                this.servicioCandidato.EliminarConocimiento(new Conocimiento { ConocimientoId = idConocimiento });
                this.servicioCandidato.GuardarCambios();
            }
        }


        [HttpGet]
        public string AjaxConocimientos()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            // The dictionaries are loaded before the session check, so ViewBag is filled even when
            // an empty string is returned.
            Dictionary<int, string> diccionarioNivelesConocimiento = new Dictionary<int, string>();
            Dictionary<int, string> diccionarioNivelesExperiencia = new Dictionary<int, string>();

            // Cargamos el diccionario
            CargaDiccionarios(diccionarioNivelesConocimiento, diccionarioNivelesExperiencia);
            this.ViewBag.DiccionarioNivelesConocimientoTexto = diccionarioNivelesConocimiento;
            this.ViewBag.DiccionarioNivelesExperienciaTexto = diccionarioNivelesExperiencia;

            if (usuarioLogueado != null)
            {
                List<Conocimiento> conocimientos;
                using (this.servicioCandidato)
                {
                    conocimientos = this.servicioCandidato.ListarConocimientos(usuarioLogueado.UsuarioIdLogueado);
                    // Renders the combined list of both kinds of knowledge, which uses the two
                    // label dictionaries from ViewBag.
                    return ControllerExtension.RenderPartialViewToString(this, "Controles/vucListaConocimientos", conocimientos);
                }
            }
            else
                return "";
        }
        [HttpGet]
        public ActionResult ObtenConocimientos()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;

            Dictionary<int, string> diccionarioNivelesConocimiento = new Dictionary<int, string>();
            Dictionary<int, string> diccionarioNivelesExperiencia = new Dictionary<int, string>();

            // Cargamos el diccionario
            CargaDiccionarios(diccionarioNivelesConocimiento, diccionarioNivelesExperiencia);
            this.ViewBag.DiccionarioNivelesConocimientoTexto = diccionarioNivelesConocimiento;
            this.ViewBag.DiccionarioNivelesExperienciaTexto = diccionarioNivelesExperiencia;

             if (usuarioLogueado != null)
             {
                List<Conocimiento> conocimientos;
                using (this.servicioCandidato)
                {
                    conocimientos = this.servicioCandidato.ListarConocimientos(usuarioLogueado.UsuarioIdLogueado);
                    return View("~/Views/Candidato/ViewConocimientosCandidato.cshtml", conocimientos);
                }
             }
             else
             {
                return this.RedirectToAction("Index", "Home", new { Controller = "Home" });
             }
        }

        /// <summary>
        /// Fills the fixed level codes 0 to 3 with their display text; a stored knowledge level 2
        /// shows as Alto and an experience level 3 as Más de 5 años. Each dictionary is cleared
        /// first because Dictionary.Add throws ArgumentException on a duplicate key, which would
        /// happen with one that was already filled; a null argument is skipped.
        /// </summary>
        public static void CargaDiccionarios(Dictionary<int, string> dicNivelConocimientos, Dictionary<int, string> dicNivelExperiencia)
        {
            if (dicNivelConocimientos != null)
            {
                dicNivelConocimientos.Clear();
                dicNivelConocimientos.Add(0, "Básico");
                dicNivelConocimientos.Add(1, "Medio");
                dicNivelConocimientos.Add(2, "Alto");
                dicNivelConocimientos.Add(3, "Nativo");
            }
            if (dicNivelExperiencia != null)
            {
                dicNivelExperiencia.Clear();
                dicNivelExperiencia.Add(0, "Menos de 1 año");
                dicNivelExperiencia.Add(1, "Entre 1 año y 2 años");
                dicNivelExperiencia.Add(2, "Entre 2 año y 5 años");
                dicNivelExperiencia.Add(3, "Más de 5 años");
            }
        }
        /// <summary>
        /// Obtener lista de ofertas inscritas
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ViewResult ObtenerInscripcionesOfertas()
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            List<DatosOfertaTrabajo> ofertasInscritas = new List<DatosOfertaTrabajo>();

            if (usuarioLogueado != null)
            {

                // With lazy loading off, navigation properties of the returned offers are not
                // loaded when the view reads them; only what the query itself loads is present.
                this.unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
                // A new service over the same unit of work is assigned to the field and disposed
                // when the block ends.
                using (this.servicioCandidato = new CandidatoServicio(this.unidadTrabajo))
                {
                    ofertasInscritas = this.servicioCandidato.ListarOfertasInscritas(usuarioLogueado.UsuarioIdLogueado);

                }
                this.ViewBag.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            }
                // Without a session the view gets an empty list and no ViewBag.UsuarioId.
                return View("~/Views/Candidato/ViewInscripcionesCandidato.cshtml", ofertasInscritas);
        }


        /// <summary>
        /// Inscribirse a una oferta
        /// </summary>
        /// <param name="idOferta"></param>
        /// <returns></returns>
        [HttpPost]
        public ViewResult InscribirseAOferta(int idOferta)
        {
            MiSesion usuarioLogueado = Session["MiSesion"] as MiSesion;
            List<DatosOfertaTrabajo> ofertasInscritas = new List<DatosOfertaTrabajo>();
            if (usuarioLogueado != null)
            {
                using (this.servicioCandidato)
                {
                    // Lazy loading is switched off on the shared context before the list is read,
                    // as in ObtenerInscripcionesOfertas.
                    this.unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
                    // Each new sign-up starts in the EnProcesoRevision state, stored as its int
                    // value, and is dated with server local time.
                    InscripcionCandidato inscrito = new InscripcionCandidato { UsuarioId = usuarioLogueado.UsuarioIdLogueado, FechaInscripcion = DateTime.Now, OfertaTrabajoId = idOferta, EstadoInscripcionOferta = (int)EstadoInscripcionOfertaEnum.EnProcesoRevision};
                    this.servicioCandidato.NuevaInscripcionOferta(inscrito);
                    this.servicioCandidato.GuardarCambios();
                    // The list is read after saving, so it already includes the new sign-up.
                    ofertasInscritas = this.servicioCandidato.ListarOfertasInscritas(usuarioLogueado.UsuarioIdLogueado);

                }
                this.ViewBag.UsuarioId = usuarioLogueado.UsuarioIdLogueado;
            }
            return View("~/Views/Candidato/ViewInscripcionesCandidato.cshtml", ofertasInscritas);
        }

        /// <summary>
        /// Reenviar a la vista de la oferta de trabajo
        /// </summary>
        /// <param name="idOferta"></param>
        /// <returns></returns>
        [HttpPost]
        public RedirectToRouteResult ObtenerOfertaTrabajo(int idOferta)
        {
            // Only forwards the id to the offer controller's ObtenerOferta action as a route
            // value.
            return RedirectToAction("ObtenerOferta", "Oferta", new { idOferta = idOferta});
        }

        protected override void Dispose(bool disposing)
        {
            // The unit of work is released only on explicit disposal, not from a finalizer, before
            // the base controller cleans up.
            if (disposing)
                this.unidadTrabajo.Dispose();
            base.Dispose(disposing);
        }
    }
}
