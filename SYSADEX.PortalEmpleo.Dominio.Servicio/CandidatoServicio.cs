using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Interfaces;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Ofertas;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Utiles;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;

namespace SYSADEX.PortalEmpleo.Dominio.Servicio
{
    /// <summary>
    /// Service for candidates and their CV data: experience, studies, knowledge, offer inscriptions
    /// and test answers. It works on one unit of work, which Dispose releases.
    /// </summary>
    public class CandidatoServicio : IServicio<Candidato>, IDisposable
    {
        private UnidadTrabajo unidadTrabajo = null;
        private IQueryable<Candidato> query = null;
        
        public CandidatoServicio(UnidadTrabajo unidadTrabajo)
        {
            this.unidadTrabajo = unidadTrabajo;
            // A deferred query limited to the Candidato subtype of users. Each method that uses it
            // queries the database again.
            query = unidadTrabajo.Usuarios.Query().OfType<Candidato>();
        }

        /// <summary>
        /// Obtiene un candidato por id
        /// </summary>
        /// <param name="id">id del candidato</param>
        /// <returns>Candidato</returns>
        public Candidato Obtener(int id)
        {
            return query.Where(p => p.UsuarioId == id).FirstOrDefault();
        }

        /// <summary>
        /// Elimina un candidato
        /// </summary>
        /// <param name="obj">candidato a eliminar</param>
        public void Borrar(Candidato obj)
        {
            unidadTrabajo.Usuarios.Borrar(obj);
        }

        /// <summary>
        /// Actualiza un candidato
        /// </summary>
        /// <param name="obj">Candidato a actualizar</param>
        public void Actualizar(Candidato obj)
        {
            unidadTrabajo.Usuarios.Actualizar(obj);
        }

        /// <summary>
        /// Añade un candidato
        /// </summary>
        /// <param name="obj">Candidato a añadir</param>
        public void Anyadir(Candidato obj)
        {
            unidadTrabajo.Usuarios.Anyadir(obj);
        }

        /// <summary>
        /// Graba cambios en curso del contexto
        /// </summary>
        public void GuardarCambios()
        {
            unidadTrabajo.GrabarCambios();
        }

        /// <summary>
        /// comprueba que las credenciales de un usuario son válidas
        /// </summary>
        /// <param name="email">email del usuario</param>
        /// <param name="contrasenya">contraseña del usuario</param>
        public bool CompruebaLoginCandidato(string email, string contrasenya)
        {
            // The email filter runs in the database. The password check runs in memory after
            // AsEnumerable, because Util.CompruebaClave cannot be translated to SQL. The result is
            // false when no user has that email, and true if any user with it matches.
            return query.Where(p => p.Email == email).AsEnumerable().Any(p => Util.CompruebaClave(contrasenya, p.Clave));
        }

        /// <summary>
        /// Genera una nueva contraseña para un candidato
        /// </summary>
        /// <param name="idCandidato">id del candidato</param>
        /// <returns>nueva contraseña generada</returns>
        public string GeneraPasswordAleatorio(int idCandidato)
        {
            // The plain password is returned to the caller, and only its hash is stored on the
            // candidate. The candidate id must exist. This method does not save, so call
            // GuardarCambios to keep the new hash.
            string nuevapass = Util.GeneraStringAleatorio();
            Candidato candidato = query.Where(p => p.UsuarioId == idCandidato).FirstOrDefault();

            candidato.Clave = Util.CalculaHashClave(nuevapass);

            return nuevapass;
        }

        /// <summary>
        /// Añade una nueva experiencia laboral
        /// </summary>
        /// <param name="experienciaLaboral">experiencia a añadir</param>
        public void NuevaExperienciaLaboral(ExperienciaLaboral experienciaLaboral)
        {
            unidadTrabajo.ExperienciasLaboralesCandidatos.Anyadir(experienciaLaboral);
        }

        /// <summary>
        /// Actualiza una experiencia laboral
        /// </summary>
        /// <param name="experienciaLaboral">experiencia a actualizar</param>
        public void ActualizaExperienciaLaboral(ExperienciaLaboral experienciaLaboral)
        {
            unidadTrabajo.ExperienciasLaboralesCandidatos.Actualizar(experienciaLaboral);
        }

        /// <summary>
        /// Elimina una experiencia laboral
        /// </summary>
        /// <param name="experienciaLaboral">experiencia a eliminar</param>
        public void EliminaExperienciaLaboral(ExperienciaLaboral experienciaLaboral)
        {
            unidadTrabajo.ExperienciasLaboralesCandidatos.Borrar(experienciaLaboral);
        }
        /// <summary>
        /// Obtener la experiencia laboral que contiene el id pasado por parámetro
        /// </summary>
        /// <param name="idExperiencia">El id de la experiencia laboral</param>
        /// <returns>La experiencia laboral con ese id</returns>
        public ExperienciaLaboral ObtenerExperienciaLaboralPorId(int idExperiencia)
        {
            return unidadTrabajo.ExperienciasLaboralesCandidatos.Primer(p => p.ExperienciaLaboralId == idExperiencia);
        }

        /// <summary>
        /// Lista las experiencias laborales de un candidato
        /// </summary>
        /// <param name="idCandidato">id del candidato</param>
        /// <param name="inicioPagina">Indica la página desde la que se quiere recoger las experiencias del candidato</param>
        /// <param name="NumeroResultados">Número de experiencias que quiero que trate la consulta</param>
        /// <returns>Lista de experiencias laborales</returns>
        public List<ExperienciaLaboral> ListarExperienciasLaborales(int idCandidato, int? inicioPagina = null, int? NumeroResultados = null)
        {
            // Include loads the experiences together with the candidate in one query. The
            // candidate id must exist. Paging then runs in memory over the loaded collection.
            Candidato candidato = query.Where(p => p.UsuarioId == idCandidato).Include(p => p.ExperienciasLaborales).FirstOrDefault();

            List<ExperienciaLaboral> listaExperiencias = null;

            if (inicioPagina.HasValue && NumeroResultados.HasValue)
            {
                // The page is zero-based: page 0 with 5 results returns items 1 to 5, and page 2
                // skips 10. Both values are needed; with only one of them, the full list is
                // returned.
                int paginaDesde = inicioPagina.Value * NumeroResultados.Value;
                listaExperiencias = candidato.ExperienciasLaborales.Skip(paginaDesde).Take(NumeroResultados.Value).ToList();
            }
            else
            {
                listaExperiencias = candidato.ExperienciasLaborales.ToList();
            }

            return listaExperiencias;
        }

        #region Estudios

        #region Consultas
        /// <summary>
        /// Añade un nuevo estudio
        /// </summary>
        /// <param name="estudio">estudio a añadir</param>
        public void NuevoEstudio(Estudio estudio)
        {
            unidadTrabajo.EstudiosCandidatos.Anyadir(estudio);
        }

        /// <summary>
        /// Elimina un estudio
        /// </summary>
        /// <param name="estudio">estudio a eliminar</param>
        public void EliminaEstudio(Estudio estudio)
        {
            unidadTrabajo.EstudiosCandidatos.Borrar(estudio);
        }

        /// <summary>
        /// Actualiza un estudio
        /// </summary>
        /// <param name="estudio">estudio a actualizar</param>
        public void ActualizaEstudio(Estudio estudio)
        {
            unidadTrabajo.EstudiosCandidatos.Actualizar(estudio);
        }

        /// <summary>
        /// Obtiene un estudio dado un id
        /// </summary>
        /// <param name="idEstudio">id del estudio</param>
        /// <returns>Estudio</returns>
        public Estudio ObtenerEstudioPorId(int idEstudio)
        {
            return unidadTrabajo.EstudiosCandidatos.Primer(p => p.EstudioId == idEstudio);
        }

        /// <summary>
        /// Listar estudios de un candidato
        /// </summary>
        /// <param name="idCandidato">id de candidato</param>
        /// <param name="inicioPagina">Indica la página desde la que se quiere recoger los estudios del candidato</param>
        /// <param name="NumeroResultados">Número de estudios que quiero que trate la consulta</param>
        /// <returns>Lista de estudios</returns>
        public List<Estudio> ListarEstudios(int idCandidato, int? inicioPagina = null, int? NumeroResultados = null)
        {
            // Same shape as ListarExperienciasLaborales. The studies are loaded with the candidate
            // and then paged in memory with a zero-based page.
            Candidato candidato = query.Where(p => p.UsuarioId == idCandidato).Include(p => p.Estudios).FirstOrDefault();

            List<Estudio> listaEstudios = null;

            if (inicioPagina.HasValue && NumeroResultados.HasValue)
            {
                int paginaDesde = inicioPagina.Value * NumeroResultados.Value;
                listaEstudios = candidato.Estudios.Skip(paginaDesde).Take(NumeroResultados.Value).ToList();
            }
            else
            {
                listaEstudios = candidato.Estudios.ToList();
            }

            return listaEstudios;
        }

        #endregion
        #endregion

        #region Conocimientos

        #region Consultas
        /// <summary>
        /// Añade un conocimiento
        /// </summary>
        /// <param name="conocimiento">conocimiento a añadir</param>
        public void NuevoConocimiento(Conocimiento conocimiento)
        {
            unidadTrabajo.ConocimientosCandidatos.Anyadir(conocimiento);
        }

        /// <summary>
        /// Elimina un conocimiento
        /// </summary>
        /// <param name="conocimiento">conocimiento a eliminar</param>
        public void EliminarConocimiento(Conocimiento conocimiento)
        {
            unidadTrabajo.ConocimientosCandidatos.Borrar(conocimiento);
        }

        /// <summary>
        /// Actualiza un conocimiento
        /// </summary>
        /// <param name="conocimiento">conocimiento a actualizar</param>
        public void ActualizaConocimiento(Conocimiento conocimiento)
        {
            unidadTrabajo.ConocimientosCandidatos.Actualizar(conocimiento);
        }

        /// <summary>
        /// Obtiene un conocimiento
        /// </summary>
        /// <param name="idConocimiento">id del conocimiento</param>
        /// <returns>conocimiento</returns>
        public Conocimiento ObtenerConocimientoPorId(int idConocimiento)
        {
            return unidadTrabajo.ConocimientosCandidatos.Primer(p => p.ConocimientoId == idConocimiento);
        }

        /// <summary>
        /// Listar conocimientos de un candidato
        /// </summary>
        /// <param name="idCandidato">id del candidato</param>
        /// <param name="inicioPagina">Indica la página desde la que se quiere recoger los conocimientos del candidato</param>
        /// <param name="NumeroResultados">Número de conocimientos que quiero que trate la consulta</param>
        /// <returns>Lista de conocimientos</returns>
        public List<Conocimiento> ListarConocimientos(int idCandidato, int? inicioPagina = null, int? NumeroResultados = null)
        {
            // Same loading and zero-based in-memory paging as for studies and experiences.
            Candidato candidato = query.Where(p => p.UsuarioId == idCandidato).Include(p => p.Conocimientos).FirstOrDefault();

            List<Conocimiento> listaConocimientos = null;

            if (inicioPagina.HasValue && NumeroResultados.HasValue)
            {
                int paginaDesde = inicioPagina.Value * NumeroResultados.Value;
                listaConocimientos = candidato.Conocimientos.Skip(paginaDesde).Take(NumeroResultados.Value).ToList();
            }
            else
            {
                listaConocimientos = candidato.Conocimientos.ToList();
            }

            return listaConocimientos;
        }

        #endregion
        #endregion

        #region InscripcionCandidato

        #region Consultas

        /// <summary>
        /// Añade una nueva inscripcion de un candidato en una oferta
        /// </summary>
        /// <param name="inscripcion">inscripción del candidato en la oferta</param>
        public void NuevaInscripcionOferta(InscripcionCandidato inscripcion)
        {
            unidadTrabajo.InscripcionesCandidato.Anyadir(inscripcion);
        }

        /// <summary>
        /// Elimina la inscripción de un candidato en una oferta
        /// </summary>
        /// <param name="inscripcion">inscripción del candidato en la oferta</param>
        public void EliminaInscripcionOferta(InscripcionCandidato inscripcion)
        {
            unidadTrabajo.InscripcionesCandidato.Borrar(inscripcion);
        }

        /// <summary>
        /// Actualiza la inscripción de un candidato en una oferta
        /// </summary>
        /// <param name="inscripcion">inscripción del candidato en la oferta</param>
        public void ActualizaInscripcionOferta(InscripcionCandidato inscripcion)
        {
            unidadTrabajo.InscripcionesCandidato.Actualizar(inscripcion);
        }

        /// <summary>
        /// Obtiene la inscirpción de un candidato
        /// </summary>
        /// <param name="idInscripcion">id de la inscripción a obtener</param>
        /// <returns>Inscripcion</returns>
        public InscripcionCandidato ObtenerInscripcionOfertaPorId(int idInscripcion)
        {
            return unidadTrabajo.InscripcionesCandidato.Primer(p => p.InscripcionId == idInscripcion);
        }

        /// <summary>
        /// Listar las ofertas en la que esta inscrito un candidato
        /// </summary>
        /// <param name="idCandidato">id del candidato</param>
        /// <param name="inicioPagina">Indica la página desde la que se quiere recoger las ofertas </param>
        /// <param name="NumeroResultados">Número de ofertas que quiero que trate la consulta</param>
        /// <returns>Lista de ofertas</returns>
        public List<DatosOfertaTrabajo> ListarOfertasInscritas(int idCandidato, int? inicioPagina = null, int? NumeroResultados = null)
        {
            List<DatosOfertaTrabajo> ofertasCandidato = new List<DatosOfertaTrabajo>();

            // SelectMany yields one row per offer and inscription pair. Each result therefore
            // carries the candidate's own inscription, with its state, alongside the offer,
            // company, province and country.
            var queryOfertas = unidadTrabajo.OfertasTrabajo.Query().
                    Include(p => p.InscripcionesCandidatos).
                    Include(p => p.Pais).
                    Include(p => p.Provincia).
                    SelectMany(o => o.InscripcionesCandidatos,
                                (o, i) => new { o, i }).
                    Where(h => h.i.UsuarioId == idCandidato).
                    Select(p => new DatosOfertaTrabajo
                    {
                        Oferta = p.o,
                        Empresa = p.o.Empresa,
                        Provincia = p.o.Provincia,
                        Pais = p.o.Pais,
                        InscripcionCandidato = p.i
                    }).AsEnumerable();

            // Paging runs in memory after all matching rows are loaded, with a zero-based page:
            // page 1 of size 10 skips 10. No ordering is applied, so pages follow the order in
            // which the rows come back.
            if (inicioPagina.HasValue && NumeroResultados.HasValue)
            {
                int paginaDesde = inicioPagina.Value * NumeroResultados.Value;
                ofertasCandidato = queryOfertas.Skip(paginaDesde).Take(NumeroResultados.Value).ToList();
            }
            else
            {
                ofertasCandidato = queryOfertas.ToList();
            }

            return ofertasCandidato;
        }

        #endregion
        #endregion

        #region Test para ofertas

        /// <summary>
        /// Graba respuesta de test de ofertas
        /// </summary>
        /// <param name="respuestasTest">lista de las respuestas de un test</param>
        public void ResponderTestOferta(List<RespuestaTestOferta> respuestasTest)
        {
            // Each answer is only added to the repository; this method does not save. An empty
            // list adds nothing.
            foreach (RespuestaTestOferta respuesta in respuestasTest)
            {
                unidadTrabajo.RespuestasTestOfertas.Anyadir(respuesta);
            }
        }

        #endregion

        /// <summary>
        /// Obtiene la hoja de vida completa con respecto a un candidato
        /// </summary>
        /// <param name="idCandidato">id del candidato</param>
        /// <returns>Candidato con su vida laboral completa</returns>
        public Candidato ObtenerCVCompleto(int idCandidato)
        {
            // Lazy loading is switched off for this read. The caller's setting is kept in
            // cargaDiferida and put back afterwards, since the context is shared with the other
            // services.
            bool cargaDiferida = unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled;
            unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false;

            // Eager-loads every part of the CV in one query. FirstOrDefault returns null for an
            // unknown id.
            Candidato candidato = query.Include(p => p.Certificados).
                    Include(p => p.Conocimientos).
                    Include(p => p.Estudios).
                    Include(p => p.ExperienciasLaborales).
                    Include(p => p.InscripcionesOfertas).
                    Include(p => p.Provincia).
                    Include(p => p.Pais).
                    Include(p => p.RespuestasTestsOfertas).
                    Where(m => m.UsuarioId == idCandidato).FirstOrDefault();

            unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = cargaDiferida;
            return candidato;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the unit of work received in the constructor.
        /// </summary>
        public void Dispose()
        {
            unidadTrabajo.Dispose();
        }

        #endregion
    }
}
