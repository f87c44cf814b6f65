/*
 * Rows whose one-character USU_TIPO column holds TipoUsuario.Candidato load as Candidato. Their CV
 * file path and cover letter go to USU_ columns capped at 200 and 500 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class CandidatosConfigMapeo : EntityTypeConfiguration<Candidato>
    {
        public CandidatosConfigMapeo()
        {
            Property(p => p.RutaFicheroCurriculum)
                .HasColumnName("USU_PATHCV")
                .HasMaxLength(200);

            Property(p => p.CartaPresentacion)
                .HasColumnName("USU_CARTAPRESENTACION")
                .HasMaxLength(500);

            Map(m => m.Requires("USU_TIPO").HasValue(TipoUsuario.Candidato).HasMaxLength(1));
        }
    }
}
