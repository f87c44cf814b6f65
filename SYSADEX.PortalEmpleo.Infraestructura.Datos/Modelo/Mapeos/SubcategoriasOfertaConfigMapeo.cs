/*
 * Maps SubcategoriaOferta onto TB_SUBCATEGORIAS_OFERTA, giving each property a SUB_ column.
 * Through SUB_CATID, each subcategory can be linked to a parent CategoriaOferta, and that
 * category's Subcategorias collection shows the link from the other side.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class SubcategoriasOfertaConfigMapeo : EntityTypeConfiguration<SubcategoriaOferta>
    {
            public SubcategoriasOfertaConfigMapeo()
        {
            // nombre de la tabla
            this.ToTable("TB_SUBCATEGORIAS_OFERTA");
            //Clave primaria
            this.HasKey(p => p.SubcategoriaOfertaId);
            this.Property(p => p.SubcategoriaOfertaId)
                .HasColumnName("SUB_ID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
                
            this.Property(p => p.Titulo)
                .HasColumnName("SUB_TITULO").HasMaxLength(60);
            this.Property(p => p.Descripcion)
                .HasColumnName("SUB_DESC")
                .HasMaxLength(100);

            this.Property(p => p.EstaActiva)
                .HasColumnName("SUB_ACTIVO");

            this.Property(p => p.FechaAlta)
                .HasColumnName("SUB_FECHAALTA");
            
            
            
           // The relationship below uses this property as its foreign key, so the link is stored
           // in SUB_CATID.
           this.Property(p => p.CategoriaOfertaId)
                .HasColumnName("SUB_CATID");
           // The relationship is optional, so a subcategory may have no category. With cascade
           // delete off, deleting a category does not delete its subcategories. Subcategory rows
           // that still point to it must be cleared or moved first.
           this.HasOptional(p => p.CategoriaOferta)
               .WithMany(p => p.Subcategorias)
               .HasForeignKey(p => p.CategoriaOfertaId)
               .WillCascadeOnDelete(false);

        }
    }
}
