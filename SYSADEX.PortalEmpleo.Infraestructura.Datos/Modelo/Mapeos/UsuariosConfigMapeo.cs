/*
 * Maps Usuario to the TB_USUARIOS table, naming each column with a USU_ prefix. USU_ID is an
 * identity key generated by the database, and each user links optionally to one Provincia and one
 * Pais.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class UsuariosConfigMapeo : EntityTypeConfiguration<Usuario>
    {
        public UsuariosConfigMapeo()
        {
            ToTable("TB_USUARIOS");

            HasKey(p => p.UsuarioId);

            // Identity means the value is assigned on insert, so a new Usuario gets its id only
            // after SaveChanges.
            Property(p => p.UsuarioId)
                    .HasColumnName("USU_ID")
                    .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(p => p.NombreUsuario)
                    .HasColumnName("USU_NOMBREUSUARIO")
                    .HasMaxLength(60);

            Property(p => p.Clave)
                    .HasColumnName("USU_CLAVE")
                    .HasMaxLength(50);

            Property(p => p.Email)
                    .HasColumnName("USU_EMAIL")
                    .HasMaxLength(200);

            Property(p => p.FechaAlta)
                    .HasColumnName("USU_FECHAALTA");

            Property(p => p.EstaActivo)
                    .HasColumnName("USU_ACTIVO");

            Property(p => p.ProvinciaId)
                    .HasColumnName("USU_PROVINCIAID");

            Property(p => p.PaisId)
                    .HasColumnName("USU_PAISID");

            // HasOptional makes both links nullable, so a user may have no province or country,
            // and each Provincia or Pais exposes its users through Usuarios.
            HasOptional(p => p.Provincia)
                .WithMany(p => p.Usuarios)
                .HasForeignKey(m => m.ProvinciaId);

            HasOptional(p => p.Pais)
                .WithMany(p => p.Usuarios)
                .HasForeignKey(m => m.PaisId);
        }
    }
}
