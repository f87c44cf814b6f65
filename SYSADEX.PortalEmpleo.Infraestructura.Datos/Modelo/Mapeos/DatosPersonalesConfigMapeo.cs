/*
 * Sets length limits for the DatosPersonales complex type, whose properties are stored as columns
 * of the entity that contains it rather than in a table of their own. No column names are set, so
 * Entity Framework's naming conventions decide them.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class DatosPersonalesConfigMapeo : ComplexTypeConfiguration<DatosPersonales>
    {
        public DatosPersonalesConfigMapeo()
        {
            Property(p => p.CodigoPostal)
                .HasMaxLength(10);

            Property(p => p.Apellidos)
                .HasMaxLength(80);

            Property(p => p.Direccion)
                .HasMaxLength(100);

            Property(p => p.Email)
                .HasMaxLength(60);

            // Listed with no settings, so the date keeps its conventional mapping.
            Property(p => p.FechaNacimiento);

            Property(p => p.Nif)
                .HasMaxLength(60);

            Property(p => p.Nombre)
                .HasMaxLength(60);

            Property(p => p.Poblacion)
                .HasMaxLength(60);

            Property(p => p.RutaImagenFoto)
                .HasMaxLength(80);

            Property(p => p.TelefonoFijo)
                .HasMaxLength(20);

            Property(p => p.TelefonoMovil)
                .HasMaxLength(20);
        }
    }
}
