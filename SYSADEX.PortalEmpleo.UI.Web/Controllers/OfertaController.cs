/*
 * Serves job offer pages and their partial views, and saves offers and their test links through
 * the domain services built over a unit of work. Each action first reads the MiSesion object from
 * session, and its user type and id decide which view is shown or whether a change runs. Changes
 * are made only by an Empresa user, for its own offers, checked by comparing the offer's EmpresaId
 * with the logged-in user id. A unit of work is created in the constructor and shared by the
 * actions, and Dispose releases it when MVC disposes the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.UI.Web.Models.Json;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;

namespace SYSADEX.PortalEmpleo.UI.Web.Controllers
{
    public class OfertaController : Controller
    {
        private OfertasServicio _OfertasServ;
        /// <summary>
        /// Read once in the constructor; actions that need a separate context build a new
        /// UnidadTrabajo from it.
        /// </summary>
        private string cadenaConexion = "";
        private UnidadTrabajo unidadTrabajo;

        public OfertaController()
        {
            cadenaConexion = System.Configuration.ConfigurationManager
                                    .ConnectionStrings["SYSADEXPortalEmpleoConexion"].ConnectionString;

            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            _OfertasServ = new OfertasServicio(unidadTrabajo);
        }

        /// <summary>
        /// Picks the public or the company view of an offer. Visitors with no session, candidates,
        /// and companies viewing another company's offer get the public view. The owning company,
        /// or a company whose offer has no EmpresaId, gets the company view. With idOferta 0 or
        /// less, an empty OfertaTrabajo is passed on.
        /// </summary>
        public ViewResult ObtenerOferta(int idOferta)
        {
            var _MiSesion = Session["MiSesion"] as MiSesion;

            OfertaTrabajo oferta = new OfertaTrabajo();
            bool inscritoEnOferta = false;

            if (idOferta > 0)
            {
                // Loads through a separate unit of work, so disposing this service leaves the
                // controller's shared one untouched.
                var unTrabajo = new UnidadTrabajo(cadenaConexion);
                using (var ofertaServ = new OfertasServicio(unTrabajo))
                {
                    oferta = ofertaServ.Obtener(idOferta);
                }
            }

            if (_MiSesion == null)
            {
                ViewBag.CandidatoInscrito = inscritoEnOferta;
                return View("~/Views/Oferta/ViewOfertaTrabajo.cshtml", oferta);
            }
            else if (idOferta > 0)
            {
                ViewBag.UsuarioId = _MiSesion.UsuarioIdLogueado;

                if (_MiSesion.TipoUsuario == TipoUsuario.Candidato ||
                    (_MiSesion.TipoUsuario == TipoUsuario.Empresa &&
                    oferta.EmpresaId > 0 &&
                    oferta.EmpresaId != _MiSesion.UsuarioIdLogueado))
                {
                    // Marks the offer as already applied to when any of its enrolments has the
                    // logged-in user's id.
                    if (oferta.InscripcionesCandidatos.Any(p => p.UsuarioId == _MiSesion.UsuarioIdLogueado))
                    {
                        inscritoEnOferta = true;
                    }

                    ViewBag.CandidatoInscrito = inscritoEnOferta;

                    return View("~/Views/Oferta/ViewOfertaTrabajo.cshtml", oferta);
                }
                else
                {
                    // Reached by the owning company, or when the offer has EmpresaId 0.
                    return View("~/Views/Oferta/ViewOfertaTrabajoEmpresa.cshtml", oferta);
                }
            }
            else
            {
                if (_MiSesion.TipoUsuario == TipoUsuario.Candidato)
                {
                    ViewBag.CandidatoInscrito = inscritoEnOferta;

                    return View("~/Views/Oferta/ViewOfertaTrabajo.cshtml", oferta);
                }
                else
                {
                    return View("~/Views/Oferta/ViewOfertaTrabajoEmpresa.cshtml", oferta);
                }
            }
        }

        [HttpGet]
        public PartialViewResult ObtenerInscritosOferta(int idOferta)
        {
            var _MiSesion = Session["MiSesion"] as MiSesion;
            var listaInscritos = new List<InscripcionCandidato>();

            if (_MiSesion != null && _MiSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                // Lazy loading is turned off on the shared context before the enrolments are
                // queried.
                unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
                using (_OfertasServ)
                {
                    listaInscritos = _OfertasServ.ObtenerInscripcionesOferta(idOferta).Where(p => p.OfertaTrabajo.EmpresaId == _MiSesion.UsuarioIdLogueado).ToList();

                    ViewBag.TotalRegistros = listaInscritos.Count();
                }
            }

            return PartialView("~/Views/Oferta/Controles/vucInscritosOfertaTrabajo.cshtml", listaInscritos);
        }

        [HttpGet]
        public PartialViewResult ObtenerTestOferta(int idOferta)
        {
            var _MiSesion = Session["MiSesion"] as MiSesion;

            if (_MiSesion != null && _MiSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                var testEmpresa = new List<TestOferta>();
                using (var empServ = new EmpresaServicio(unidadTrabajo))
                {
                    testEmpresa = empServ.ListarTest(_MiSesion.UsuarioIdLogueado);
                }

                var listaTestAsociados = new List<TestOferta>();
                var idTestOferta = 0;

                // A fresh unit of work replaces the field, since the one just used was passed to
                // the disposed EmpresaServicio.
                unidadTrabajo = new UnidadTrabajo(cadenaConexion);
                using (_OfertasServ = new OfertasServicio(unidadTrabajo))
                {
                    unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;
                    listaTestAsociados = _OfertasServ.Obtener(idOferta).TestOferta.ToList();

                    if (listaTestAsociados != null)
                    {
                        listaTestAsociados = listaTestAsociados
                                                .OrderBy(p => p.Descripcion)
                                                .ToList();
                    }

                    if (listaTestAsociados.Any())
                        idTestOferta = listaTestAsociados[0].TestOfertaId;
                }

                ViewBag.ListaTestOfertas = testEmpresa;
                ViewBag.IndexTestOferta = idTestOferta;
                ViewBag.OfertaId = idOferta;
            }

            return PartialView("~/Views/Oferta/Controles/vucTestOfertaTrabajo.cshtml");
        }

        [HttpPost]
        public void GrabarOferta(OfertaTrabajo oferta)
        {
            var _MiSesion = Session["MiSesion"] as MiSesion;

            if (_MiSesion != null && _MiSesion.TipoUsuario == TipoUsuario.Empresa)
            {
                using (var empServ = new EmpresaServicio(unidadTrabajo))
                {
                    oferta.EmpresaId = _MiSesion.UsuarioIdLogueado;
                    if (oferta.OfertaTrabajoId == 0)
                    {
                        empServ.PublicarNuevaOferta(oferta);
                    }
                    else if (unidadTrabajo.OfertasTrabajo.Query().Any(p => p.OfertaTrabajoId == oferta.OfertaTrabajoId && p.EmpresaId == oferta.EmpresaId))
                    {
                        empServ.ActualizarOfertaPublicada(oferta);
                    }

                    empServ.GuardarCambios();
                }
            }
        }

        [HttpPost]
        public void AsociaTestAOferta(int idOferta, int idTest)
        {
            if (idOferta > 0)
            {
                var _MiSesion = Session["MiSesion"] as MiSesion;

                // Links the test only when the offer id is positive, the user is a company and the
                // offer belongs to it.
                if (_MiSesion != null && _MiSesion.TipoUsuario == TipoUsuario.Empresa && unidadTrabajo.OfertasTrabajo.Query().Any(p => p.OfertaTrabajoId == idOferta && p.EmpresaId == _MiSesion.UsuarioIdLogueado))
                {
                    using (var empServ = new EmpresaServicio(unidadTrabajo))
                    {
                        empServ.AsociarTestAOferta(idOferta, idTest, _MiSesion.UsuarioIdLogueado);
                        empServ.GuardarCambios();
                    }
                }
            }
        }

        /// <summary>
        /// Releases the unit of work held in the field when MVC disposes the controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                unidadTrabajo.Dispose();
            base.Dispose(disposing);
        }
    }
}
