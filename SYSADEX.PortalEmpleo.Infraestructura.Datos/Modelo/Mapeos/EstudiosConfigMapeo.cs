/*
 * Maps the Estudio entity to the TB_ESTUDIOS table for Entity Framework, naming each column and
 * capping string lengths. It also ties each study to its candidate through UsuarioId.
 */
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;


namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class EstudiosConfigMapeo : EntityTypeConfiguration<Estudio>
    {
        public EstudiosConfigMapeo()
        {
            //Nombre de la Tabla
            this.ToTable("TB_ESTUDIOS");
            //Asigna clave primaria
            this.HasKey(p => p.EstudioId);

            // The database assigns EST_ID on insert, so new studies need no key set beforehand.
            this.Property(p => p.EstudioId)
                    .HasColumnName("EST_ID")
                    .HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);

            // HasMaxLength sizes the column, and Entity Framework rejects longer values when
            // SaveChanges validates them.
            this.Property(p => p.Centro)
                    .HasColumnName("EST_CENTROESTUDIO")
                    .HasMaxLength(80);

            this.Property(p => p.Descripcion)
                .HasColumnName("EST_DESCRIPCION")
                .HasMaxLength(200);

            this.Property(p => p.FechaFin)
                .HasColumnName("EST_FECHAFIN");

            
            this.Property(p => p.FechaInicio)
                .HasColumnName("EST_FECHAINI");


            this.Property(p => p.Titulo)
                .HasColumnName("EST_TITULO")
                .HasMaxLength(80);

            this.Property(p => p.UsuarioId)
                .HasColumnName("EST_USUARIOID");

            // Every study needs a candidate. With cascade delete off, deleting a candidate who
            // still has studies fails rather than removing those studies.
            this.HasRequired(p => p.Candidato)
                .WithMany(p => p.Estudios)
                .HasForeignKey(p => p.UsuarioId).WillCascadeOnDelete(false);
        }
    }
}
