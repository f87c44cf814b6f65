/*
 * Maps test questions to TB_TEST_OFERTAS_PREGUNTAS. Each question belongs to one required test
 * through TOP_TESTID and is removed along with it.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de las preguntas de los tests de las ofertas
    /// </summary>
    public class PreguntaTestOfertaConfigMapeo : EntityTypeConfiguration<PreguntaTestOferta>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PreguntaTestOfertaConfigMapeo()
            : base()
        {
            ToTable("TB_TEST_OFERTAS_PREGUNTAS");
            HasKey(p => p.PreguntaTestOfertaId);

            Property(p => p.PreguntaTestOfertaId).HasColumnName("TOP_ID");
            Property(p => p.TestOfertaId).HasColumnName("TOP_TESTID");
            Property(p => p.Texto).HasColumnName("TOP_TEXTO").HasMaxLength(200);

            // With cascade on, deleting a test also deletes its question rows in the database.
            HasRequired(p => p.TestOferta)
                .WithMany(p => p.PreguntasTestOferta)
                .HasForeignKey(p => p.TestOfertaId)
                .WillCascadeOnDelete(true);
        }
    }
}
