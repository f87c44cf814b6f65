/*
 * Seeds a job-portal database through the domain services, as a console run rather than an
 * automated test. Main reads the connection string, builds one Program instance and calls its
 * helpers in turn: it creates companies with their offers, creates a candidate, adds a language
 * entry and registers an inscription. Each helper opens its own UnidadTrabajo from the stored
 * connection string, wraps it in a disposable service, queues changes and calls GuardarCambios
 * before leaving. Each step is therefore saved before the next one starts.
 */
using System;
using System.Collections.Generic;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Utiles;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using System.Configuration;

namespace SYSADEX.PortalEmpleo.Dominio.Test
{
    /// <summary>
    /// Holds the connection string and runs each seeding step as its own unit of work, so the steps
    /// do not depend on one another in memory.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The helpers below declare local service variables with the same names inside their using
        /// blocks, and those locals are the ones they use.
        /// </summary>
        private CandidatoServicio candidatoServicio;
        private EmpresaServicio empresaServicio;
        private AdministradorServicio administradorServicio;
        private OfertasServicio ofertasServicio;
        /// <summary>
        /// Each helper replaces this with a new UnidadTrabajo, so no unit of work carries over from
        /// one helper call to the next.
        /// </summary>
        private UnidadTrabajo unidadTrabajo;
        /// <summary>
        /// The empty initial value is always replaced by the constructor before any helper runs.
        /// </summary>
        private string cadenaConexion = "";

        /// <summary>
        /// The helpers need this string to build their units of work, so it is supplied once at
        /// construction.
        /// </summary>
        public Program(string cadenaConexion)
        {
            this.cadenaConexion = cadenaConexion;
        }

        static void Main(string[] args)
        {
            // If the config file has no entry named "connection", the indexer returns null and
            // reading ConnectionString throws before any data is written.
            string cadenaConexion = ConfigurationManager.ConnectionStrings["connection"].ConnectionString;

            // The instance keeps only the connection string; each helper call below opens its own
            // connection work.
            Program prueba = new Program(cadenaConexion);
            // Companies and their offers are saved first, then the candidate, so rows created by
            // earlier steps are already committed when later steps run.
            prueba.CreaEmpresa();
            prueba.CreaUsuarioCandidato();

            // This Idioma sets only UsuarioId and Texto; its other fields keep their defaults.
            Idioma idioma = new Idioma();
            // The user id is a fixed number, not read back from the candidate created just above.
            idioma.UsuarioId = 2;
            idioma.Texto = "Clases de alemán";
            // Idioma is passed where a Conocimiento is expected, so the same helper can take any
            // kind of knowledge entry.
            prueba.AgregaConocimientoCandidato(idioma);


            // The inscription links a user and an offer only by fixed ids. The result depends on
            // which rows hold those keys in the target database.
            InscripcionCandidato inscripcion = new InscripcionCandidato();
            inscripcion.UsuarioId = 2;
            inscripcion.OfertaTrabajoId = 5;

            prueba.InscripcionOferta(inscripcion);
        }

        /// <summary>
        /// Builds reference data: one country with its provinces and two offer categories with
        /// their subcategories, all saved by the single GuardarCambios at the end.
        /// </summary>
        public void CreaDatosTablasMaestras()
        {
            // A fresh unit of work for this run; the service disposes at the end of the using
            // block even if saving throws.
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            using (AdministradorServicio administradorServicio = new AdministradorServicio(unidadTrabajo))
            {
                // Provinces are nested in the country's list, so they are passed to the service
                // together with their parent rather than added one by one.
                Pais pais = new Pais()
                {
                    Texto = "ESPAÑA",
                    Codigo = "ES",
                    Provincias = new List<Provincia>()
                    {
                        new Provincia(){Texto= "Alicante"},
                        new Provincia(){Texto = "Barcelona"},
                        new Provincia(){Texto = "Islas Baleares"},
                        new Provincia(){Texto = "Madrid"}
                    }

                };
                // Only queues the country; nothing is written until GuardarCambios runs.
                administradorServicio.CrearNuevoPais(pais);

                CategoriaOferta categoria = new CategoriaOferta()
                {
                    Descripcion = "IT",
                    Subcategorias = new List<SubcategoriaOferta>()
                    {
                        new SubcategoriaOferta(){Titulo = "Desarrollador .NET"},
                        new SubcategoriaOferta(){Titulo = "Desarrollador JAVA"},
                        new SubcategoriaOferta(){Titulo = "Desarrollador PHP"}

                    }
                };
                // Each category is queued with its own subcategory list, in the same way as the
                // country above.
                administradorServicio.CrearNuevaCategoriaOferta(categoria);

                CategoriaOferta categoria2 = new CategoriaOferta()
                {
                    Descripcion = "Gastronomía",
                    Subcategorias = new List<SubcategoriaOferta>()
                    {
                        new SubcategoriaOferta(){Titulo = "Cocinero"},
                        new SubcategoriaOferta(){Titulo = "Ayudante de cocina"},
                        new SubcategoriaOferta(){Titulo = "Camarero"}

                    }
                };
                administradorServicio.CrearNuevaCategoriaOferta(categoria2);


                // One save writes the country and both categories together, after all of them have
                // been queued.
                administradorServicio.GuardarCambios();

            }
        }

        #region CANDIDATO
        /// <summary>
        /// Builds one Candidato with personal data, two knowledge entries, one study record and one
        /// work record, then saves it as a single unit.
        /// </summary>
        public void CreaUsuarioCandidato()
        {
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            using (CandidatoServicio candidatoServicio = new CandidatoServicio(unidadTrabajo))
            {
                // The Clave field gets the value Util.CalculaHashClave returns for the literal,
                // not the literal text itself.
                Candidato candidato = new Candidato()
                {
                    NombreUsuario = "Andy",
                    Email = "andres.molina@correo.example",
                    Clave = Util.CalculaHashClave("<clave>"),
                    CartaPresentacion = "Esto es un ejemplo de carta de presentación",
                    DatosPersonales = new DatosPersonales()
                    {
                        Nif = "00000000T",
                        Nombre = "Andres",
                        Apellidos = "Molina Ruiz",
                        Email = "usuario01@correo.example",
                        FechaNacimiento = new DateTime(1982,04,19),
                        Direccion = "Calle Ejemplo 1",
                        CodigoPostal = "00000",
                        Poblacion = "ciudad ejemplo",
                        RutaImagenFoto = @"c:\andres\documentos",
                        TelefonoFijo = "900000000",
                        TelefonoMovil = "600000000"
 
                    },
                    RutaFicheroCurriculum = @"c:\andres\Documentos"

                };
                // Conocimientos, Estudios and ExperienciasLaborales are not assigned in the
                // initializer, so these Add calls need Candidato to create them as non-null
                // collections.
                candidato.Conocimientos.Add(new Idioma()
                    {
                        Descripcion = "clases ingles",
                        NivelEscrito=5,
                        NivelLeido=8,
                        NivelHablado = 8,
                        Texto = "Clases de inglés en escuela oficial de idiomas"
                    });

                // Conocimientos holds an Idioma and a General side by side, so the list accepts
                // more than one kind of knowledge entry.
                candidato.Conocimientos.Add(new General()
                {
                    Descripcion = "clases de costura",
                    Texto = "Clases de costura",
                    NivelConocimiento = 10,
                    NivelExperiencia = 10
                });

                // Start and end dates are given in order, with FechaInicio before FechaFin.
                candidato.Estudios.Add(new Estudio()
                {
                    Descripcion = "Bachillerato",
                    FechaInicio = new DateTime(1995,05,10),
                    FechaFin = new DateTime(2000,05,10),
                    Centro = "San jose obrero",
                    Titulo ="BATO"
                });

                // Recomendacion is set to an empty string rather than left at its default.
                candidato.ExperienciasLaborales.Add(new ExperienciaLaboral()
                {
                    DescripcionPuesto = "Mozo de almacén",
                    Empresa = "Mercadona SA",
                    Recomendacion = "",                    
                    FechaInicio = new DateTime(2000,05,10),
                    FechaFin = new DateTime(2000,08,15)

                });
                // Anyadir only queues the candidate with its nested collections; GuardarCambios
                // then writes everything in one call.
                candidatoServicio.Anyadir(candidato);
                candidatoServicio.GuardarCambios();
            }


        }

        /// <summary>
        /// Adds one knowledge entry on its own, outside any Candidato object. The entry identifies
        /// its owner by its UsuarioId value.
        /// </summary>
        public void AgregaConocimientoCandidato(Conocimiento conocimiento)
        {
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            using (CandidatoServicio candidatoServicio = new CandidatoServicio(unidadTrabajo))
            {
                // The entry is passed as given; any owner check happens inside NuevoConocimiento,
                // not here.
                candidatoServicio.NuevoConocimiento(conocimiento);
                // Without this call the queued entry would be dropped when the service is disposed
                // at the end of the block.
                candidatoServicio.GuardarCambios();
            }

        }


        /// <summary>
        /// Records a candidate's sign-up for an offer. It uses the same open, queue, save and
        /// dispose pattern as the other helpers.
        /// </summary>
        public void InscripcionOferta(InscripcionCandidato inscripcion)
        {
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            using (CandidatoServicio candidatoServicio = new CandidatoServicio(unidadTrabajo))
            {
                // The inscription carries only the two ids set by the caller. Linking them to real
                // rows is left to the service and the store.
                candidatoServicio.NuevaInscripcionOferta(inscripcion);
                candidatoServicio.GuardarCambios();
            }

        }


        #endregion




        #region EMPRESA

        /// <summary>
        /// Creates two companies in one unit of work: the first with its offers listed inline, the
        /// second with one offer added after construction.
        /// </summary>
        public void CreaEmpresa()
        {            
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
            using (EmpresaServicio empresaServicio = new EmpresaServicio(unidadTrabajo))
            {
                // OfertasPublicadas uses a collection initializer without new, so the compiler
                // calls Add on the list Empresa already holds; that list must be non-null.
                Empresa empresa = new Empresa()
                {
                    CifEmpresa = "2222222222222",
                    Descripcion = "Norvalia",
                    PersonaContacto = "Andres molina",
                    OfertasPublicadas =
                    {
                        new OfertaTrabajo()
                        {
                            // In every offer here SueldoMin is below SueldoMax, and the values
                            // range from 10 to 15000 with different vacancy counts.
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 3,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "jardinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 1,
                            SueldoMin = 1200f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "Jardinero profesional",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                       new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 9,
                            SueldoMin = 10f,
                            SueldoMax = 100f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 1,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 10,
                            SueldoMin = 10000f,
                            SueldoMax = 15000f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 13,
                            SueldoMin = 10000f,
                            SueldoMax = 15000f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 3,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 3,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 3,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 3,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        },
                        new OfertaTrabajo()
                        {
                            Descripcion = "Puesto de cocinero",
                            LugarTrabajo = "Hotel Magaluf Park",
                            NumeroVacantes = 3,
                            SueldoMin = 1000f,
                            SueldoMax = 1500f,
                            RequisitosMinimos = "2 años de experiencia en ayudante de cocina",
                            RequisitosValorables = "carrera de gastronomía será valorada"
                        }

                    }
 
                };

                // Only queues the first company and its offers; the write happens at the shared
                // GuardarCambios below.
                empresaServicio.Anyadir(empresa);

                // The second company starts with whatever OfertasPublicadas list Empresa creates,
                // and gets its offer afterwards.
                Empresa empresa2 = new Empresa()
                {
                    CifEmpresa = "8212454545",
                    Descripcion = "UOC",
                    PersonaContacto = "Andres molina"
                };

                // No RequisitosValorables is set for this offer, so that field keeps its default.
                OfertaTrabajo oferta3 = new OfertaTrabajo()
                {
                    Descripcion = "profesor matemáticas",
                    LugarTrabajo = "barcelona",
                    NumeroVacantes = 3,
                    SueldoMin = 1000f,
                    SueldoMax = 1500f,
                    RequisitosMinimos = "titulación matemáticas"
                };
                
                // The offer must be in the list before Anyadir so that it is queued together with
                // its company.
                empresa2.OfertasPublicadas.Add(oferta3);
                empresaServicio.Anyadir(empresa2);
                // One save writes both companies and all their offers together.
                empresaServicio.GuardarCambios();


            }


        }

        #endregion


    }
}
