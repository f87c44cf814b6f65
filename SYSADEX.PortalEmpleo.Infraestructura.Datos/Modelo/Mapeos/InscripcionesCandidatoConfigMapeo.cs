/*
 * Maps the InscripcionCandidato entity onto table TB_INSCRIPCIONES_CANDIDATOS_OFERTAS with Entity
 * Framework 6 fluent configuration. Each property gets an INS_ column. Each row is tied to exactly
 * one job offer and one candidate.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class InscripcionesCandidatoConfigMapeo: EntityTypeConfiguration<InscripcionCandidato>
    {
        public InscripcionesCandidatoConfigMapeo()
        {
            ToTable("TB_INSCRIPCIONES_CANDIDATOS_OFERTAS");

            //clave principal
            HasKey(p => p.InscripcionId);

            // The database assigns INS_ID on insert, so the key set on a new entity is replaced by
            // the generated value once SaveChanges runs.
            Property(p => p.InscripcionId)
                .HasColumnName("INS_ID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(p => p.EstadoInscripcionOferta)
                .HasColumnName("INS_ESTADO");
            Property(p => p.FechaInscripcion)
                .HasColumnName("INS_FECHAINSCRIPCION");
            Property(p => p.OfertaTrabajoId)
                .HasColumnName("INS_OFERTAID");
            Property(p => p.UsuarioId)
                .HasColumnName("INS_USUARIOID");

            //configurar relaciones
            HasRequired(p => p.OfertaTrabajo)
                .WithMany(p => p.InscripcionesCandidatos)
                .HasForeignKey(p => p.OfertaTrabajoId);

            // Both links are required, and neither sets WillCascadeOnDelete, so delete behaviour
            // comes from the model's cascade conventions.
            HasRequired(p => p.Candidato)
                .WithMany(p => p.InscripcionesOfertas)
                .HasForeignKey(p => p.UsuarioId);
        }
    }
}
