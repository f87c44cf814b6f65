/*
 * Maps the work experience entity to TB_EXPERIENCIAS_LABORALES with a database-generated key. Each
 * experience is tied to one required candidate through EXP_USUARIO_ID, and the candidate exposes
 * them as its ExperienciasLaborales collection.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de las experiencias laborales de los candidatos con la tabla
    /// </summary>
    public class ExperienciasLaboralesCandidatosConfigMapeo : EntityTypeConfiguration<ExperienciaLaboral>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExperienciasLaboralesCandidatosConfigMapeo()
            : base()
        {
            ToTable("TB_EXPERIENCIAS_LABORALES");
            // EXP_ID is filled by the database on insert, so a new entity keeps its default key
            // until SaveChanges.
            HasKey(p => p.ExperienciaLaboralId);

            //Constraint
            Property(p => p.ExperienciaLaboralId).HasColumnName("EXP_ID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(p => p.DescripcionPuesto).HasColumnName("EXP_DESCRIPCION").HasMaxLength(200);
            Property(p => p.Empresa).HasColumnName("EXP_EMPRESA").HasMaxLength(60);
            Property(p => p.FechaFin).HasColumnName("EXP_FECHAFIN");
            Property(p => p.FechaInicio).HasColumnName("EXP_FECHAINI");
            Property(p => p.Recomendacion).HasColumnName("EXP_RECOMENDACION").HasMaxLength(80);
            // This foreign key drives the required candidate relationship. Cascade delete isn't
            // set here, so whatever convention the context applies decides it.
            Property(p => p.UsuarioId).HasColumnName("EXP_USUARIO_ID");

            //Configuracion de la relación
            HasRequired(p => p.Candidato)
                .WithMany(p => p.ExperienciasLaborales)
                .HasForeignKey(p => p.UsuarioId);
        }
    }
}
