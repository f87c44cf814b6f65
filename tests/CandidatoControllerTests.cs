/*
 * Exercises CandidatoController end to end against the test database that Entorno prepares, with
 * each test creating its own candidate under a distinct name so that tests do not see each other's
 * rows. Every action call goes through a fresh controller from Mvc.Preparar. The session object is
 * the only thing carried between calls, so what one call saves must come back from the database on
 * the next call. The tests cover saving and reading profile data, adding, changing and deleting CV
 * sections, ownership rules between candidates, and what anonymous callers get back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Ofertas;
using SYSADEX.PortalEmpleo.UI.Web.Controllers;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    /// <summary>
    /// Sharing the "Portal" collection gives these tests the single Entorno fixture, and xUnit does
    /// not run tests of one collection in parallel.
    /// </summary>
    [Collection("Portal")]
    public class CandidatoControllerTests
    {
        /// <summary>
        /// Wraps the user returned by ServiciosTests.CreaCandidato in a MiSesion of type Candidato,
        /// through HomeOfertaControllerTests.Sesion.
        /// </summary>
        private static MiSesion NuevoCandidato(string nombre)
        {
            return HomeOfertaControllerTests.Sesion(ServiciosTests.CreaCandidato(nombre), TipoUsuario.Candidato);
        }

        /// <summary>
        /// Each call builds a new controller and context, so ViewData from one action is only
        /// readable on the instance that ran it. datosPeticion holds form fields as name/value
        /// pairs.
        /// </summary>
        private static CandidatoController Candidato(MiSesion sesion, params string[] datosPeticion)
        {
            return Mvc.Preparar(new CandidatoController(), sesion, datosPeticion);
        }

        [Fact]
        public void DatosPersonales_SeGuardanConPaisProvinciaYFoto()
        {
            var sesion = NuevoCandidato("datos1");
            // The ids are copied out so that the unit of work can be disposed before the
            // controller opens its own.
            int pais, provincia;
            using (var unidad = Entorno.NuevaUnidad())
            {
                // Single throws unless exactly one province has the text "Sevilla", so the seed
                // data must contain it once.
                var sevilla = unidad.Provincias.Query().Single(p => p.Texto == "Sevilla");
                pais = sevilla.PaisId;
                provincia = sevilla.ProvinciaId;
            }

            // The country and province reach the controller only as form fields, not through the
            // DatosPersonales model.
            Candidato(sesion, "hiddenIdPais", pais.ToString(), "hiddenIdProvincia", provincia.ToString())
                .GuardaDatosPersonales(new DatosPersonales { Nombre = "Lucía", Apellidos = "Pérez", FechaNacimiento = new DateTime(1990, 5, 1) }, new FicheroPrueba("foto.png", "imagen"));

            // A separate controller reads back what the save stored, so this checks persistence
            // rather than in-memory state.
            var vista = Candidato(sesion).DatosPersonales();
            Assert.Equal("~/Views/Candidato/ViewDatosPersonalesCandidato.cshtml", vista.ViewName);
            Assert.Equal("Pérez", ((DatosPersonales)vista.Model).Apellidos);
            Assert.Equal(new DateTime(1990, 5, 1), ((DatosPersonales)vista.Model).FechaNacimiento);
            Assert.Equal(pais, (int?)vista.ViewBag.PaisId);
            Assert.Equal(provincia, (int?)vista.ViewBag.ProvinciaId);
            // The photo's stored name comes from ViewBag.NombreFichero. ServidorPrueba.MapPath
            // resolves it under CarpetaWeb, and the file must hold the six UTF-8 bytes of "imagen"
            // that FicheroPrueba wrote.
            Assert.Equal("imagen", File.ReadAllText(Path.Combine(Entorno.CarpetaWeb, "Content/files/candidato/fotos", (string)vista.ViewBag.NombreFichero)));
        }

        [Fact]
        public void ExperienciasYEstudios_SeAnyadenCambianYBorran()
        {
            var sesion = NuevoCandidato("experiencias1");
            // The new candidate's user id is set on every entity saved below, as a form post
            // would.
            var id = sesion.UsuarioIdLogueado;

            // Id 0 returns the partial view name. Because MotorVistasPrueba renders a view as its
            // name, the string result can be compared with the view path.
            Assert.Equal("Controles/vucExperienciaLaboralCandidato", Candidato(sesion).CargaExperienciaLaboral(0));
            Candidato(sesion).GrabaExperienciaLaboral(new ExperienciaLaboral { UsuarioId = id, DescripcionPuesto = "Camarero" });
            // The candidate must have exactly one experience after the first save, or Single
            // throws.
            var experiencia = ((List<ExperienciaLaboral>)((ViewResult)Candidato(sesion).ObtenerExperienciasLaborales()).Model).Single();
            // Passing the existing ExperienciaLaboralId makes this save an update; a second row
            // would make the later checks fail.
            Candidato(sesion).GrabaExperienciaLaboral(new ExperienciaLaboral { ExperienciaLaboralId = experiencia.ExperienciaLaboralId, UsuarioId = id, DescripcionPuesto = "Jefe de sala" });
            // The instance is kept because CargaExperienciaLaboral leaves its model in that
            // controller's ViewData.
            var carga = Candidato(sesion);
            carga.CargaExperienciaLaboral(experiencia.ExperienciaLaboralId);
            Assert.Equal("Jefe de sala", ((ExperienciaLaboral)carga.ViewData.Model).DescripcionPuesto);
            Candidato(sesion).BorrarExperienciaLaboral(experiencia.ExperienciaLaboralId);
            var lista = Candidato(sesion);
            // The Ajax variant returns the list partial's name and leaves the list in ViewData,
            // which must be empty after the delete.
            Assert.Equal("Controles/vucListaExperienciasLaboralesCandidato", lista.AjaxObtenerExperienciasLaborales());
            Assert.Empty((List<ExperienciaLaboral>)lista.ViewData.Model);

            Candidato(sesion).GrabaEstudio(new Estudio { UsuarioId = id, Titulo = "Bachillerato" });
            var estudio = ((List<Estudio>)((ViewResult)Candidato(sesion).ObtenerEstudios()).Model).Single();
            Candidato(sesion).GrabaEstudio(new Estudio { EstudioId = estudio.EstudioId, UsuarioId = id, Titulo = "Grado" });
            var estudios = Candidato(sesion);
            Assert.Equal("Controles/vucListaEstudiosCandidato", estudios.AjaxObtenerEstudios());
            // After the update there is still one study, now titled "Grado".
            Assert.Equal("Grado", ((List<Estudio>)estudios.ViewData.Model).Single().Titulo);
            Candidato(sesion).BorrarEstudio(estudio.EstudioId);
            Assert.Empty((List<Estudio>)((ViewResult)Candidato(sesion).ObtenerEstudios()).Model);
        }

        [Fact]
        public void Conocimientos_IdiomasYGeneralesSeAnyadenCambianYBorran()
        {
            var sesion = NuevoCandidato("conocimientos1");
            var id = sesion.UsuarioIdLogueado;

            Candidato(sesion).GrabaConocimientoIdioma(new Idioma { UsuarioId = id, Texto = "Francés", NivelEscrito = 1 });
            Candidato(sesion).GrabaConocimientoGeneral(new General { UsuarioId = id, Texto = "Excel", NivelExperiencia = 2 });
            // Both kinds of knowledge come back in one List of Conocimiento, and OfType separates
            // them.
            var conocimientos = (List<Conocimiento>)((ViewResult)Candidato(sesion).ObtenConocimientos()).Model;
            var idioma = conocimientos.OfType<Idioma>().Single();
            var general = conocimientos.OfType<General>().Single();

            Candidato(sesion).GrabaConocimientoIdioma(new Idioma { ConocimientoId = idioma.ConocimientoId, UsuarioId = id, Texto = "Francés", NivelEscrito = 3 });
            var cargaIdioma = Candidato(sesion);
            Assert.Equal("Controles/vucConocimientoIdioma", cargaIdioma.CargaIdioma(idioma.ConocimientoId));
            Assert.Equal(3, ((Idioma)cargaIdioma.ViewData.Model).NivelEscrito);
            // The level dictionary maps 3 to "Nativo", the text shown for the written level just
            // saved.
            Assert.Equal("Nativo", ((Dictionary<int, string>)cargaIdioma.ViewBag.DiccionarioNivelesConocimientoTexto)[3]);
            var cargaGeneral = Candidato(sesion);
            Assert.Equal("Controles/vucConocimientoGeneral", cargaGeneral.CargaConocimientoGeneral(general.ConocimientoId));
            Assert.Equal(2, ((General)cargaGeneral.ViewData.Model).NivelExperiencia);

            Candidato(sesion).BorrarConocimiento(idioma.ConocimientoId);
            var lista = Candidato(sesion);
            Assert.Equal("Controles/vucListaConocimientos", lista.AjaxConocimientos());
            // Only the idioma was deleted, so the single remaining item must be the General one.
            Assert.IsAssignableFrom<General>(((List<Conocimiento>)lista.ViewData.Model).Single());
        }

        [Fact]
        public void DatosDeOtroCandidato_NiSeCambianNiSeBorranNiSeCreanASuNombre()
        {
            // Two separate candidates are needed: one owns the data and the other tries to alter
            // it.
            var duenyo = NuevoCandidato("duenyo1");
            var otro = NuevoCandidato("otro1");
            var id = duenyo.UsuarioIdLogueado;
            Candidato(duenyo).GrabaExperienciaLaboral(new ExperienciaLaboral { UsuarioId = id, DescripcionPuesto = "Propia" });
            Candidato(duenyo).GrabaEstudio(new Estudio { UsuarioId = id, Titulo = "Propio" });
            Candidato(duenyo).GrabaConocimientoIdioma(new Idioma { UsuarioId = id, Texto = "Propio" });
            Candidato(duenyo).GrabaConocimientoGeneral(new General { UsuarioId = id, Texto = "Propio" });
            int experiencia, estudio, idioma, general;
            // Ids are read through CandidatoServicio directly, so the lookup does not depend on
            // the controller's session checks.
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                experiencia = servicio.ListarExperienciasLaborales(id).Single().ExperienciaLaboralId;
                estudio = servicio.ListarEstudios(id).Single().EstudioId;
                idioma = servicio.ListarConocimientos(id).OfType<Idioma>().Single().ConocimientoId;
                general = servicio.ListarConocimientos(id).OfType<General>().Single().ConocimientoId;
            }

            // Each write and delete is tried once with the other candidate's session and once with
            // no session at all.
            foreach (var sesion in new[] { otro, null })
            {
                // The entity carries the owner's id in UsuarioId, so only the session can stop the
                // change from landing on the owner's row.
                Candidato(sesion).GrabaExperienciaLaboral(new ExperienciaLaboral { ExperienciaLaboralId = experiencia, UsuarioId = id, DescripcionPuesto = "Ajena" });
                Candidato(sesion).GrabaEstudio(new Estudio { EstudioId = estudio, UsuarioId = id, Titulo = "Ajeno" });
                Candidato(sesion).GrabaConocimientoIdioma(new Idioma { ConocimientoId = idioma, UsuarioId = id, Texto = "Ajeno" });
                Candidato(sesion).GrabaConocimientoGeneral(new General { ConocimientoId = general, UsuarioId = id, Texto = "Ajeno" });
                Candidato(sesion).BorrarExperienciaLaboral(experiencia);
                Candidato(sesion).BorrarEstudio(estudio);
                Candidato(sesion).BorrarConocimiento(idioma);
            }
            // A new study posted with the owner's UsuarioId under another session is created for
            // that session's user, as the assertion on "Del otro" shows.
            Candidato(otro).GrabaEstudio(new Estudio { UsuarioId = id, Titulo = "Del otro" });
            Candidato(null).GrabaEstudio(new Estudio { UsuarioId = id, Titulo = "Anónimo" });

            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                // Every update and delete attempt above must have left the owner's data as first
                // saved.
                Assert.Equal("Propia", servicio.ListarExperienciasLaborales(id).Single().DescripcionPuesto);
                Assert.Equal("Propio", servicio.ListarEstudios(id).Single().Titulo);
                // Two "Propio" texts remain, one idioma and one General, because the General item
                // was only targeted by an update, never by a delete.
                Assert.Equal(new[] { "Propio", "Propio" }, servicio.ListarConocimientos(id).Select(c => c.Texto));
                // The study created under the other session belongs to that candidate, and the
                // anonymous one belongs to neither.
                Assert.Equal("Del otro", servicio.ListarEstudios(otro.UsuarioIdLogueado).Single().Titulo);
            }
        }

        [Fact]
        public void MiCV_GuardaLaCartaDePresentacionYElFichero()
        {
            var sesion = NuevoCandidato("micv1");
            // EditMiCV saves the cover letter and the uploaded file in one call and returns a
            // ViewResult.
            var vista = (ViewResult)Candidato(sesion).EditMiCV(new Candidato { UsuarioId = sesion.UsuarioIdLogueado, CartaPresentacion = "Me interesa" }, new FicheroPrueba("cv.pdf", "%PDF"));

            Assert.Equal("~/Views/Candidato/ViewMiCVCandidato.cshtml", vista.ViewName);
            Assert.Equal("Me interesa", ((Candidato)((ViewResult)Candidato(sesion).GetMiCV()).Model).CartaPresentacion);
            // The CV is stored under CV/{UsuarioId}.pdf whatever the uploaded file name was, here
            // holding the bytes of "%PDF".
            Assert.Equal("%PDF", File.ReadAllText(Path.Combine(Entorno.CarpetaWeb, "Content/files/candidato/CV", sesion.UsuarioIdLogueado + ".pdf")));
        }

        [Fact]
        public void Inscripcion_ApareceEnLasInscripcionesDelCandidato()
        {
            // After ServiciosTests.CreaEmpresa runs, the test relies on this object carrying the
            // saved OfertaTrabajoId.
            var oferta = new OfertaTrabajo { Titulo = "Inscribible" };
            ServiciosTests.CreaEmpresa("inscribible1", oferta);
            var sesion = NuevoCandidato("inscribible2");

            // Enrolling returns a view whose model is the candidate's list of enrolled offers,
            // including this one.
            var inscritas = (List<DatosOfertaTrabajo>)Candidato(sesion).InscribirseAOferta(oferta.OfertaTrabajoId).Model;
            Assert.Equal("Inscribible", inscritas.Single().Oferta.Titulo);
            var vista = Candidato(sesion).ObtenerInscripcionesOfertas();
            Assert.Equal("~/Views/Candidato/ViewInscripcionesCandidato.cshtml", vista.ViewName);
            Assert.Equal("inscribible1", ((List<DatosOfertaTrabajo>)vista.Model).Single().Empresa.Nombre);
            // ObtenerOfertaTrabajo answers with a redirect carrying the offer id under the route
            // key "idOferta".
            Assert.Equal(oferta.OfertaTrabajoId, Candidato(sesion).ObtenerOfertaTrabajo(oferta.OfertaTrabajoId).RouteValues["idOferta"]);
            // The action must be limited to POST, which is checked by reflection because these
            // tests bypass MVC's action selector.
            Assert.NotEmpty(typeof(CandidatoController).GetMethod("InscribirseAOferta").GetCustomAttributes(typeof(HttpPostAttribute), false));
        }

        [Fact]
        public void SinIdOSinSesion_RedirigeONoDevuelveNada()
        {
            var sesion = NuevoCandidato("sinid1");
            var idioma = Candidato(sesion);
            // A null id returns an empty string and sends the browser back through
            // Response.Redirect. RespuestaPrueba records the URL, which is absolute with host
            // localhost.
            Assert.Equal("", idioma.CargaIdioma(null));
            Assert.Equal("http://localhost/Candidato/ObtenConocimientos", ((ContextoPrueba)idioma.HttpContext).Respuesta.Redireccion);
            var general = Candidato(sesion);
            Assert.Equal("", general.CargaConocimientoGeneral(null));
            Assert.Equal("http://localhost/Candidato/ObtenConocimientos", ((ContextoPrueba)general.HttpContext).Respuesta.Redireccion);

            // Without a session, each of these actions must return a RedirectToRouteResult to the
            // Home controller. Any other result type makes the cast throw.
            foreach (var resultado in new ActionResult[] { Candidato(null).ObtenerExperienciasLaborales(), Candidato(null).ObtenerEstudios(), Candidato(null).ObtenConocimientos(), Candidato(null).GetMiCV(), Candidato(null).EditMiCV(new Candidato(), null) })
            {
                Assert.Equal("Home", ((RedirectToRouteResult)resultado).RouteValues["controller"]);
            }
            // The partial-view loaders return empty strings for an anonymous caller, even for id
            // 0, which normally returns the new-item form.
            Assert.Equal(new[] { "", "", "", "" }, new[] { Candidato(null).CargaExperienciaLaboral(0), Candidato(null).CargaEstudio(0), Candidato(null).CargaIdioma(0), Candidato(null).CargaConocimientoGeneral(0) });
            Assert.Equal("", Candidato(null).AjaxObtenerExperienciasLaborales());
            Assert.Equal("", Candidato(null).AjaxObtenerEstudios());
            Assert.Equal("", Candidato(null).AjaxConocimientos());
            // Without a session, the enrolment list is empty rather than a redirect.
            Assert.Empty((List<DatosOfertaTrabajo>)Candidato(null).ObtenerInscripcionesOfertas().Model);
        }
    }
}
