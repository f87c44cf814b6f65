using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de conocimientos generales, que hereda de la clase abstracta conocimiento
    /// </summary>
    public class ConocimientosGeneralConfigMapeo : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<General>
    {
        /// <summary>
        /// Consutructor
        /// </summary>
        public ConocimientosGeneralConfigMapeo()
            : base()
        {
            //Constraint
            Property(p => p.NivelConocimiento).HasColumnName("CON_NIVELCONOCIMIENTO");
            // General rows share one table with Idioma rows and are told apart by CON_TIPO "O".
            // The columns specific to one type stay empty on rows of the other type.
            Property(p => p.NivelExperiencia).HasColumnName("CON_NIVELEXPERIENCIA");

            //Configuracion de la herencia utilizando la misma tabla
            Map(p => p.Requires("CON_TIPO").HasValue("O").HasMaxLength(1));
        }
    }
}
