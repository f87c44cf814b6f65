/*
 * Builds the Entity Framework context for the job portal and a factory that creates it from a
 * configured connection string. When a context is constructed and its database does not yet exist,
 * the constructor creates the database. It then seeds countries with their provinces and offer
 * categories with their subcategories from an XML file, saving them together. OnModelCreating
 * registers the mapping classes that shape the tables.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Contexto
{
    public class ContextoDA : DbContext
    {
        public DbSet<Usuario> Usuarios { get; set; }
        public DbSet<ExperienciaLaboral> ExperienciasLaboralesCandidatos { get; set; }
        public DbSet<Estudio> EstudiosCandidatos { get; set; }
        public DbSet<Conocimiento> ConocimientosCandidatos { get; set; }
        public DbSet<CertificadoCandidato> CertificadosCandidatos { get; set; }
        public DbSet<OfertaTrabajo> OfertasTrabajo { get; set; }
        public DbSet<CategoriaOferta> CategoriasOfertas { get; set; }
        public DbSet<SubcategoriaOferta> SubcategoriasOfertas { get; set; }
        public DbSet<InscripcionCandidato> InscripcionesCandidatosOfertas { get; set; }
        public DbSet<TestOferta> TestsOfertas { get; set; }
        public DbSet<PreguntaTestOferta> PreguntasTestOferta { get; set; }
        public DbSet<RespuestaTestOferta> RespuestasTestOferta { get; set; }
        public DbSet<Provincia> Provincias { get; set; }
        public DbSet<Pais> Paises { get; set; }

        /// <summary>
        /// Runs for every new context, but seeding happens only when CreateIfNotExists returns
        /// true, meaning this call created the database.
        /// </summary>
        public ContextoDA(string cadenaConexion)
            : base(cadenaConexion)
        {
            if (Database.CreateIfNotExists())
            {
                // If the key is missing or the file is absent, the new database keeps empty
                // country and category tables and no error is raised.
                string pathDatosIniBD = ConfigurationManager.AppSettings["pathDatosIniBD"];
                if (File.Exists(pathDatosIniBD))
                {
                    XDocument doc = XDocument.Load(pathDatosIniBD);
                    List<XElement> paises = doc.Descendants("pais").ToList();
                    List<XElement> categorias = doc.Descendants("categoria").ToList();
                    Pais pais;

                    foreach (var p in paises)
                    {
                        // A pais element lacking the c attribute or a texto child throws here, so
                        // nothing from the seed is saved.
                        pais = new Pais { Codigo = p.Attribute("c").Value, Texto = p.Element("texto").Value };
                        foreach (var provNode in p.Descendants("provincias").Descendants("provincia"))
                        {
                            // Province texts are not filtered: a country with three provincia
                            // nodes, one of them empty, gives one Pais and three linked provinces.
                            Provincia prov = new Provincia { Texto = provNode.Value };

                            pais.Provincias.Add(prov);
                        }

                        Paises.Add(pais);
                    }

                    CategoriaOferta categoria;
                    SubcategoriaOferta subCategoria;

                    foreach (var c in categorias)
                    {
                        categoria = new CategoriaOferta {Titulo = c.Element("texto").Value};

                        foreach(var subCatNode in c.Descendants("subcategorias").Descendants("subcategoria"))
                        {
                            // Empty subcategories are skipped: nodes A, an empty one and B yield
                            // two subcategories for this category.
                            if(!String.IsNullOrEmpty(subCatNode.Value))
                            {
                                subCategoria = new SubcategoriaOferta{Titulo = subCatNode.Value};
                                categoria.Subcategorias.Add(subCategoria);
                            }
                        }

                        CategoriasOfertas.Add(categoria);
                    }

                    // Every seeded row is inserted in this one call, so a failure here leaves the
                    // freshly created database without seed data.
                    SaveChanges();
                }
            }
        }

        /// <summary>
        /// Entity Framework builds and caches the model once per context type. The Candidato,
        /// Empresa and Administrador configurations and the DatosPersonales complex type have no
        /// DbSet, and they are applied because they are added here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            //Configuraciones para Usuarios
            modelBuilder.Configurations.Add(new UsuariosConfigMapeo());
            modelBuilder.Configurations.Add(new CandidatosConfigMapeo());
            modelBuilder.Configurations.Add(new EmpresaConfigMapeo());
            modelBuilder.Configurations.Add(new AdministradorConfigMapeo());
            modelBuilder.Configurations.Add(new DatosPersonalesConfigMapeo());

            //Configuraciones para Categorias y Subcategorias de Oferta
            modelBuilder.Configurations.Add(new CategoriasOfertaConfigMapeo());
            modelBuilder.Configurations.Add(new SubcategoriasOfertaConfigMapeo());
            
            //Conf para Curriculum de los candidatos
            modelBuilder.Configurations.Add(new ExperienciasLaboralesCandidatosConfigMapeo());
            modelBuilder.Configurations.Add(new EstudiosConfigMapeo());
            modelBuilder.Configurations.Add(new ConocimientosConfigMapeo());
            modelBuilder.Configurations.Add(new ConocimientosIdiomaConfigMapeo());
            modelBuilder.Configurations.Add(new ConocimientosGeneralConfigMapeo());

            //Ofertas
            modelBuilder.Configurations.Add(new OfertasTrabajoConfigMapeo());

            //Tests de las ofertas
            modelBuilder.Configurations.Add(new TestOfertasConfigMapeo());
            modelBuilder.Configurations.Add(new PreguntaTestOfertaConfigMapeo());
            modelBuilder.Configurations.Add(new RespuestasTestOfertaConfigMapeo());

            //Certificados del candidato
            modelBuilder.Configurations.Add(new CertificadosCandidatoConfigMapeo());

            //Inscripciones de los candidatos en las ofertas
            modelBuilder.Configurations.Add(new InscripcionesCandidatoConfigMapeo());

            //Paises y Provincias
            modelBuilder.Configurations.Add(new PaisConfigMapeo());
            modelBuilder.Configurations.Add(new ProvinciaConfigMapeo());
        }
    }

    /// <summary>
    /// Implements the Entity Framework factory interface so tooling can create ContextoDA, which
    /// has no parameterless constructor.
    /// </summary>
    public class CustomDBContext : IDbContextFactory<ContextoDA>
    {
        private string cadenaConexion;

        public CustomDBContext()
        {
            // A missing SYSADEXPortalEmpleoConexion entry throws when the factory is built, before
            // any context exists.
            cadenaConexion = ConfigurationManager.ConnectionStrings["SYSADEXPortalEmpleoConexion"].ConnectionString;
        }

        public ContextoDA Create()
        {
            // Each call gives a new context, so each repeats the database existence check.
            return new ContextoDA(cadenaConexion);
        }
    }
}
