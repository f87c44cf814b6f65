/*
 * Maps Administrador by the USU_TIPO discriminator: Entity Framework treats a row as an
 * Administrador only when that one-character column holds TipoUsuario.Admin.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class AdministradorConfigMapeo : EntityTypeConfiguration<Administrador>
    {
        public AdministradorConfigMapeo()
        {
            Map(m => m.Requires("USU_TIPO").HasValue(TipoUsuario.Admin).HasMaxLength(1));
        }
    }
}
