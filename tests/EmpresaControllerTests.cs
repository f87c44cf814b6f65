/*
 * Drives EmpresaController and OfertaController through Mvc.Preparar against the shared test
 * database, with each test creating its own companies and offers. Company sessions come from
 * ServiciosTests.CreaEmpresa wrapped by HomeOfertaControllerTests.Sesion. Tests read back through
 * another controller call what a previous call saved. They check publishing and cancelling offers,
 * handling of enrolled candidates, the creation of tests and questions and their link to offers,
 * and that one company's session cannot read or change another company's data. Test forms are
 * built as FormCollection pairs to match the field names the controller reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.UI.Web.Controllers;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    /// <summary>
    /// The "Portal" collection shares one Entorno and keeps these tests serial with the candidate
    /// tests that use the same database.
    /// </summary>
    [Collection("Portal")]
    public class EmpresaControllerTests
    {
        /// <summary>
        /// Offers passed in are created for the new company, and the tests then read their
        /// OfertaTrabajoId from the same objects.
        /// </summary>
        private static MiSesion NuevaEmpresa(string nombre, params OfertaTrabajo[] ofertas)
        {
            return HomeOfertaControllerTests.Sesion(ServiciosTests.CreaEmpresa(nombre, ofertas), TipoUsuario.Empresa);
        }

        private static EmpresaController Empresa(MiSesion sesion)
        {
            return Mvc.Preparar(new EmpresaController(), sesion);
        }

        private static OfertaController Oferta(MiSesion sesion)
        {
            return Mvc.Preparar(new OfertaController(), sesion);
        }

        /// <summary>
        /// Fields come as name/value pairs: ("a", "1", "b", "2") gives a=1 and b=2. An odd count
        /// makes campos[i + 1] throw IndexOutOfRangeException.
        /// </summary>
        private static FormCollection Formulario(params string[] campos)
        {
            var formulario = new FormCollection();
            for (var i = 0; i < campos.Length; i += 2) formulario.Add(campos[i], campos[i + 1]);
            return formulario;
        }

        [Fact]
        public void DatosEmpresa_SeGuardanConElLogo()
        {
            var sesion = NuevaEmpresa("datosempresa1");
            // The logo goes under empresa/fotos with the name the action puts in
            // ViewBag.NombreFichero.
            var vista = (ViewResult)Empresa(sesion).GuardarDatosEmpresa(new Empresa { UsuarioId = sesion.UsuarioIdLogueado, Nombre = "Datos SL", CifEmpresa = "B1", PersonaContacto = "Eva" }, new FicheroPrueba("logo.gif", "logo"));

            Assert.Equal("logo", File.ReadAllText(Path.Combine(Entorno.CarpetaWeb, "Content/files/empresa/fotos", (string)vista.ViewBag.NombreFichero)));
            var empresa = (Empresa)((ViewResult)Empresa(sesion).ObtenerDatosEmpresa()).Model;
            Assert.Equal("Datos SL", empresa.Nombre);
            Assert.Equal("Eva", empresa.PersonaContacto);
        }

        [Fact]
        public void Ofertas_SePublicanCambianYCancelan()
        {
            var sesion = NuevaEmpresa("publica1");
            // Editing offer 0 redirects to ObtenerOferta, which for id 0 shows the owner's edit
            // view.
            Assert.Equal("ObtenerOferta", Empresa(sesion).EditarOfertaTrabajo(0).RouteValues["action"]);
            Assert.Equal("~/Views/Oferta/ViewOfertaTrabajoEmpresa.cshtml", Oferta(sesion).ObtenerOferta(0).ViewName);

            // Without an OfertaTrabajoId the offer is created for the session's company, so it is
            // the only one listed afterwards.
            Oferta(sesion).GrabarOferta(new OfertaTrabajo { Titulo = "Publicada", SueldoMin = 1000 });
            var oferta = ((List<OfertaTrabajo>)((ViewResult)Empresa(sesion).ObtenerOfertasPublicadas()).Model).Single();
            Assert.Equal("Publicada", oferta.Titulo);

            // Reusing the id updates the offer in place; a second offer would break the Single
            // call on the later list.
            Oferta(sesion).GrabarOferta(new OfertaTrabajo { OfertaTrabajoId = oferta.OfertaTrabajoId, Titulo = "Cambiada", SueldoMin = 1200 });
            var cambiada = Oferta(sesion).ObtenerOferta(oferta.OfertaTrabajoId);
            Assert.Equal("~/Views/Oferta/ViewOfertaTrabajoEmpresa.cshtml", cambiada.ViewName);
            Assert.Equal("Cambiada", ((OfertaTrabajo)cambiada.Model).Titulo);

            // Cancelling keeps the offer in the published list, but marks it inactive, and the
            // total stays 1.
            Empresa(sesion).CancelarOfertaPublicada(oferta.OfertaTrabajoId);
            var lista = (ViewResult)Empresa(sesion).ObtenerOfertasPublicadas();
            Assert.False(((List<OfertaTrabajo>)lista.Model).Single().EstaActiva);
            Assert.Equal(1, (int)lista.ViewBag.TotalRegistros);
        }

        [Fact]
        public void OfertaDeOtraEmpresa_SeMuestraComoOfertaNoPropia()
        {
            var oferta = new OfertaTrabajo { Titulo = "Ajena" };
            NuevaEmpresa("ajena1", oferta);
            var otra = NuevaEmpresa("ajena2");

            // A company that does not own the offer gets the read-only view, not
            // ViewOfertaTrabajoEmpresa.
            Assert.Equal("~/Views/Oferta/ViewOfertaTrabajo.cshtml", Oferta(otra).ObtenerOferta(oferta.OfertaTrabajoId).ViewName);
        }

        [Fact]
        public void DatosDeOtraEmpresa_NiSeVenNiSeCambian()
        {
            var oferta = new OfertaTrabajo { Titulo = "Propia" };
            var duenya = NuevaEmpresa("duenya1", oferta);
            var otra = NuevaEmpresa("duenya2");
            // A candidate enrols so that the offer has one inscription for the other company to
            // try to discard.
            Mvc.Preparar(new CandidatoController(), HomeOfertaControllerTests.Sesion(ServiciosTests.CreaCandidato("duenya3"), TipoUsuario.Candidato)).InscribirseAOferta(oferta.OfertaTrabajoId);
            // TestOfertaId "0" creates a new test, owned here by the offer's company.
            Empresa(duenya).GrabarTestOferta(Formulario("TestOfertaId", "0", "UsuarioId", duenya.UsuarioIdLogueado.ToString(), "Descripcion", "Propio"));
            var test = ((List<TestOferta>)((ViewResult)Empresa(duenya).ListarTests()).Model).Single();
            Oferta(duenya).AsociaTestAOferta(oferta.OfertaTrabajoId, test.TestOfertaId);
            var inscripcion = ((List<InscripcionCandidato>)Oferta(duenya).ObtenerInscritosOferta(oferta.OfertaTrabajoId).Model).Single();

            // The other company sees no inscriptions for an offer it does not own.
            Assert.Empty((List<InscripcionCandidato>)Oferta(otra).ObtenerInscritosOferta(oferta.OfertaTrabajoId).Model);
            // Each following call targets the owner's offer, inscription or test from the other
            // company's session, and none may take effect.
            Empresa(otra).CancelarOfertaPublicada(oferta.OfertaTrabajoId);
            Empresa(otra).DescartarInscripcionCandidato(inscripcion.InscripcionId, true);
            Empresa(otra).GrabarTestOferta(Formulario("TestOfertaId", test.TestOfertaId.ToString(), "UsuarioId", otra.UsuarioIdLogueado.ToString(), "Descripcion", "Ajeno"));
            Empresa(otra).CancelaTestOferta(test.TestOfertaId);
            Oferta(otra).GrabarOferta(new OfertaTrabajo { OfertaTrabajoId = oferta.OfertaTrabajoId, Titulo = "Ajena" });
            // Test id 0 would detach the owner's test if the call were accepted.
            Oferta(otra).AsociaTestAOferta(oferta.OfertaTrabajoId, 0);

            var propia = (OfertaTrabajo)Oferta(duenya).ObtenerOferta(oferta.OfertaTrabajoId).Model;
            Assert.Equal("Propia", propia.Titulo);
            Assert.True(propia.EstaActiva);
            Assert.Equal(duenya.UsuarioIdLogueado, propia.EmpresaId);
            Assert.Equal(test.TestOfertaId, propia.TestOferta.Single().TestOfertaId);
            // The inscription stays in review, so the discard by the other company had no effect.
            Assert.Equal((int)EstadoInscripcionOfertaEnum.EnProcesoRevision, propia.InscripcionesCandidatos.Single().EstadoInscripcionOferta);
            Assert.Equal("Propio", ((TestOferta)Empresa(duenya).EditarTestOferta(test.TestOfertaId).Model).Descripcion);
            Assert.NotEmpty(typeof(EmpresaController).GetMethod("CancelaTestOferta").GetCustomAttributes(typeof(HttpPostAttribute), false));
        }

        [Fact]
        public void SinSesion_LasPantallasVuelvenAlInicio()
        {
            // Without a session, each screen redirects to the Home controller; a non-redirect
            // result makes the cast throw.
            foreach (var resultado in new ActionResult[] { Empresa(null).ObtenerDatosEmpresa(), Empresa(null).GuardarDatosEmpresa(new Empresa(), null), Empresa(null).ObtenerOfertasPublicadas(), Empresa(null).ListarTests() })
            {
                Assert.Equal("Home", ((RedirectToRouteResult)resultado).RouteValues["controller"]);
            }
        }

        [Fact]
        public void Inscritos_SeListanSeDescartanYSeLeeSuCV()
        {
            var oferta = new OfertaTrabajo { Titulo = "Con inscritos" };
            var sesion = NuevaEmpresa("inscritos1", oferta);
            var candidato = HomeOfertaControllerTests.Sesion(ServiciosTests.CreaCandidato("inscritos2"), TipoUsuario.Candidato);
            // Separate candidate controllers enrol the candidate and add one language so that the
            // company's CV view has data to show.
            Mvc.Preparar(new CandidatoController(), candidato).InscribirseAOferta(oferta.OfertaTrabajoId);
            Mvc.Preparar(new CandidatoController(), candidato).GrabaConocimientoIdioma(new Idioma { UsuarioId = candidato.UsuarioIdLogueado, Texto = "Alemán" });

            var inscripcion = ((List<InscripcionCandidato>)Oferta(sesion).ObtenerInscritosOferta(oferta.OfertaTrabajoId).Model).Single();
            Assert.Equal("inscritos2", inscripcion.Candidato.NombreUsuario);
            // A candidate session gets an empty inscription list for the offer.
            Assert.Empty((List<InscripcionCandidato>)Oferta(candidato).ObtenerInscritosOferta(oferta.OfertaTrabajoId).Model);

            // true moves the inscription to Descartada, and the next call with false moves it back
            // to EnProcesoRevision.
            Empresa(sesion).DescartarInscripcionCandidato(inscripcion.InscripcionId, true);
            var descartada = ((List<InscripcionCandidato>)Oferta(sesion).ObtenerInscritosOferta(oferta.OfertaTrabajoId).Model).Single();
            Assert.Equal((int)EstadoInscripcionOfertaEnum.Descartada, descartada.EstadoInscripcionOferta);
            Empresa(sesion).DescartarInscripcionCandidato(inscripcion.InscripcionId, false);
            Assert.Equal((int)EstadoInscripcionOfertaEnum.EnProcesoRevision, ((List<InscripcionCandidato>)Oferta(sesion).ObtenerInscritosOferta(oferta.OfertaTrabajoId).Model).Single().EstadoInscripcionOferta);

            // The CV is read by candidate user id, not by inscription id.
            var cv = Empresa(sesion).VerCVCandidato(candidato.UsuarioIdLogueado);
            Assert.Equal("Alemán", ((Candidato)cv.Model).Conocimientos.Single().Texto);
            // Experience level 3 maps to "Más de 5 años" in the dictionary given to the view.
            Assert.Equal("Más de 5 años", ((Dictionary<int, string>)cv.ViewBag.DiccionarioNivelesExperienciaTexto)[3]);
        }

        [Fact]
        public void Tests_SeCreanCambianAsocianYBorranConLaEmpresaDeLaSesionComoDuenya()
        {
            var oferta = new OfertaTrabajo { Titulo = "Con test" };
            var sesion = NuevaEmpresa("testempresa1", oferta);
            var otra = NuevaEmpresa("testempresa2");

            // The form's UsuarioId names the other company, yet the test is listed only for the
            // session's company, so the session decides the owner. "preguntaTestM1" adds a
            // question.
            Empresa(sesion).GrabarTestOferta(Formulario("TestOfertaId", "0", "UsuarioId", otra.UsuarioIdLogueado.ToString(), "Descripcion", "Test .NET", "preguntaTestM1", "¿Qué es MVC?"));
            var test = ((List<TestOferta>)((ViewResult)Empresa(sesion).ListarTests()).Model).Single();
            Assert.Empty((List<TestOferta>)((ViewResult)Empresa(otra).ListarTests()).Model);
            var pregunta = ((TestOferta)Empresa(sesion).EditarTestOferta(test.TestOfertaId).Model).PreguntasTestOferta.Single();

            // A field named preguntaTestA_{id} edits that existing question, while
            // "preguntaTestM1" adds another, leaving two questions.
            Empresa(sesion).GrabarTestOferta(Formulario("TestOfertaId", test.TestOfertaId.ToString(), "UsuarioId", sesion.UsuarioIdLogueado.ToString(), "Descripcion", "Test .NET 2",
                "preguntaTestA_" + pregunta.PreguntaTestOfertaId, "¿Qué es MVC 3?", "preguntaTestM1", "¿Qué es Razor?"));
            var cambiado = (TestOferta)Empresa(sesion).EditarTestOferta(test.TestOfertaId).Model;
            Assert.Equal("Test .NET 2", cambiado.Descripcion);
            // Sorting makes the check independent of the order in which questions are loaded.
            Assert.Equal(new[] { "¿Qué es MVC 3?", "¿Qué es Razor?" }, cambiado.PreguntasTestOferta.Select(p => p.Texto).OrderBy(t => t));

            Oferta(sesion).AsociaTestAOferta(oferta.OfertaTrabajoId, test.TestOfertaId);
            var asociado = Oferta(sesion).ObtenerTestOferta(oferta.OfertaTrabajoId);
            // ViewBag.IndexTestOferta carries the id of the test linked to the offer, and
            // ViewBag.ListaTestOfertas holds the company's one test.
            Assert.Equal(test.TestOfertaId, (int)asociado.ViewBag.IndexTestOferta);
            Assert.Single((List<TestOferta>)asociado.ViewBag.ListaTestOfertas);

            // Cancelling redirects to ListarTests, removes the test from the list and drops the
            // link, so the offer's IndexTestOferta becomes 0.
            Assert.Equal("ListarTests", Empresa(sesion).CancelaTestOferta(test.TestOfertaId).RouteValues["action"]);
            Assert.Empty((List<TestOferta>)((ViewResult)Empresa(sesion).ListarTests()).Model);
            Assert.Equal(0, (int)Oferta(sesion).ObtenerTestOferta(oferta.OfertaTrabajoId).ViewBag.IndexTestOferta);
        }
    }
}
