/*
 * Maps CertificadoCandidato onto TB_CERTIFICADOS for Entity Framework, storing each certificate's
 * file path and tying every row to its candidate.
 */
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class CertificadosCandidatoConfigMapeo : EntityTypeConfiguration<CertificadoCandidato>
    {
        public CertificadosCandidatoConfigMapeo()
        {
            // nombre de la tabla
            this.ToTable("TB_CERTIFICADOS");
            //Clave primaria
            this.HasKey(p => p.CertificadoCandidatoId);
            this.Property(p => p.UsuarioId)
                .HasColumnName("CER_USUARIOID");

            this.Property(p => p.PathCertificado)
                .HasColumnName("CER_PATHFICHERO")
                .HasMaxLength(200);
            // A certificate must have a candidate: UsuarioId is the foreign key, and certificates
            // appear in that candidate's Certificados collection.
            this.HasRequired(p => p.Candidato)
                .WithMany(p => p.Certificados)
                .HasForeignKey(p => p.UsuarioId);

        }
    }
}
