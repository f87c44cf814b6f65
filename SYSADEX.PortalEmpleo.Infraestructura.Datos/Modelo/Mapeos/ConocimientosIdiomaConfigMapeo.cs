using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de conocimientos idioma, que hereda de la clase abstracta conocimiento
    /// </summary>
    public class ConocimientosIdiomaConfigMapeo : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Idioma>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConocimientosIdiomaConfigMapeo()
            : base()
        {
            //Constraints
            Property(p => p.NivelEscrito).HasColumnName("CON_NIVELESCRITO");
            // Idioma rows are the ones with CON_TIPO "I" in the shared table. The three
            // language-level columns are filled only on those rows.
            Property(p => p.NivelHablado).HasColumnName("CON_NIVELHABLADO");
            Property(p => p.NivelLeido).HasColumnName("CON_NIVELLEIDO");

            //Configuración de la herencia (misma tabla)
            Map(p => p.Requires("CON_TIPO").HasValue("I").HasMaxLength(1));
        }
    }
}
