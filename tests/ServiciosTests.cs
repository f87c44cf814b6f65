/*
 * Exercises the domain services directly against the shared test store. Each step runs in a unit
 * from Entorno.NuevaUnidad that is saved with GuardarCambios and disposed before the next step
 * reads. Opening a new unit for each check means assertions see what was committed rather than
 * entities still held in memory. CreaEmpresa and CreaCandidato are the seeding helpers the
 * controller tests also call, and the ids they fill in on the objects passed to them link the
 * later steps. Lookups rely on names unique to each test because other tests write into the same
 * store.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    [Collection("Portal")]
    public class ServiciosTests
    {
        /// <summary>
        /// Saves a company whose user name, display name and e-mail all come from nombre, with the
        /// hash of "clave" as its password. The offers ride along in OfertasPublicadas, so one
        /// GuardarCambios stores them with the company. Callers then read empresa.UsuarioId and
        /// each offer's OfertaTrabajoId from the objects they passed in.
        /// </summary>
        public static Empresa CreaEmpresa(string nombre, params OfertaTrabajo[] ofertas)
        {
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                var empresa = new Empresa { Nombre = nombre, NombreUsuario = nombre, Email = nombre + "@correo.example", Clave = Util.CalculaHashClave("clave") };
                foreach (var oferta in ofertas) empresa.OfertasPublicadas.Add(oferta);
                servicio.Anyadir(empresa);
                servicio.GuardarCambios();
                return empresa;
            }
        }

        public static Candidato CreaCandidato(string nombre)
        {
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                var candidato = new Candidato { NombreUsuario = nombre, Email = nombre + "@correo.example", Clave = Util.CalculaHashClave("clave") };
                servicio.Anyadir(candidato);
                servicio.GuardarCambios();
                return candidato;
            }
        }

        [Fact]
        public void DatosIniciales_CargaPaisesProvinciasYCategoriasConSusTitulos()
        {
            // Relies on seeded reference data, not on anything the test writes: Spain under code
            // ES with 52 provinces, and the Hostelería y turismo category.
            using (var unidad = Entorno.NuevaUnidad())
            using (var servicio = new AdministradorServicio(unidad))
            {
                var espanya = servicio.ListarPaises().Single(p => p.Codigo == "ES");
                Assert.Equal("España", espanya.Texto);
                Assert.Equal(52, servicio.ListarProvincias(espanya.PaisId).Count);
                // Include loads the subcategories in the same query; sorting the titles before
                // comparing removes any dependence on storage order.
                var categoria = unidad.CategoriasOfertas.Query().Include(c => c.Subcategorias).Single(c => c.Titulo == "Hostelería y turismo");
                Assert.Equal(new[] { "Cocina", "Recepción", "Sala y barra" }, categoria.Subcategorias.Select(s => s.Titulo).OrderBy(t => t));
            }
        }

        [Fact]
        public void AdministradorServicio_GestionaPaisesProvinciasCategoriasYListados()
        {
            var pais = new Pais { Codigo = "PT", Texto = "Portugal", Provincias = { new Provincia { Texto = "Lisboa" } } };
            var categoria = new CategoriaOferta { Titulo = "Logística", Subcategorias = { new SubcategoriaOferta { Titulo = "Almacén" } } };
            using (var servicio = new AdministradorServicio(Entorno.NuevaUnidad()))
            {
                servicio.CrearNuevoPais(pais);
                servicio.CrearNuevaCategoriaOferta(categoria);
                servicio.GuardarCambios();
            }
            // A new unit for the updates, so they work on objects carrying only ids and new values
            // rather than on entities tracked since creation.
            using (var servicio = new AdministradorServicio(Entorno.NuevaUnidad()))
            {
                servicio.ActualizarPais(new Pais { PaisId = pais.PaisId, Codigo = "PT", Texto = "Portugal (PT)" });
                servicio.CrearNuevaProvincia(new Provincia { Texto = "Oporto", PaisId = pais.PaisId });
                servicio.ActualizarCategoriaOferta(new CategoriaOferta { CategoriaOfertaId = categoria.CategoriaOfertaId, Titulo = "Logística y transporte" });
                // The subcategory to delete is identified only by its id, taken from the object
                // the first unit filled in.
                servicio.BorrarSubcategoriaOferta(new SubcategoriaOferta { SubcategoriaOfertaId = categoria.Subcategorias.First().SubcategoriaOfertaId });
                servicio.GuardarCambios();
            }
            using (var unidad = Entorno.NuevaUnidad())
            using (var servicio = new AdministradorServicio(unidad))
            {
                Assert.Equal("Portugal (PT)", servicio.ListarPaises().Single(p => p.PaisId == pais.PaisId).Texto);
                // Lisboa was saved with the country and Oporto on its own through PaisId; both
                // must be listed.
                Assert.Equal(new[] { "Lisboa", "Oporto" }, servicio.ListarProvincias(pais.PaisId).Select(p => p.Texto).OrderBy(t => t));
                var guardada = unidad.CategoriasOfertas.Query().Include(c => c.Subcategorias).Single(c => c.CategoriaOfertaId == categoria.CategoriaOfertaId);
                Assert.Equal("Logística y transporte", guardada.Titulo);
                Assert.Empty(guardada.Subcategorias);
                // Everything this test created is deleted again, provinces before their country,
                // so other tests find the reference lists as they were before.
                foreach (var provincia in servicio.ListarProvincias(pais.PaisId)) servicio.BorrarProvincia(provincia);
                servicio.BorrarPais(servicio.ListarPaises().Single(p => p.PaisId == pais.PaisId));
                servicio.BorrarCategoriaOferta(guardada);
                servicio.GuardarCambios();
                Assert.DoesNotContain(servicio.ListarPaises(), p => p.PaisId == pais.PaisId);
            }

            CreaEmpresa("listado1");
            CreaCandidato("listado2");
            using (var servicio = new AdministradorServicio(Entorno.NuevaUnidad()))
            {
                var empresas = servicio.ListarEmpresas(null, null);
                Assert.Contains(empresas, e => e.Nombre == "listado1");
                // Arguments 1 and 1 must return the same single company as skipping one and taking
                // one from the unpaged list, which is the second in its order.
                Assert.Equal(empresas.Skip(1).Take(1).Select(e => e.UsuarioId), servicio.ListarEmpresas(1, 1).Select(e => e.UsuarioId));
                Assert.Contains(servicio.ListarCandidatos(null, null), c => c.NombreUsuario == "listado2");
            }
        }

        [Fact]
        public void Usuarios_VuelvenComoSuTipoYConocimientosComoIdiomaOGeneral()
        {
            var candidato = CreaCandidato("tipos1");
            var empresa = CreaEmpresa("tipos2");
            using (var servicio = new AdministradorServicio(Entorno.NuevaUnidad()))
            {
                // An administrator is added through AdministradorServicio without a password being
                // set.
                servicio.Anyadir(new Administrador { NombreUsuario = "tipos3", Email = "tipos3@correo.example" });
                servicio.GuardarCambios();
            }
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                servicio.NuevoConocimiento(new Idioma { UsuarioId = candidato.UsuarioId, Texto = "Inglés", NivelHablado = 2 });
                servicio.NuevoConocimiento(new General { UsuarioId = candidato.UsuarioId, Texto = "Excel", NivelExperiencia = 3 });
                servicio.GuardarCambios();
            }
            using (var unidad = Entorno.NuevaUnidad())
            {
                // Restricting the query to the three names keeps other tests' users out, and the
                // Single calls then require exactly one row each.
                var usuarios = unidad.Usuarios.Query().Where(u => new[] { "tipos1", "tipos2", "tipos3" }.Contains(u.NombreUsuario)).ToList();
                // Each user is read through the general Usuarios set but must still come back as
                // its own subtype.
                Assert.IsAssignableFrom<Candidato>(usuarios.Single(u => u.NombreUsuario == "tipos1"));
                Assert.IsAssignableFrom<Empresa>(usuarios.Single(u => u.NombreUsuario == "tipos2"));
                Assert.IsAssignableFrom<Administrador>(usuarios.Single(u => u.NombreUsuario == "tipos3"));
                // Both kinds of knowledge come back in one list and are told apart by type, each
                // keeping its own level field.
                var conocimientos = new CandidatoServicio(unidad).ListarConocimientos(candidato.UsuarioId);
                Assert.Equal(2, conocimientos.OfType<Idioma>().Single().NivelHablado);
                Assert.Equal(3, conocimientos.OfType<General>().Single().NivelExperiencia);
            }
        }

        [Fact]
        public void CandidatoServicio_GuardaElCVYLoDevuelveCompleto()
        {
            var candidato = CreaCandidato("cv1");
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                for (var i = 1; i <= 3; i++)
                {
                    servicio.NuevaExperienciaLaboral(new ExperienciaLaboral { UsuarioId = candidato.UsuarioId, Empresa = "Empresa " + i });
                }
                servicio.NuevoEstudio(new Estudio { UsuarioId = candidato.UsuarioId, Titulo = "Grado" });
                servicio.GuardarCambios();
            }
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                Assert.Equal(3, servicio.ListarExperienciasLaborales(candidato.UsuarioId).Count);
                // With three rows saved, arguments 1 and 2 must return exactly one.
                Assert.Single(servicio.ListarExperienciasLaborales(candidato.UsuarioId, 1, 2));
                var estudio = servicio.ListarEstudios(candidato.UsuarioId).Single();
                estudio.Titulo = "Máster";
                // The loaded study is changed and passed back to ActualizaEstudio; the last unit
                // checks that the new title was stored.
                servicio.ActualizaEstudio(estudio);
                servicio.GuardarCambios();
                Assert.True(servicio.CompruebaLoginCandidato("cv1@correo.example", "clave"));
                Assert.False(servicio.CompruebaLoginCandidato("cv1@correo.example", "otra"));
                // The new password comes back as plain text while the stored Clave differs from
                // it, yet logging in with it works, so Clave holds a derived form.
                var nueva = servicio.GeneraPasswordAleatorio(candidato.UsuarioId);
                servicio.GuardarCambios();
                Assert.NotEqual(nueva, servicio.Obtener(candidato.UsuarioId).Clave);
                Assert.True(servicio.CompruebaLoginCandidato("cv1@correo.example", nueva));
            }
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                // Read in a fresh unit, so both the experiences and the updated study must come
                // from storage.
                var cv = servicio.ObtenerCVCompleto(candidato.UsuarioId);
                Assert.Equal(3, cv.ExperienciasLaborales.Count);
                Assert.Equal("Máster", cv.Estudios.Single().Titulo);
            }
        }

        [Fact]
        public void Inscripciones_SeListanYCambianDeEstado()
        {
            var madrid = Provincia("Madrid");
            var oferta = new OfertaTrabajo { Titulo = "Inscripciones", ProvinciaId = madrid };
            var empresa = CreaEmpresa("inscripciones1", oferta);
            var candidato = CreaCandidato("inscripciones2");
            using (var servicio = new CandidatoServicio(Entorno.NuevaUnidad()))
            {
                servicio.NuevaInscripcionOferta(new InscripcionCandidato { UsuarioId = candidato.UsuarioId, OfertaTrabajoId = oferta.OfertaTrabajoId });
                servicio.GuardarCambios();
                // Each row joins the offer with its company, its province and the inscription
                // itself; a new inscription starts in EnProcesoRevision.
                var datos = servicio.ListarOfertasInscritas(candidato.UsuarioId).Single();
                Assert.Equal("Inscripciones", datos.Oferta.Titulo);
                Assert.Equal("inscripciones1", datos.Empresa.Nombre);
                Assert.Equal("Madrid", datos.Provincia.Texto);
                Assert.Equal((int)EstadoInscripcionOfertaEnum.EnProcesoRevision, datos.InscripcionCandidato.EstadoInscripcionOferta);
            }
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                // The company side sees the same inscription with its candidate; the state is then
                // changed by offer id and candidate id together.
                var inscripcion = servicio.ListarCandidatosInscritos(oferta.OfertaTrabajoId, null, null).Single();
                Assert.Equal("inscripciones2", inscripcion.Candidato.NombreUsuario);
                servicio.CambiarEstadoInscripcionCandidato(oferta.OfertaTrabajoId, candidato.UsuarioId, EstadoInscripcionOfertaEnum.Aceptada);
                servicio.GuardarCambios();
                Assert.Equal("inscripciones2", servicio.ObtenerDatosCandidato(candidato.UsuarioId).NombreUsuario);
            }
            using (var servicio = new OfertasServicio(Entorno.NuevaUnidad()))
            {
                // A third service reads the inscription back to confirm the new state and its link
                // to the company's offer.
                var inscripcion = servicio.ObtenerInscripcionesOferta(oferta.OfertaTrabajoId).Single();
                Assert.Equal((int)EstadoInscripcionOfertaEnum.Aceptada, inscripcion.EstadoInscripcionOferta);
                Assert.Equal(empresa.UsuarioId, inscripcion.OfertaTrabajo.EmpresaId);
            }
        }

        [Fact]
        public void EmpresaServicio_PublicaOfertasYDaFechaDeBajaAlDesactivar()
        {
            var empresa = CreaEmpresa("ofertas1");
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                for (var i = 1; i <= 3; i++)
                {
                    // CategoriaOfertaId and ProvinciaId are sent as 0, and the next unit expects
                    // the category to come back null, so zero is stored as no category.
                    servicio.PublicarNuevaOferta(new OfertaTrabajo { EmpresaId = empresa.UsuarioId, Titulo = "Oferta " + i, CategoriaOfertaId = 0, ProvinciaId = 0 });
                }
                servicio.GuardarCambios();
                Assert.Equal(3, servicio.TotalOfertasPublicadas(empresa.UsuarioId));
                // The company's own e-mail and password pass CompruebaLoginCandidato on
                // EmpresaServicio, and a wrong password fails.
                Assert.True(servicio.CompruebaLoginCandidato("ofertas1@correo.example", "clave"));
                Assert.False(servicio.CompruebaLoginCandidato("ofertas1@correo.example", "otra"));
                // With three offers, arguments 2 and 2 must return exactly one.
                Assert.Single(servicio.ListarOfertasPublicadas(empresa.UsuarioId, 2, 2));
            }
            int idOferta;
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                var oferta = servicio.ListarOfertasPublicadas(empresa.UsuarioId, null, null).First();
                Assert.Null(oferta.CategoriaOfertaId);
                Assert.Null(oferta.FechaBaja);
                idOferta = oferta.OfertaTrabajoId;
                // Only EstaActiva changes here; the next unit expects ActualizarOfertaPublicada to
                // have set FechaBaja.
                oferta.EstaActiva = false;
                servicio.ActualizarOfertaPublicada(oferta);
                servicio.GuardarCambios();
            }
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                var oferta = servicio.ObtenerDatosOfertaPublicada(idOferta);
                Assert.False(oferta.EstaActiva);
                Assert.NotNull(oferta.FechaBaja);
                servicio.EliminarOfertaPublicada(oferta);
                servicio.GuardarCambios();
                Assert.Equal(2, servicio.TotalOfertasPublicadas(empresa.UsuarioId));
            }
        }

        [Fact]
        public void TestsDeOfertas_AsociarReemplazaElTestDeLaOferta()
        {
            var oferta = new OfertaTrabajo { Titulo = "Con test" };
            var empresa = CreaEmpresa("tests1", oferta);
            // Only the first test carries a question, to check that ObtenerTest returns its
            // questions with it.
            var test1 = new TestOferta { UsuarioId = empresa.UsuarioId, Descripcion = "Uno", PreguntasTestOferta = { new PreguntaTestOferta { Texto = "¿P1?" } } };
            var test2 = new TestOferta { UsuarioId = empresa.UsuarioId, Descripcion = "Dos" };
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                servicio.PublicarNuevoTest(test1);
                servicio.PublicarNuevoTest(test2);
                servicio.GuardarCambios();
                Assert.Equal(2, servicio.NumeroTotalTest(empresa.UsuarioId));
                Assert.Equal("¿P1?", servicio.ObtenerTest(test1.TestOfertaId).PreguntasTestOferta.Single().Texto);
            }
            // Each association runs and is saved in its own unit, so the second call finds the
            // first already stored and replaces it, leaving the offer with "Dos" alone.
            foreach (var test in new[] { test1, test2 })
            {
                using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
                {
                    servicio.AsociarTestAOferta(oferta.OfertaTrabajoId, test.TestOfertaId, empresa.UsuarioId);
                    servicio.GuardarCambios();
                }
            }
            using (var servicio = new OfertasServicio(Entorno.NuevaUnidad()))
            {
                Assert.Equal("Dos", servicio.Obtener(oferta.OfertaTrabajoId).TestOferta.Single().Descripcion);
            }
            using (var servicio = new EmpresaServicio(Entorno.NuevaUnidad()))
            {
                // A test id of 0 removes the association, as the last unit expects an empty
                // TestOferta.
                servicio.AsociarTestAOferta(oferta.OfertaTrabajoId, 0, empresa.UsuarioId);
                servicio.BorrarTestOferta(servicio.ObtenerTest(test1.TestOfertaId));
                servicio.GuardarCambios();
                // After test1 is deleted, only "Dos" is listed for this company with arguments 0
                // and 5.
                Assert.Equal(new[] { "Dos" }, servicio.ListarTest(empresa.UsuarioId, 0, 5).Select(t => t.Descripcion));
            }
            using (var servicio = new OfertasServicio(Entorno.NuevaUnidad()))
            {
                Assert.Empty(servicio.Obtener(oferta.OfertaTrabajoId).TestOferta);
            }
        }

        [Fact]
        public void BusquedaFiltrada_FiltraPorCadaCriterioPaginaYCuenta()
        {
            var madrid = Provincia("Madrid");
            int categoria;
            using (var unidad = Entorno.NuevaUnidad())
            {
                categoria = unidad.CategoriasOfertas.Query().First(c => c.Titulo == "Informática y telecomunicaciones").CategoriaOfertaId;
            }
            // Only the first offer has Madrid and a category; the Inactiva offer has EstaActiva
            // set to false and must never be found.
            var empresa = CreaEmpresa("busqueda1",
                new OfertaTrabajo { Descripcion = "Programador zarzuela", SueldoMin = 20000, SueldoMax = 30000, ProvinciaId = madrid, CategoriaOfertaId = categoria },
                new OfertaTrabajo { Descripcion = "Camarero zarzuela", SueldoMin = 1000, SueldoMax = 1500 },
                new OfertaTrabajo { Descripcion = "Cocinero", SueldoMin = 1200, SueldoMax = 1800 },
                new OfertaTrabajo { Descripcion = "Inactiva zarzuela", EstaActiva = false });
            // A second company's offer also contains zarzuela, showing that keyword searches
            // without a company id cover all companies.
            CreaEmpresa("busqueda2", new OfertaTrabajo { Descripcion = "Otra zarzuela" });

            using (var servicio = new OfertasServicio(Entorno.NuevaUnidad()))
            {
                // Fixes the first two arguments at 1 and 10 and sorts by Descripcion ascending,
                // passes null for the two parameters no case here uses, and returns only the
                // descriptions.
                Func<string, int?, int?, int?, double?, double?, string[]> buscar = (palabras, empresaId, provincia, cat, min, max) =>
                    servicio.ObtenerOfertasTrabajoFiltraje(1, 10, "Descripcion", "ASC", palabras, empresaId, null, provincia, cat, null, min, max).Select(o => o.Descripcion).ToArray();

                // Three active offers from both companies contain zarzuela; the inactive one is
                // left out.
                Assert.Equal(new[] { "Camarero zarzuela", "Otra zarzuela", "Programador zarzuela" }, buscar("zarzuela", null, null, null, null, null));
                Assert.Equal(new[] { "Camarero zarzuela", "Cocinero", "Programador zarzuela" }, buscar(null, empresa.UsuarioId, null, null, null, null));
                // Either word is enough, and the lower-case camarero still finds Camarero
                // zarzuela.
                Assert.Equal(new[] { "Camarero zarzuela", "Cocinero" }, buscar("camarero Cocinero", empresa.UsuarioId, null, null, null, null));
                Assert.Equal(new[] { "Programador zarzuela" }, buscar(null, null, madrid, categoria, null, null));
                // Cocinero (1200 to 1800) lies inside 1100 to 2000, Camarero starts at 1000, below
                // 1100, and Programador starts at 20000, above 2000.
                Assert.Equal(new[] { "Cocinero" }, buscar(null, empresa.UsuarioId, null, null, 1100, 2000));
                // Spaces around the word do not change the match.
                Assert.Equal(new[] { "Cocinero" }, buscar(" Cocinero  ", empresa.UsuarioId, null, null, null, null));
                Assert.Equal(3, servicio.NumeroOfertasTrabajoFiltraje("zarzuela  ", null, null, null, null, null, null, null));
                // A keyword made only of spaces acts as no keyword, so all three active offers of
                // the company count.
                Assert.Equal(3, servicio.NumeroOfertasTrabajoFiltraje("  ", empresa.UsuarioId, null, null, null, null, null, null));
                Assert.Equal(3, servicio.NumeroOfertasTrabajoFiltraje("zarzuela", null, null, null, null, null, null, null));
                // 10000 in the seventh argument leaves one offer, Programador, the only one whose
                // salaries go above that value.
                Assert.Equal(1, servicio.NumeroOfertasTrabajoFiltraje(null, empresa.UsuarioId, null, null, null, null, 10000, null));

                // Sorted descending, the company's active offers are Programador, Cocinero and
                // Camarero; arguments 2 and 2 leave only the third, as a second page of two would.
                var pagina2 = servicio.ObtenerOfertasTrabajoFiltraje(2, 2, "Descripcion", "DESC", null, empresa.UsuarioId, null, null, null, null, null, null);
                Assert.Equal(new[] { "Camarero zarzuela" }, pagina2.Select(o => o.Descripcion));
                Assert.Equal("busqueda1", pagina2.Single().Empresa.Nombre);
            }
        }

        /// <summary>
        /// Looks up the id of a seeded province by name; Single fails the test unless exactly one
        /// matches.
        /// </summary>
        private static int Provincia(string nombre)
        {
            using (var unidad = Entorno.NuevaUnidad())
            {
                return unidad.Provincias.Query().Single(p => p.Texto == nombre).ProvinciaId;
            }
        }
    }
}
