/*
 * Maps the CategoriaOferta entity for Entity Framework onto table TB_CATEGORIAS_OFERTA, giving
 * each property a CAT_ column and capping text lengths. The constructor only records this setup,
 * which takes effect once the configuration is registered with the model.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class CategoriasOfertaConfigMapeo : EntityTypeConfiguration<CategoriaOferta>
    {
            public CategoriasOfertaConfigMapeo()
        {
            // nombre de la tabla
            this.ToTable("TB_CATEGORIAS_OFERTA");
            //Clave primaria
            this.HasKey(p => p.CategoriaOfertaId);
            // Identity means the database assigns CAT_ID on insert, and EF reads the new key back
            // after saving.
            this.Property(p => p.CategoriaOfertaId)
                .HasColumnName("CAT_ID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
                
                
            this.Property(p => p.Descripcion)
                .HasColumnName("CAT_DESC")
                .HasMaxLength(100);

            this.Property(p => p.EstaActiva)
                .HasColumnName("CAT_ACTIVO");

            this.Property(p => p.FechaAlta)
                .HasColumnName("CAT_FECHAALTA");
            this.Property(p => p.Titulo)
                .HasColumnName("CAT_TITULO").HasMaxLength(60);

        }
    }
}
