/*
 * Unit of work over one ContextoDA, built from a connection string and owned by this object. Each
 * repository property creates its RepositorioBase on first access and reuses it afterwards. Every
 * repository gets the same context, so additions, updates and deletions staged through any of them
 * are written together by one SaveChanges in GrabarCambios. Dispose releases the context, after
 * which none of the repositories can be used. Entities without a repository here, such as test
 * questions, are reached through navigation properties or through ContextoDA.
 */
using System;
using System.Data.Entity;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Interfaces;
using SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Contexto;
using SYSADEX.PortalEmpleo.Infraestructura.Datos.Repositorios;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos
{
    public class UnidadTrabajo : IDisposable
    {
        #region Variables

        /// <summary>
        /// The single context that every repository below shares. It is created in the constructor
        /// and released in Dispose.
        /// </summary>
        private ContextoDA contexto;
        /// <summary>
        /// Each field stays null until its property is first read, so repositories nobody uses are
        /// never created.
        /// </summary>
        private RepositorioBase<Usuario> usuarios;
        private RepositorioBase<ExperienciaLaboral> experienciasLaboralesCandidatos;
        private RepositorioBase<Estudio> estudiosCandidatos;
        private RepositorioBase<CategoriaOferta> categoriasOfertas;
        /// <summary>
        /// Typed on the base knowledge entity, so queries through it return both General and Idioma
        /// rows from the shared table.
        /// </summary>
        private RepositorioBase<Conocimiento> conocimientosCandidatos;
        private RepositorioBase<CertificadoCandidato> certificadosCandidatos;
        private RepositorioBase<OfertaTrabajo> ofertasTrabajo;
        private RepositorioBase<SubcategoriaOferta> subcategoriasOfertas;
        private RepositorioBase<InscripcionCandidato> inscripcionesCandidatosOfertas;
        private RepositorioBase<TestOferta> testsOfertas;
        private RepositorioBase<RespuestaTestOferta> respuestasTestOfertas;
        private RepositorioBase<Provincia> provincias;
        private RepositorioBase<Pais> paises;

        #endregion

        #region Repositorios

        /// <summary>
        /// Repositorio de provincias
        /// </summary>
        public RepositorioBase<Provincia> Provincias
        {
            get
            {
                // Lazy creation: the first access builds the repository on the shared context, and
                // later accesses return that same instance.
                if (provincias == null)
                {
                    provincias = new RepositorioBase<Provincia>(contexto);
                }

                return provincias;
            }
        }

        /// <summary>
        /// Repositorio de paises
        /// </summary>
        public RepositorioBase<Pais> Paises
        {
            get
            {
                if (paises == null)
                {
                    paises = new RepositorioBase<Pais>(contexto);
                }

                return paises;
            }
        }

        /// <summary>
        /// Repositorio de usuarios
        /// </summary>
        public RepositorioBase<Usuario> Usuarios
        {
            get
            {
                // The same lazy pattern applies here. Because the context is shared, an entity
                // loaded through Usuarios can be updated through any repository and saved by
                // GrabarCambios.
                if (usuarios == null)
                {
                    usuarios = new RepositorioBase<Usuario>(contexto);
                }

                return usuarios;
            }
        }

        /// <summary>
        /// Repositorio de categorias ofertas
        /// </summary>
        public RepositorioBase<CategoriaOferta> CategoriasOfertas
        {
            get
            {
                if (categoriasOfertas == null)
                {
                    categoriasOfertas = new RepositorioBase<CategoriaOferta>(contexto);
                }

                return categoriasOfertas;
            }
        }

        /// <summary>
        /// Repositorio de experiencias laborales de candidatos
        /// </summary>
        public RepositorioBase<ExperienciaLaboral> ExperienciasLaboralesCandidatos
        {
            get
            {
                if (experienciasLaboralesCandidatos == null)
                {
                    experienciasLaboralesCandidatos = new RepositorioBase<ExperienciaLaboral>(contexto);
                }

                return experienciasLaboralesCandidatos;
            }
        }

        /// <summary>
        /// Repositorio de estudios de candidatos
        /// </summary>
        public RepositorioBase<Estudio> EstudiosCandidatos
        {
            get
            {
                if (estudiosCandidatos == null)
                {
                    estudiosCandidatos = new RepositorioBase<Estudio>(contexto);
                }

                return estudiosCandidatos;
            }
        }

        /// <summary>
        /// Repositorio de conocimientos de candidatos
        /// </summary>
        public RepositorioBase<Conocimiento> ConocimientosCandidatos
        {
            get
            {
                // Deleting a knowledge row here and a candidate in the same save is needed, since
                // the mapping doesn't cascade from candidate to knowledge.
                if (conocimientosCandidatos == null)
                {
                    conocimientosCandidatos = new RepositorioBase<Conocimiento>(contexto);
                }

                return conocimientosCandidatos;
            }
        }

        /// <summary>
        /// Repositorio de certificados de candidatos
        /// </summary>
        public RepositorioBase<CertificadoCandidato> CertificadosCandidatos
        {
            get
            {
                if (certificadosCandidatos == null)
                {
                    certificadosCandidatos = new RepositorioBase<CertificadoCandidato>(contexto);
                }

                return certificadosCandidatos;
            }
        }

        /// <summary>
        /// Repositorio de ofertas de trabajo
        /// </summary>
        public RepositorioBase<OfertaTrabajo> OfertasTrabajo
        {
            get
            {
                if (ofertasTrabajo == null)
                {
                    ofertasTrabajo = new RepositorioBase<OfertaTrabajo>(contexto);
                }

                return ofertasTrabajo;
            }
        }

        /// <summary>
        /// Repositorio de subcategorias de las categorias ofertas
        /// </summary>
        public RepositorioBase<SubcategoriaOferta> SubcategoriasOfertas
        {
            get
            {
                if (subcategoriasOfertas == null)
                {
                    subcategoriasOfertas = new RepositorioBase<SubcategoriaOferta>(contexto);
                }

                return subcategoriasOfertas;
            }
        }

        /// <summary>
        /// Repositorio de candidatos que se han inscrito en ofertas
        /// </summary>
        public RepositorioBase<InscripcionCandidato> InscripcionesCandidato
        {
            get
            {
                if (inscripcionesCandidatosOfertas == null)
                {
                    inscripcionesCandidatosOfertas = new RepositorioBase<InscripcionCandidato>(contexto);
                }

                return inscripcionesCandidatosOfertas;
            }
        }

        /// <summary>
        /// Repositorio de tests asociadas a las ofertas
        /// </summary>
        public RepositorioBase<TestOferta> TestsOfertas 
        {
            get
            {
                // Deleting a test through this repository cascades to its questions in the
                // database, but it fails if those questions already have answers.
                if (testsOfertas == null)
                {
                    testsOfertas = new RepositorioBase<TestOferta>(contexto);
                }

                return testsOfertas;
            }
        }

        /// <summary>
        /// Repositorio de respuestas a las preguntas de los tests
        /// </summary>
        public RepositorioBase<RespuestaTestOferta> RespuestasTestOfertas
        {
            get
            {
                if (respuestasTestOfertas == null)
                {
                    // Answers don't cascade from their candidate or question, so remove them
                    // through this repository before deleting either parent.
                    respuestasTestOfertas = new RepositorioBase<RespuestaTestOferta>(contexto);
                }

                return respuestasTestOfertas;
            }
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Contexto de acceso a los datos
        /// </summary>
        public ContextoDA ContextoDA
        {
            // This exposes the same context the repositories use, for sets that have no repository
            // here. Changes made through it are saved by GrabarCambios as well.
            get { return contexto; }
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Graba los cambios realizados en el contexto
        /// </summary>
        public void GrabarCambios()
        {
            // One SaveChanges writes every staged change from all repositories together. Calling
            // GuardarCambios on any repository has the same effect, because they share this
            // context.
            contexto.SaveChanges();
        }

        #endregion

        #region Constructores

        /// <summary>
        /// Constructor
        /// </summary>
        public UnidadTrabajo(string cadenaConexion)
        {
            // The unit of work creates and owns the context, so callers should dispose this object
            // when done, for example with a using block.
            contexto = new ContextoDA(cadenaConexion);
        }

        #endregion

        public void Dispose()
        {
            // After this, the repositories still hold the disposed context, and any call through
            // them fails.
            contexto.Dispose();
        }
    }
}
