/*
 * Maps Empresa onto USU_-prefixed columns. Rows whose one-character USU_TIPO holds
 * TipoUsuario.Empresa load as companies, and each company field gets its own column name and
 * length cap.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class EmpresaConfigMapeo : EntityTypeConfiguration<Empresa>
    {
        public EmpresaConfigMapeo()
        {
            Property(p => p.CifEmpresa)
                .HasColumnName("USU_CIFEMPRESA")
                .HasMaxLength(50);

            Property(p => p.Nombre)
                .HasColumnName("USU_NOMBREEMPRESA")
                .HasMaxLength(100);

            // The description allows up to 1000 characters, the longest limit among these columns.
            Property(p => p.Descripcion)
                .HasColumnName("USU_DESCEMPRESA")
                .HasMaxLength(1000);

            Property(p => p.PathLogoEmpresa)
                .HasColumnName("USU_PATHLOGOEMPRESA")
                .HasMaxLength(200);

            Property(p => p.PersonaContacto)
                .HasColumnName("USU_PERSONACONTACTOEMPRESA")
                .HasMaxLength(100);

            // The company phone is capped at 100 characters, wider than the 20 allowed for
            // personal phones in DatosPersonales.
            Property(p => p.TelefonoEmpresa)
                .HasColumnName("USU_TELEFONOEMPRESA")
                .HasMaxLength(100);

            Map(m => m.Requires("USU_TIPO").HasValue(TipoUsuario.Empresa).HasMaxLength(1));
        }
    }
}
