/*
 * Maps a candidate's answer to a test question onto TB_TEST_OFERTAS_RESPUESTAS. Each answer has
 * two required parents, the candidate (TOR_USUARIOID) and the question (TOR_PREGUNTAID), and
 * deletes don't cascade from either one.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de las respuestas de los tests de las ofertas
    /// </summary>
    public class RespuestasTestOfertaConfigMapeo : EntityTypeConfiguration<RespuestaTestOferta>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RespuestasTestOfertaConfigMapeo()
            : base()
        {
            ToTable("TB_TEST_OFERTAS_RESPUESTAS");
            HasKey(p => p.RespuestaTestOfertaId);

            Property(p => p.RespuestaTestOfertaId).HasColumnName("TOR_ID");
            Property(p => p.PreguntaTestOfertaId).HasColumnName("TOR_PREGUNTAID");
            Property(p => p.UsuarioId).HasColumnName("TOR_USUARIOID");
            Property(p => p.Texto).HasColumnName("TOR_TEXTO").HasMaxLength(500);

            // Neither relationship cascades, so a candidate or a question that has answers can't
            // be deleted until its answers are removed. Since deleting a test cascades to its
            // questions, this also blocks deleting a test whose questions have answers.
            HasRequired(p => p.Candidato)
                .WithMany(p => p.RespuestasTestsOfertas)
                .HasForeignKey(p => p.UsuarioId)
                .WillCascadeOnDelete(false);

            HasRequired(p => p.PreguntaTestOferta)
                .WithMany(p => p.RespuestasPregunta)
                .HasForeignKey(p => p.PreguntaTestOfertaId)
                .WillCascadeOnDelete(false);
        }
    }
}
