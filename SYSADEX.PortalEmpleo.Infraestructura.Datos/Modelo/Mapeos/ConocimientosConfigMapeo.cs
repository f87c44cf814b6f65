/*
 * Maps the knowledge entity to TB_CONOCIMIENTOS. The General and Idioma subtypes are stored in the
 * same table, and their own mappings tell them apart through the one-character CON_TIPO column
 * ('O' or 'I').
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de conocimientos con la tabla
    /// </summary>
    public class ConocimientosConfigMapeo : EntityTypeConfiguration<Conocimiento>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConocimientosConfigMapeo()
            : base()
        {
            ToTable("TB_CONOCIMIENTOS");
            HasKey(p => p.ConocimientoId);

            //Constraint
            Property(p => p.ConocimientoId).HasColumnName("CON_ID").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Max lengths set the column sizes, and Entity Framework validation checks them on
            // save, throwing if a value is longer.
            Property(p => p.Descripcion).HasColumnName("CON_DESCRIPCION").HasMaxLength(100);
            Property(p => p.Texto).HasColumnName("CON_TEXTO").HasMaxLength(1000);
            Property(p => p.UltimaActualizacion).HasColumnName("CON_ULTIMAACTUALIZACION");
            // This is the foreign key of the required candidate relationship below. Because
            // cascade is off, a candidate that still has knowledge rows can't be deleted until
            // those rows are removed.
            Property(p => p.UsuarioId).HasColumnName("CON_USUARIOID");

            //Configuracion de la relación
            this.HasRequired(p => p.Candidato)
                .WithMany(p => p.Conocimientos)
                .HasForeignKey(p => p.UsuarioId)
                .WillCascadeOnDelete(false);


        }
    }
}
